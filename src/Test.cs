/*
 * Declares an empty MonoBehaviour named Test that has no members.
 */
using UnityEngine;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using VoxelBusters.NativePlugins;
using Dlog;
using BestHTTP;

public class Test : MonoBehaviour
{

}

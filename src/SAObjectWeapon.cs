/*
 * Weapon object type that adds nothing to SAObject.
 */
using UnityEngine;

public class SAObjectWeapon : SAObject
{
    #region MonoBehaviour

    #endregion MonoBehaviour
}

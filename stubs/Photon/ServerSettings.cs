// Stand-in for PUN classic's ServerSettings asset (PhotonServerSettings*): loaded through Resources as a view file (Resources/<name>.json) that may set these fields.
using UnityEngine;

public class ServerSettings : ScriptableObject
{
	public string AppID = string.Empty;
	public string ServerAddress = string.Empty;
	public int ServerPort;

	public override string ToString() { return "ServerSettings: " + name + " " + ServerAddress + ":" + ServerPort + " app " + AppID; }
}

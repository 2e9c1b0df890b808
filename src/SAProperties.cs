/*
 * Short string keys for player and room properties, plus room states in which Home aliases None
 * (both 0); Home comes after Total, so Total stays 4.
 */
using UnityEngine;

public class SAProperties
{
    public enum E_ROOM_STATE
    {
        None,
        MatchSettingEnter,
        RoomUpdateTime,
        MatchSettingStart,

        Total,
        Home = None,
    }

    public const string UserLevel = "UL";
    public const string CharID = "CRI";
    public const string CharLevel = "CRL";
    public const string CostumeID = "CTI";
    public const string CostumeLevel = "CTL";
    public const string WeaponID = "WPI";
    public const string WeaponLevel = "WPL";
    public const string MapID = "MapId";
    public const string Team = "Team";
    public const string WinTeam = "WinTeam";
    public const string RoomState = "RS";
}

using UnityEngine;

/// <summary>
/// Game settings. The server addresses and the chat and capacity limits are filled in at login from
/// the client config the server hands out.
/// </summary>
public static class SAConfig
{
	public static bool		DEBUG					= false;	// server choice and id entry on the login screen
	public static bool		DEV						= false;	// web request logs
	public static bool		TUTORIAL_MODE			= true;		// false marks every tutorial step complete

	public static string	WEB_SERVER_URL			= string.Empty;	// empty: offline, every web request answers Local
	public static string	CUU_SERVER_URL			= string.Empty;

	public static int		CHAT_SAME_CONV_COUNT;
	public static int		CHAT_SAME_USER_COUNT;
	public static float		CHAT_RESTRIC_TIME;
	public static float		CHAT_FREEZE_TIME;
	public static float		ANNOUNCEMENT_SPEED;
	public static int		MAX_CCU;

	public const double		KST_GAP					= 9.0;		// hours from UTC of the server's day
	public const float		INGAME_RECONNECT_TIME	= 10f;

	// Share of the emptied rooms that get a weapon again in the blackout map, by their count.
	public static readonly float[]	BLACK_OUT_WEAPON_ITEM_DROP_RATE	= { 0f, 1f, 1f, 0.67f, 0.5f, 0.4f, 0.34f };

	// Offsets of the floating UI above objects, in the object's local units.
	public static readonly Vector3	UI_PLAYER_NAME_POS			= new Vector3(0f, 2.3f, 0f);
	public static readonly Vector3	UI_PRACTICE_DUMMY_NAME_POS	= new Vector3(0f, 2.3f, 0f);
	public static readonly Vector3	UI_MONSTER_NAME_POS			= new Vector3(0f, 2f, 0f);
	public static readonly Vector3	UI_SUMMON_NAME_POS			= new Vector3(0f, 1.8f, 0f);
	public static readonly Vector3	UI_ITEMBOX_NAME_POS			= new Vector3(0f, 1.5f, 0f);
	public static readonly Vector3	UI_ANTENNA_NAME_POS			= new Vector3(0f, 4f, 0f);
	public static readonly Vector3	UI_DEFENCE_NAME_POS			= new Vector3(0f, 3.5f, 0f);
	public static readonly Vector3	UI_ANTENNA_REPAIR_POS		= new Vector3(0f, 3f, 0f);
	public static readonly Vector3	UI_REPAIR_TIME_POS			= new Vector3(0f, 3.5f, 0f);
	public static readonly Vector3	UI_ROCKET_TIME_POS			= new Vector3(0f, 3f, 0f);
	public static readonly Vector3	UI_LIKE_GET_POS				= new Vector3(0f, 2.5f, 0f);
	public static readonly Vector3	LIKE_OBJECT_PLAYER_DEATH_LOCAL_POS	= new Vector3(0f, 0.5f, 0f);

	public static readonly Color	COLOR_MINIMAP_MY			= Color.green;
	public static readonly Color	COLOR_MINIMAP_ALLY			= Color.blue;
	public static readonly Color	COLOR_MINIMAP_ENEMY			= Color.red;
	public static readonly Color	SKILL_UI_ENABLE_COLOR		= Color.white;
	public static readonly Color	SKILL_UI_DISABLE_COLOR		= new Color(0.5f, 0.5f, 0.5f, 1f);

	/// <summary>
	/// Seconds as "H:MM:SS", or "MM:SS" under an hour; negative counts as 0.
	/// </summary>
	public static string TimeToString(int seconds)
	{
		seconds = Mathf.Max(seconds, 0);
		int hour = seconds / 3600;
		if (0 < hour)
		{
			return string.Format("{0}:{1:D2}:{2:D2}", hour, (seconds / 60) % 60, seconds % 60);
		}
		return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
	}

	/// <summary>
	/// Compares dotted versions number by number: -1 when a is older than b, 1 when newer, else 0.
	/// A missing part counts as 0 ("1.2" equals "1.2.0").
	/// </summary>
	public static int ComparerVersion(string a, string b)
	{
		string[] partsA = (a ?? string.Empty).Split('.');
		string[] partsB = (b ?? string.Empty).Split('.');
		for (int i = 0, max = Mathf.Max(partsA.Length, partsB.Length); i < max; ++i)
		{
			int valueA = 0, valueB = 0;
			if (i < partsA.Length) int.TryParse(partsA[i], out valueA);
			if (i < partsB.Length) int.TryParse(partsB[i], out valueB);
			if (valueA != valueB)
			{
				return valueA < valueB ? -1 : 1;
			}
		}
		return 0;
	}
}

// Stand-in for PUN classic's rooms and players: PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby. Rooms live in this process (the server's part is in PhotonNetwork).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public string NickName { get; set; }
	public string UserId { get; internal set; }
	public bool IsLocal { get; private set; }
	public bool IsInactive { get; internal set; }
	public Hashtable CustomProperties { get; internal set; }

	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		IsLocal = isLocal;
		ID = actorID;
		NickName = name;
		CustomProperties = new Hashtable();
	}

	// merges the properties (a null value removes its key); in a room the change is reported on the next frame
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		// In this stub, webForward is ignored. In PUN classic it goes to the server, which
		// forwards the change to the app's webhooks.
		if (propertiesToSet == null) return false;
		// The expectedValues are compared here against the local copy of the properties. In PUN
		// the server does this check-and-set.
		if (!PhotonNetwork.Matches(CustomProperties, expectedValues)) return false;
		PhotonNetwork.Merge(CustomProperties, propertiesToSet);
		if (PhotonNetwork.inRoom && PhotonNetwork.room.m_players.Contains(this))
		{
			var changed = new Hashtable();
			foreach (var p in propertiesToSet) changed[p.Key] = p.Value;
			PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } }));
		}
		return true;
	}

	public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

public class RoomInfo
{
	public string Name { get; internal set; }
	public Hashtable CustomProperties { get; internal set; }
	public bool IsOpen { get; set; }
	public bool IsVisible { get; set; }
	public int PlayerCount { get { return m_players.Count(p => !p.IsInactive); } }

	internal readonly List<PhotonPlayer> m_players = new List<PhotonPlayer>();
}

public class Room : RoomInfo
{
	public int MaxPlayers { get; set; }
	public int PlayerTtl { get; private set; }
	public int EmptyRoomTtl { get; private set; }
	public string[] PropertiesListedInLobby { get; private set; }

	internal int m_masterId;
	internal int m_nextActor = 1;
	internal long m_emptySince = -1;
	internal readonly Dictionary<int, long> m_inactiveUntil = new Dictionary<int, long>();
	internal readonly Dictionary<int, int> m_lastViewId = new Dictionary<int, int>();
	internal readonly List<PhotonNetwork.CacheEntry> m_cache = new List<PhotonNetwork.CacheEntry>();

	internal Room(string name, RoomOptions options)
	{
		options = options ?? new RoomOptions();
		Name = name;
		MaxPlayers = options.MaxPlayers;
		IsOpen = options.IsOpen;
		IsVisible = options.IsVisible;
		PlayerTtl = options.PlayerTtl;
		EmptyRoomTtl = options.EmptyRoomTtl;
		PropertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
		CustomProperties = new Hashtable();
		if (options.CustomRoomProperties != null) PhotonNetwork.Merge(CustomProperties, options.CustomRoomProperties);
	}

	// merges the properties (a null value removes its key); the change is reported on the next frame
	public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null || PhotonNetwork.room != this) return false;
		if (!PhotonNetwork.Matches(CustomProperties, expectedValues)) return false;
		PhotonNetwork.Merge(CustomProperties, propertiesToSet);
		var changed = new Hashtable();
		foreach (var p in propertiesToSet) changed[p.Key] = p.Value;
		PhotonNetwork.Later(() => PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", new object[] { changed }));
		return true;
	}
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsVisible = true;
	public bool IsOpen = true;
	public bool PublishUserId;
	public int PlayerTtl;
	public int EmptyRoomTtl;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}

/// <summary>
/// This stub's TypedLobby has no members, unlike PUN's, which carries a Name and a lobby Type.
/// </summary>
public class TypedLobby { }

// Stand-in for PUN classic's PhotonNetwork: one client in this process; the Photon server's part (rooms, the room
// cache, custom authentication, WebRPC) runs here too. Answers come on the next frame, as the server's would, and
// callbacks go by name to every live MonoBehaviour that defines them, as PUN sends them. Rooms live in the process:
// create, join, random join, rejoin (PlayerTtl), leave; the local player is master of its room.
// The Photon application's web service (custom authentication and WebRPC) is GAME_WEBRPC_URL ("http://127.0.0.1:8080"),
// by default the first GAME_HOSTS mapping (see BestHTTP/HostMap.cs):
//   auth:   GET  <url>/auth?<AuthGetParameters>  -> {"ResultCode":1, "Data":{...}} for a known user, other codes fail
//   WebRpc: POST <url>/webrpc/<name>, JSON body (the parameters, or {"RpcParams":...}, with "UserId" and "AppVersion")
//           -> {"ResultCode":0, "Message":"", "Data":{...}}, reported to OnWebRpcResponse(OperationResponse)
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using BestHTTP;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Object = UnityEngine.Object;

public enum ClientState { PeerCreated, ConnectingToMasterserver, Authenticating, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

public enum DisconnectCause { ExceptionOnConnect = 1023, DisconnectByClientTimeout = 1040, AuthenticationTicketExpired = 32753, MaxCcuReached = 32757 }

/// <summary>
/// Only Custom and None exist here; PUN's enum also names platform providers such as Steam and
/// Facebook.
/// </summary>
public enum CustomAuthenticationType : byte { Custom = 0, None = byte.MaxValue }

public class AuthenticationValues
{
	public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
	public string AuthGetParameters = string.Empty;
	public string UserId;

	public void AddAuthParameter(string key, string value)
	{
		string sep = string.IsNullOrEmpty(AuthGetParameters) ? string.Empty : "&";
		// A null value is sent as an empty string here, whereas PUN hands it to
		// Uri.EscapeDataString, which throws ArgumentNullException on null.
		AuthGetParameters += sep + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(value ?? string.Empty);
	}
}

public class NetworkingPeer
{
	public ClientState State { get; internal set; }
	// the time the last answer took, in ms
	public int RoundTripTime { get; internal set; }
}

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);
	public static EventCallback OnEventCall;

	public static ServerSettings PhotonServerSettings;
	public static float BackgroundTimeout = 60f;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static bool autoJoinLobby = true;
	public static AuthenticationValues AuthValues;
	public static readonly NetworkingPeer networkingPeer = new NetworkingPeer { State = ClientState.PeerCreated };
	public static readonly PhotonPlayer player = new PhotonPlayer(true, -1, string.Empty);
	public static Room room { get; private set; }

	static readonly Stopwatch s_clock = Stopwatch.StartNew();
	const long ServerClockBase = 1 << 20;
	static readonly string s_anonymousId = Guid.NewGuid().ToString();
	static readonly Dictionary<string, Room> s_rooms = new Dictionary<string, Room>();
	static readonly Dictionary<int, PhotonView> s_views = new Dictionary<int, PhotonView>();
	static readonly Dictionary<(Type, string, int), MethodInfo> s_callbacks = new Dictionary<(Type, string, int), MethodInfo>();
	static ClientState s_masterState = ClientState.ConnectedToMaster;
	static string s_gameVersion = string.Empty;
	static int s_gen;
	static PhotonHandler s_handler;

	static ClientState State { get { return networkingPeer.State; } set { networkingPeer.State = value; } }
	static long Now { get { return s_clock.ElapsedMilliseconds; } }

	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static bool connected { get { return State >= ClientState.ConnectedToMaster && State <= ClientState.Leaving; } }
	public static bool connecting { get { return State == ClientState.ConnectingToMasterserver || State == ClientState.Authenticating; } }
	public static bool connectedAndReady { get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby || State == ClientState.Joined; } }
	public static bool inRoom { get { return State == ClientState.Joined; } }
	public static bool isMasterClient { get { return inRoom && room.m_masterId == player.ID; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.m_players.Where(p => !p.IsInactive).ToArray(); } }
	// the server's clock in ms: this process's monotonic clock
	public static int ServerTimestamp { get { return unchecked((int)(ServerClockBase + Now)); } }

	public static int GetPing() { return networkingPeer.RoundTripTime; }

	// the server's clock is this process's own, so there is nothing to fetch
	public static void FetchServerTimestamp() { }

	// ---- connection ----

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (State != ClientState.PeerCreated && State != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + State);
			return false;
		}
		if (PhotonServerSettings == null) PhotonServerSettings = Resources.Load<ServerSettings>("PhotonServerSettings");
		if (PhotonServerSettings == null)
		{
			Debug.LogError("Can't connect: Loading settings failed. ServerSettings asset must be in any 'Resources' folder as: PhotonServerSettings");
			return false;
		}
		s_gameVersion = gameVersion;
		if (s_handler == null)
		{
			var go = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(go);
			s_handler = go.AddComponent<PhotonHandler>();
		}
		s_gen++;
		State = ClientState.ConnectingToMasterserver;
		player.UserId = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? AuthValues.UserId : s_anonymousId;
		Debug.Log("Connecting (in this process) with " + PhotonServerSettings + ", version " + gameVersion);
		Later(() =>
		{
			SendMonoMessage("OnConnectedToPhoton");
			if (AuthValues != null && AuthValues.AuthType == CustomAuthenticationType.Custom) Authenticate();
			else ReachMaster();
		});
		return true;
	}

	public static void Disconnect()
	{
		if (State == ClientState.PeerCreated || State == ClientState.Disconnected) return;
		s_gen++;
		State = ClientState.Disconnecting;
		Later(() =>
		{
			RemoveLocalFromRoom(true);
			State = ClientState.Disconnected;
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	static void ReachMaster()
	{
		s_masterState = autoJoinLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
		State = s_masterState;
		SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
	}

	static void Authenticate()
	{
		State = ClientState.Authenticating;
		string url = ServiceUrl();
		if (url == null)
		{
			AuthFailed("Custom authentication failed: no authentication service (set GAME_WEBRPC_URL or GAME_HOSTS).");
			return;
		}
		int gen = s_gen;
		new HTTPRequest(new Uri(url + "/auth?" + AuthValues.AuthGetParameters), HTTPMethods.Get, (req, resp) =>
		{
			if (gen != s_gen) return;
			if (req.State != HTTPRequestStates.Finished || !resp.IsSuccess)
			{
				AuthFailed("Custom authentication service failed: " + (resp == null ? req.State.ToString() : resp.StatusCode.ToString()));
				return;
			}
			JObject j;
			try { j = JObject.Parse(resp.DataAsText); }
			catch (Exception e) { AuthFailed("Custom authentication service answered no JSON: " + e.Message); return; }
			int code = (int?)j["ResultCode"] ?? 0;
			if (code != 1)
			{
				AuthFailed((string)j["Message"] ?? ("Custom authentication failed (ResultCode " + code + ")."));
				return;
			}
			if (j["UserId"] != null) player.UserId = (string)j["UserId"];
			if (j["Nickname"] != null) player.NickName = (string)j["Nickname"];
			if (j["Data"] is JObject data) SendMonoMessage("OnCustomAuthenticationResponse", ToPlain(data));
			ReachMaster();
		}).Send();
	}

	static void AuthFailed(string message)
	{
		Debug.LogWarning(message);
		SendMonoMessage("OnCustomAuthenticationFailed", message);
		s_gen++;
		State = ClientState.Disconnected;
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	// ---- rooms ----

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForRoom("CreateRoom")) return false;
		State = ClientState.Joining;
		Later(() =>
		{
			Purge();
			string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
			if (s_rooms.ContainsKey(name))
			{
				JoinFailed("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist.");
				return;
			}
			var r = new Room(name, roomOptions);
			s_rooms[name] = r;
			Enter(r, -1);
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName) { return Join(roomName, false); }

	public static bool ReJoinRoom(string roomName) { return Join(roomName, true); }

	static bool Join(string roomName, bool rejoin)
	{
		if (!ReadyForRoom("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		State = ClientState.Joining;
		Later(() =>
		{
			Purge();
			Room r;
			if (!s_rooms.TryGetValue(roomName, out r)) { JoinFailed("OnPhotonJoinRoomFailed", 32758, "Game does not exist"); return; }
			PhotonPlayer ghost = r.m_players.FirstOrDefault(p => p.IsInactive && p.UserId == player.UserId);
			if (rejoin && ghost == null) { JoinFailed("OnPhotonJoinRoomFailed", 32748, "Rejoin failed: this user is not an inactive player of the room"); return; }
			if (!rejoin && ghost != null) { JoinFailed("OnPhotonJoinRoomFailed", 32749, "Join failed: this user is an inactive player of the room, use ReJoinRoom"); return; }
			if (!rejoin && !r.IsOpen) { JoinFailed("OnPhotonJoinRoomFailed", 32764, "Game closed"); return; }
			if (!rejoin && r.MaxPlayers > 0 && r.m_players.Count >= r.MaxPlayers) { JoinFailed("OnPhotonJoinRoomFailed", 32765, "Game full"); return; }
			Joined(r, rejoin ? ghost.ID : -1);
		});
		return true;
	}

	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!ReadyForRoom("JoinRandomRoom")) return false;
		State = ClientState.Joining;
		Later(() =>
		{
			Purge();
			Room r = s_rooms.Values.FirstOrDefault(x => x.IsOpen && x.IsVisible
				&& (x.MaxPlayers == 0 || x.m_players.Count < x.MaxPlayers)
				&& (expectedMaxPlayers == 0 || x.MaxPlayers == expectedMaxPlayers)
				&& !x.m_players.Any(p => p.IsInactive && p.UserId == player.UserId)
				&& (expectedCustomRoomProperties == null || expectedCustomRoomProperties.All(e =>
					x.PropertiesListedInLobby.Contains(e.Key as string) && Equals(x.CustomProperties[e.Key], e.Value))));
			if (r == null) { JoinFailed("OnPhotonRandomJoinFailed", 32760, "No match found"); return; }
			Joined(r, -1);
		});
		return true;
	}

	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (!inRoom)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room.");
			return false;
		}
		Later(() =>
		{
			RemoveLocalFromRoom(becomeInactive);
			State = ClientState.ConnectingToMasterserver;
			SendMonoMessage("OnLeftRoom");
			Later(ReachMaster);
		});
		return true;
	}

	static bool ReadyForRoom(string op)
	{
		if (connectedAndReady && !inRoom) return true;
		Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static void JoinFailed(string callback, short code, string message)
	{
		State = s_masterState;
		SendMonoMessage(callback, (object)new object[] { code, message });
	}

	static void Joined(Room r, int rejoinActor)
	{
		Enter(r, rejoinActor);
		SendMonoMessage("OnJoinedRoom");
		Later(() => { if (room == r && inRoom) Replay(r); });
	}

	static void Enter(Room r, int rejoinActor)
	{
		if (rejoinActor > 0)
		{
			r.m_players.RemoveAll(p => p.ID == rejoinActor);
			r.m_inactiveUntil.Remove(rejoinActor);
			player.ID = rejoinActor;
		}
		else player.ID = r.m_nextActor++;
		player.IsInactive = false;
		r.m_players.Add(player);
		r.m_masterId = player.ID;
		room = r;
		State = ClientState.Joined;
	}

	// the local player leaves its room: inactive (rejoinable) while the room's PlayerTtl allows, else for good
	static void RemoveLocalFromRoom(bool becomeInactive)
	{
		Room r = room;
		if (r == null) return;
		int actor = player.ID;
		r.m_players.Remove(player);
		if (becomeInactive && r.PlayerTtl != 0)
		{
			var ghost = new PhotonPlayer(false, actor, player.NickName) { UserId = player.UserId, IsInactive = true };
			Merge(ghost.CustomProperties, player.CustomProperties);
			r.m_players.Add(ghost);
			r.m_inactiveUntil[actor] = r.PlayerTtl < 0 ? long.MaxValue : Now + r.PlayerTtl;
		}
		else r.m_cache.RemoveAll(e => e.actor == actor && !e.global);
		if (r.PlayerCount == 0) r.m_emptySince = Now;
		foreach (PhotonView v in s_views.Values.ToArray())
			if (v != null && v.instantiationId != 0) Object.Destroy(v.gameObject);
		s_views.Clear();
		room = null;
		player.ID = -1;
	}

	// drops inactive players whose time ran out, and rooms empty for longer than their EmptyRoomTtl
	static void Purge()
	{
		long now = Now;
		foreach (Room r in s_rooms.Values.ToArray())
		{
			foreach (var p in r.m_inactiveUntil.Where(x => x.Value <= now).ToArray())
			{
				r.m_inactiveUntil.Remove(p.Key);
				r.m_players.RemoveAll(x => x.ID == p.Key && x.IsInactive);
				r.m_cache.RemoveAll(e => e.actor == p.Key && !e.global);
			}
			if (r.m_players.Count == 0 && r != room && now - r.m_emptySince >= r.EmptyRoomTtl) s_rooms.Remove(r.Name);
		}
	}

	// what the room's cache holds, delivered to a joining client in order
	static void Replay(Room r)
	{
		foreach (CacheEntry e in r.m_cache.ToArray())
		{
			if (room != r) return;
			switch (e.kind)
			{
				case CacheKind.Event:
					DeliverEvent(e.code, e.content, e.actor);
					break;
				case CacheKind.Instantiate:
					DoInstantiate(e);
					break;
				case CacheKind.Rpc:
					PhotonView v;
					if (s_views.TryGetValue(e.viewId, out v) && v != null)
						v.ExecuteRpc(e.name, e.data, r.m_players.FirstOrDefault(p => p.ID == e.actor));
					break;
			}
		}
	}

	// ---- objects, events, WebRPC ----

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + State);
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		int count = Math.Max(1, prefab.GetComponentsInChildren<PhotonView>(true).Length);
		int last;
		room.m_lastViewId.TryGetValue(player.ID, out last);
		var ids = new int[count];
		for (int i = 0; i < count; i++) ids[i] = player.ID * 1000 + (++last);
		room.m_lastViewId[player.ID] = last;
		var e = new CacheEntry { kind = CacheKind.Instantiate, actor = player.ID, name = prefabName, position = position, rotation = rotation, viewIds = ids };
		room.m_cache.Add(e);
		return DoInstantiate(e);
	}

	static GameObject DoInstantiate(CacheEntry e)
	{
		GameObject prefab = Resources.Load<GameObject>(e.name);
		PhotonView[] assetViews = prefab.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < assetViews.Length; i++) SetView(assetViews[i], e, i);
		GameObject go;
		try { go = (GameObject)Object.Instantiate(prefab, e.position, e.rotation); }
		finally
		{
			foreach (PhotonView v in assetViews) v.viewID = v.ownerId = v.instantiationId = 0;
		}
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		// A prefab with no PhotonView still instantiates here, with one view added to its root and
		// given the single reserved ID; PUN logs an error and returns null for such a prefab.
		if (views.Length == 0) views = new[] { go.AddComponent<PhotonView>() };
		for (int i = 0; i < views.Length; i++)
		{
			SetView(views[i], e, i);
			s_views[views[i].viewID] = views[i];
		}
		PhotonPlayer sender = room.m_players.FirstOrDefault(p => p.ID == e.actor);
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(sender, views[0]), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	static void SetView(PhotonView v, CacheEntry e, int i)
	{
		v.viewID = e.viewIds[Math.Min(i, e.viewIds.Length - 1)];
		v.ownerId = e.actor;
		v.instantiationId = e.viewIds[0];
	}

	internal static void UnregisterView(PhotonView view)
	{
		PhotonView found;
		if (s_views.TryGetValue(view.viewID, out found) && ReferenceEquals(found, view)) s_views.Remove(view.viewID);
	}

	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (!inRoom || eventCode >= 200)
		{
			Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room and the eventCode must be less than 200 (0..199).");
			return false;
		}
		options = options ?? new RaiseEventOptions();
		Room r = room;
		int sender = player.ID;
		// Only AddToRoomCacheGlobal is stored here; PUN's server also caches AddToRoomCache
		// events, dropping them when their sender leaves, and applies the RemoveFromRoomCache
		// options, while here those options neither cache nor remove anything.
		switch (options.CachingOption)
		{
			case EventCaching.AddToRoomCacheGlobal:
				r.m_cache.Add(new CacheEntry { kind = CacheKind.Event, actor = sender, global = options.CachingOption == EventCaching.AddToRoomCacheGlobal, code = eventCode, content = eventContent });
				break;
		}
		bool toMe = options.TargetActors != null ? options.TargetActors.Contains(sender) : options.Receivers != ReceiverGroup.Others;
		if (toMe) Later(() => { if (room == r) DeliverEvent(eventCode, eventContent, sender); });
		return true;
	}

	static void DeliverEvent(byte code, object content, int sender)
	{
		try { OnEventCall?.Invoke(code, content, sender); }
		catch (Exception e) { Debug.LogException(e); }
	}

	public static bool WebRpc(string name, object parameters)
	{
		if (!connected)
		{
			Debug.LogError("WebRpc() failed: not connected.");
			return false;
		}
		string body;
		try
		{
			JToken p = parameters == null ? JValue.CreateNull() : JToken.FromObject(parameters);
			JObject j = p as JObject ?? new JObject { ["RpcParams"] = p };
			if (j["UserId"] == null) j["UserId"] = player.UserId;
			if (j["AppVersion"] == null) j["AppVersion"] = s_gameVersion;
			body = j.ToString(Formatting.None);
		}
		catch (Exception e)
		{
			Debug.LogError("WebRpc() failed: the parameters can not be sent: " + e.Message);
			return false;
		}
		int gen = s_gen;
		string url = ServiceUrl();
		var op = new OperationResponse();
		op[209] = name;
		if (url == null)
		{
			op.ReturnCode = 32744;
			op.DebugMessage = "WebRpc: no web service (set GAME_WEBRPC_URL or GAME_HOSTS).";
			Later(() => SendMonoMessage("OnWebRpcResponse", op));
			return true;
		}
		var req = new HTTPRequest(new Uri(url + "/webrpc/" + name), HTTPMethods.Post, (rq, resp) =>
		{
			if (gen != s_gen) return;
			if (rq.State != HTTPRequestStates.Finished || !resp.IsSuccess)
			{
				op.ReturnCode = 32744;
				op.DebugMessage = "WebRpc: the web service failed: " + (resp == null ? rq.State.ToString() : resp.StatusCode.ToString());
			}
			else
			{
				try
				{
					JObject j = JObject.Parse(resp.DataAsText);
					op[207] = (int?)j["ResultCode"] ?? 0;
					op[206] = (string)j["Message"];
					if (j["Data"] is JObject data) op[208] = ToPlain(data);
				}
				catch (Exception e)
				{
					op.ReturnCode = 32744;
					op.DebugMessage = "WebRpc: the web service answered no JSON: " + e.Message;
				}
			}
			SendMonoMessage("OnWebRpcResponse", op);
		});
		req.AddHeader("Content-Type", "application/json");
		req.RawData = Encoding.UTF8.GetBytes(body);
		req.Send();
		return true;
	}

	static string ServiceUrl()
	{
		string url = Environment.GetEnvironmentVariable("GAME_WEBRPC_URL");
		if (string.IsNullOrEmpty(url)) url = HostMap.FirstTarget();
		return string.IsNullOrEmpty(url) ? null : url.TrimEnd('/');
	}

	// ---- helpers ----

	// runs on the next frame, unless the connection changed meanwhile
	internal static void Later(Action action)
	{
		int gen = s_gen;
		long sent = Now;
		Engine.Post(() =>
		{
			if (gen != s_gen) return;
			// RoundTripTime here is the wait until the posted action runs on a later frame, not a
			// round trip to a server as PUN measures it.
			networkingPeer.RoundTripTime = (int)(Now - sent);
			action();
		});
	}

	// calls the method of that name on every live MonoBehaviour that defines it, as PUN's callbacks go
	internal static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo m = Callback(mb.GetType(), methodName, args.Length);
			if (m == null) continue;
			try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
		}
	}

	static MethodInfo Callback(Type type, string name, int argCount)
	{
		lock (s_callbacks)
		{
			MethodInfo found;
			if (s_callbacks.TryGetValue((type, name, argCount), out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			{
				MethodInfo none = null;
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == argCount) { found = m; break; }
					if (n == 0) none = m;
				}
				found = found ?? none;
			}
			return s_callbacks[(type, name, argCount)] = found;
		}
	}

	static readonly Dictionary<Type, MethodInfo> s_serialize = new Dictionary<Type, MethodInfo>();

	// every view of this client: a writing stream, then the same data as a reading stream, through the
	// OnPhotonSerializeView of each behaviour on the view's object
	internal static void SerializeViews()
	{
		foreach (PhotonView view in s_views.Values.ToArray())
		{
			if (view == null || !view.isMine || !view.gameObject.activeInHierarchy) continue;
			var observed = new List<KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>>();
			// Every behaviour on the view's object that has OnPhotonSerializeView is written and
			// read, and no synchronization option is consulted; PUN serializes only the view's
			// ObservedComponents.
			foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
			{
				MethodInfo m;
				lock (s_serialize)
					if (!s_serialize.TryGetValue(mb.GetType(), out m))
						s_serialize[mb.GetType()] = m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
							null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
				if (m != null) observed.Add(new KeyValuePair<UnityEngine.MonoBehaviour, MethodInfo>(mb, m));
			}
			if (observed.Count == 0) continue;
			var info = new PhotonMessageInfo(player, view);
			try
			{
				var write = new PhotonStream(true, null);
				foreach (var o in observed) o.Value.Invoke(o.Key, new object[] { write, info });
				if (write.Count == 0) continue;
				// The owner's behaviours then read back their own data with isWriting false; in
				// PUN the writer is never called to read, and only the other clients' copies of
				// the view receive it.
				var read = new PhotonStream(false, write.ToArray());
				foreach (var o in observed) o.Value.Invoke(o.Key, new object[] { read, info });
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}
	}

	// the client's end: Engine.Reset (or quitting) destroyed the handler, so the connection and the rooms go
	internal static void ResetClient(PhotonHandler handler)
	{
		if (!ReferenceEquals(handler, s_handler)) return;
		s_handler = null;
		s_gen++;
		State = ClientState.PeerCreated;
		room = null;
		player.ID = -1;
		player.CustomProperties.Clear();
		s_rooms.Clear();
		s_views.Clear();
	}

	internal static void Merge(Hashtable target, Hashtable source)
	{
		foreach (var p in source)
		{
			if (p.Value == null) target.Remove(p.Key);
			else target[p.Key] = p.Value;
		}
	}

	internal static bool Matches(Hashtable current, Hashtable expected)
	{
		return expected == null || expected.All(e => Equals(current[e.Key], e.Value));
	}

	internal static object ToPlain(JToken t)
	{
		if (t is JObject o) return o.Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
		if (t is JArray a) return a.Select(ToPlain).ToList();
		return (t as JValue)?.Value;
	}

	internal enum CacheKind { Event, Rpc, Instantiate }

	internal sealed class CacheEntry
	{
		public CacheKind kind;
		public int actor;
		public bool global;
		public byte code;
		public object content;
		public int viewId;
		public string name;
		public object[] data;
		public Vector3 position;
		public Quaternion rotation;
		public int[] viewIds;
	}
}

// PUN's frame hook: runs OnPhotonSerializeView at the send rate
internal sealed class PhotonHandler : UnityEngine.MonoBehaviour
{
	float m_next;

	void LateUpdate()
	{
		if (!PhotonNetwork.inRoom || Time.unscaledTime < m_next) return;
		m_next = Time.unscaledTime + 1f / Mathf.Max(1, PhotonNetwork.sendRateOnSerialize);
		PhotonNetwork.SerializeViews();
	}

	void OnDestroy() { PhotonNetwork.ResetClient(this); }
}

/*
 * Wraps PhotonNetwork for the game: connecting with optional custom authentication, creating,
 * joining and leaving rooms, room and player custom properties, raised events, web RPCs and a
 * table of networked player objects keyed by owner ID. Room requests run as coroutines that wait
 * in _WaitReady until the client is ready and out of any room, then try up to RETRY_COUNT times
 * and report a final failure through callbackJoin. Photon's callback overrides update the shared
 * state and fire the public callback fields. A drop while in a room stores the room name so the
 * next successful connect rejoins it, and Update checks the local IPv4 address every five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// 포톤 접속, 방, 동기화 객체 관리
public class GPhotonManager : GSingletonPun<GPhotonManager>
{
	/// <summary>
	/// Room property key for the server timestamp at which the room started;
	/// UpdateRoomStartTimestamp writes it once and roomUpdateTimestamp reads it.
	/// </summary>
	public const string ROOM_UPDATE_TIMESTAMP		= "RUT";
	/// <summary>
	/// Room requests are tried this many times, RETRY_DELAY seconds apart; a leave is sent this
	/// many times, waiting up to three times RETRY_DELAY after each.
	/// </summary>
	private const int RETRY_COUNT					= 3;
	private const float RETRY_DELAY					= 1.0f;

	public static float TIME_SCALE					= 1.0f;

	public static Func<string> callbackRPCRoomDataReq;
	public static Action<string> callbackRPCRoomData;
	public static Action<int, string, PunTeams.Team, object[]> callbackRPCInstantiate;

	public Action<bool, DisconnectCause> callbackConnect;
	public Action<bool, object[]> callbackJoin;
	public Action callbackLeaveRoom;
	public Action<bool, Dictionary<string, object>> callbackCustomAuthentication;
	public Action<string, string> callbackChangeIPAddr;
	public Action<byte, object, int> callbackRaiseEvent;
	public Action<bool, PhotonPlayer> callbackPlayerConnect;

	private Transform m_tmCache;
	private string m_strVersion = string.Empty;
	/// <summary>
	/// Room to rejoin after a drop; set together with isEnableRejoin and cleared whenever rejoining
	/// is given up.
	/// </summary>
	private string m_strRejoinRoomName = string.Empty;
	/// <summary>
	/// Last IPv4 address seen by Update; it starts empty, so the first lookup never fires
	/// callbackChangeIPAddr.
	/// </summary>
	private string m_strIPAddr = string.Empty;
	private float m_fCheckIPTime;
	/// <summary>
	/// True from a connect request until it succeeds or fails; _OnConnected uses it to tell a fresh
	/// connect from the return to the master server after leaving a room.
	/// </summary>
	private bool m_IsConnecting;
	/// <summary>
	/// True while OnLeaveRoom runs; _WaitReady waits on it so that a room request is not sent in
	/// the middle of a leave.
	/// </summary>
	private bool m_IsLeaving;
	/// <summary>
	/// Sync state of the local player object at the moment of the drop, put back on the new object
	/// when the rejoin instantiates it.
	/// </summary>
	private bool m_IsRejoinSync;
	private Action m_callbackDisconnect;

	private Coroutine m_coroutineCreateRoom;
	private Coroutine m_coroutineJoinRoom;
	private Coroutine m_coroutineLeaveRoom;

	/// <summary>
	/// Networked objects by owner actor ID, filled by AddPhotonInstantiate and emptied by
	/// _ClearRoom on leaving or disconnecting.
	/// </summary>
	private Dictionary<int, GPhotonObject> m_hashPhotonObject = new Dictionary<int, GPhotonObject>();
	private HashSet<string> m_hashQueueRPCIgnore = new HashSet<string>();
	/// <summary>
	/// Shared empty array that roomPlayerList returns outside a room, so callers can loop without a
	/// null check.
	/// </summary>
	private static readonly PhotonPlayer[] g_emptyPlayerList = new PhotonPlayer[0];

	public GPhotonObject objMyPlayer { get; private set; }
	public bool recvRoomData { get; set; }
	public bool webAuth { get; set; }
	public string userID { get; set; }
	/// <summary>
	/// When set, _OnDisconnected starts a new connection at once; a drop or a Disconnect with
	/// reJoin while in a room sets it, and it is cleared when the rejoin starts or connecting fails
	/// for good.
	/// </summary>
	public bool isReConnect { get; set; }
	public bool isEnableRejoin { get; private set; }
	/// <summary>
	/// True while the current room entry is a rejoin; CreateRoom, JoinRoom, OnLeftRoom and a failed
	/// join clear it.
	/// </summary>
	public bool isRejoinRoom { get; private set; }

	public Transform tmCache
	{
		get
		{
			if (null == m_tmCache)
			{
				m_tmCache = transform;
			}
			return m_tmCache;
		}
	}

	public bool connected { get { return PhotonNetwork.connected; } }
	/// <summary>
	/// Counts this manager's own pending connect as connecting before PhotonNetwork reports it.
	/// </summary>
	public bool connectingState { get { return m_IsConnecting || PhotonNetwork.connecting; } }
	public bool inRoom { get { return PhotonNetwork.inRoom; } }
	public bool isMasterClient { get { return PhotonNetwork.inRoom && PhotonNetwork.isMasterClient; } }
	public PhotonPlayer localUser { get { return PhotonNetwork.player; } }
	public string roomName { get { return null != PhotonNetwork.room ? PhotonNetwork.room.Name : string.Empty; } }
	public string nickName { get { return PhotonNetwork.playerName; } set { PhotonNetwork.playerName = value; } }

	public PhotonPlayer[] roomPlayerList
	{
		get { return PhotonNetwork.inRoom ? PhotonNetwork.playerList : g_emptyPlayerList; }
	}

	// 포톤 서버 시간(ms), 연결 전에는 0
	public int serverTimestamp
	{
		get { return PhotonNetwork.connected ? PhotonNetwork.ServerTimestamp : 0; }
	}

	// 게임에서 사용하는 동기화 시간(ms)
	public int timeStamp
	{
		// Unlike serverTimestamp, reads the Photon clock without checking the connection first.
		get { return PhotonNetwork.ServerTimestamp; }
	}

	// 방 시작 시간, 0 이면 시작 전
	public int roomUpdateTimestamp
	{
		get { return GetRoomProperties<int>(ROOM_UPDATE_TIMESTAMP); }
	}

	/// <summary>
	/// Locking closes and hides the room and also gives up any later rejoin; unlocking reopens the
	/// room but does not turn rejoining back on.
	/// </summary>
	public bool lockedRoom
	{
		set
		{
			if (null != PhotonNetwork.room)
			{
				PhotonNetwork.room.IsOpen = !value;
				PhotonNetwork.room.IsVisible = !value;
			}
			if (value)
			{
				isEnableRejoin = false;
			}
		}
	}

	public override void Awake()
	{
		base.Awake();
		m_tmCache = transform;
		// Photon's static event is unsubscribed in OnDestroy, so it holds no handler of a
		// destroyed manager.
		PhotonNetwork.OnEventCall += OnEvent;
	}

	void OnDestroy()
	{
		PhotonNetwork.OnEventCall -= OnEvent;
	}

	void Update()
	{
		// Unscaled time keeps the five-second check running when the game's time scale is zero;
		// the timer starts at zero, so the first Update already looks the address up.
		m_fCheckIPTime -= Time.unscaledDeltaTime;
		if (0f >= m_fCheckIPTime)
		{
			m_fCheckIPTime = 5f;
			string strIPAddr = _GetIPAddr();
			if (false == string.IsNullOrEmpty(m_strIPAddr) && m_strIPAddr != strIPAddr && null != callbackChangeIPAddr)
			{
				callbackChangeIPAddr(m_strIPAddr, strIPAddr);
			}
			m_strIPAddr = strIPAddr;
		}
	}

	private static string _GetIPAddr()
	{
		try
		{
			// Returns the first IPv4 address of this host; a DNS error or a host with no IPv4
			// address gives an empty string.
			foreach (System.Net.IPAddress addr in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
			{
				if (System.Net.Sockets.AddressFamily.InterNetwork == addr.AddressFamily)
				{
					return addr.ToString();
				}
			}
		}
		catch (Exception)
		{
		}
		return string.Empty;
	}

	//--------------------------------------------------------------------------------------------
	// 접속

	public void Connect(string version, Action<bool, DisconnectCause> callback)
	{
		// The version is kept for the automatic reconnect in _OnDisconnected.
		m_strVersion = version;
		callbackConnect = callback;

		// Already connected counts as success, so the callback fires at once with no error.
		if (PhotonNetwork.connected)
		{
			if (null != callbackConnect)
			{
				callbackConnect(false, default(DisconnectCause));
			}
			return;
		}

		PhotonNetwork.autoJoinLobby = false;
		PhotonNetwork.AuthValues = new AuthenticationValues();
		PhotonNetwork.AuthValues.UserId = userID;
		if (webAuth)
		{
			PhotonNetwork.AuthValues.AuthType = CustomAuthenticationType.Custom;
			PhotonNetwork.AuthValues.AddAuthParameter("uid", userID);
		}

		m_IsConnecting = true;
		// A false return means no request went out and no Photon callback will follow, so the
		// failure is reported here instead.
		if (false == PhotonNetwork.ConnectUsingSettings(m_strVersion))
		{
			m_IsConnecting = false;
			if (null != callbackConnect)
			{
				callbackConnect(true, DisconnectCause.ExceptionOnConnect);
			}
		}
	}

	// callback : 연결 종료 후 호출, reJoin : 방에 다시 입장 시도
	public void Disconnect(Action callback, bool reJoin)
	{
		m_callbackDisconnect = callback;
		StopCoroutineCreateRoom();
		StopCoroutineJoinRoom();

		// reJoin while in a room records the room so that the reconnect started by _OnDisconnected
		// rejoins it; reJoin outside a room keeps any earlier rejoin target.
		if (reJoin && PhotonNetwork.inRoom && null != PhotonNetwork.room)
		{
			m_strRejoinRoomName = PhotonNetwork.room.Name;
			m_IsRejoinSync = null != objMyPlayer && objMyPlayer.enabledSync;
			isEnableRejoin = true;
			isReConnect = true;
		}
		else if (false == reJoin)
		{
			m_strRejoinRoomName = string.Empty;
			isEnableRejoin = false;
		}

		// With no connection there is no OnDisconnectedFromPhoton to wait for, so the cleanup runs
		// directly.
		if (PhotonNetwork.connected || PhotonNetwork.connecting)
		{
			PhotonNetwork.Disconnect();
		}
		else
		{
			_OnDisconnected();
		}
	}

	private void _OnDisconnected()
	{
		m_IsConnecting = false;
		_ClearRoom();

		if (null != m_callbackDisconnect)
		{
			// Cleared before the call, so a callback that calls Disconnect again keeps its new
			// callback instead of having it wiped.
			Action callback = m_callbackDisconnect;
			m_callbackDisconnect = null;
			callback();
		}

		// A pending reconnect wins; otherwise a rejoin that was still possible is given up and
		// reported as leaving the room.
		if (isReConnect)
		{
			m_IsConnecting = true;
			PhotonNetwork.ConnectUsingSettings(m_strVersion);
		}
		else if (isEnableRejoin)
		{
			isEnableRejoin = false;
			m_strRejoinRoomName = string.Empty;
			if (null != callbackLeaveRoom)
			{
				callbackLeaveRoom();
			}
		}
	}

	private void _OnConnected()
	{
		// 방을 나와 마스터 서버로 돌아온 경우는 무시
		if (false == m_IsConnecting)
		{
			return;
		}
		m_IsConnecting = false;

		// 끊어진 방 재입장
		if (isEnableRejoin && false == string.IsNullOrEmpty(m_strRejoinRoomName))
		{
			isRejoinRoom = true;
			isReConnect = false;
			// A request that cannot be sent is handled like a failed join, which drops the rejoin
			// target and reports the error through callbackJoin.
			if (false == PhotonNetwork.ReJoinRoom(m_strRejoinRoomName))
			{
				OnPhotonJoinRoomFailed(null);
			}
		}

		if (null != callbackConnect)
		{
			callbackConnect(false, default(DisconnectCause));
		}
	}

	private void _OnConnectFailed(DisconnectCause cause)
	{
		m_IsConnecting = false;
		if (null != callbackConnect)
		{
			callbackConnect(true, cause);
		}
	}

	public override void OnConnectedToMaster()
	{
		_OnConnected();
	}

	public override void OnJoinedLobby()
	{
		_OnConnected();
	}

	public override void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		// A failed first connect is final, so no automatic reconnect follows.
		isReConnect = false;
		_OnConnectFailed(cause);
	}

	public override void OnConnectionFail(DisconnectCause cause)
	{
		// A drop while in a room arms a rejoin, so the disconnect handling in _OnDisconnected
		// reconnects and _OnConnected rejoins.
		if (PhotonNetwork.inRoom && null != PhotonNetwork.room)
		{
			m_strRejoinRoomName = PhotonNetwork.room.Name;
			m_IsRejoinSync = null != objMyPlayer && objMyPlayer.enabledSync;
			isEnableRejoin = true;
			isReConnect = true;
		}
		_OnConnectFailed(cause);
	}

	public override void OnPhotonMaxCccuReached()
	{
		isReConnect = false;
		_OnConnectFailed(DisconnectCause.MaxCcuReached);
	}

	public override void OnDisconnectedFromPhoton()
	{
		_OnDisconnected();
	}

	public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
	{
		if (null != callbackCustomAuthentication)
		{
			callbackCustomAuthentication(false, data);
		}
	}

	public override void OnCustomAuthenticationFailed(string debugMessage)
	{
		// Failure passes true with no data and stops any automatic reconnect; a response passes
		// false with the server's data.
		isReConnect = false;
		if (null != callbackCustomAuthentication)
		{
			callbackCustomAuthentication(true, null);
		}
	}

	//--------------------------------------------------------------------------------------------
	// 방

	// roomName 이 없으면 서버가 이름을 정한다. password : 로비에 보이지 않는 방(이름으로만 입장)
	public bool CreateRoom(string roomName, int maxPlayers, Action<bool, object[]> callback, Hashtable roomProperties, bool password = false, float limitTime = 0f, float emptyRoomTime = 0f)
	{
		// A request is accepted while still connecting, because _WaitReady holds it until the
		// client is ready.
		if (false == PhotonNetwork.connected && false == connectingState)
		{
			return false;
		}

		// Only one room request runs at a time: a new one cancels the other pending coroutine and
		// replaces callbackJoin.
		StopCoroutineCreateRoom();
		StopCoroutineJoinRoom();
		callbackJoin = callback;
		isRejoinRoom = false;

		RoomOptions options = new RoomOptions();
		// Clamped to the byte range Photon takes; 0 means no player limit.
		options.MaxPlayers = (byte)Mathf.Clamp(maxPlayers, 0, 255);
		options.IsVisible = !password;
		options.IsOpen = true;
		options.PublishUserId = true;
		// Seconds become milliseconds rounded up: limitTime 2.5 gives 2500, and 0.0004 gives 1.
		options.PlayerTtl = Mathf.CeilToInt(limitTime * 1000f);
		options.EmptyRoomTtl = Mathf.CeilToInt(emptyRoomTime * 1000f);
		options.CustomRoomProperties = roomProperties;
		// Every custom property is also listed for the lobby, so random joins can filter on any of
		// them.
		if (null != roomProperties)
		{
			string[] lobbyProperties = new string[roomProperties.Count];
			int i = 0;
			foreach (object key in roomProperties.Keys)
			{
				lobbyProperties[i++] = key.ToString();
			}
			options.CustomRoomPropertiesForLobby = lobbyProperties;
		}

		// An empty name is passed as null, which makes the server choose the room name.
		m_coroutineCreateRoom = StartCoroutine(OnCreateRoom(string.IsNullOrEmpty(roomName) ? null : roomName, options));
		return true;
	}

	private IEnumerator OnCreateRoom(string name, RoomOptions options)
	{
		yield return StartCoroutine(_WaitReady());

		for (int i = 0; i < RETRY_COUNT; ++i)
		{
			// True only means the request was sent; the result arrives later in OnJoinedRoom or
			// OnPhotonCreateRoomFailed. Three unsent tries end in an error with no code.
			if (PhotonNetwork.CreateRoom(name, options, null))
			{
				m_coroutineCreateRoom = null;
				yield break;
			}
			yield return new WaitForSeconds(RETRY_DELAY);
			yield return StartCoroutine(_WaitReady());
		}

		m_coroutineCreateRoom = null;
		_CallbackJoin(true, null);
	}

	// roomName 이 없으면 roomProperties 로 랜덤 입장
	public bool JoinRoom(string roomName, int maxPlayers, Action<bool, object[]> callback, Hashtable roomProperties)
	{
		if (false == PhotonNetwork.connected && false == connectingState)
		{
			return false;
		}

		StopCoroutineCreateRoom();
		StopCoroutineJoinRoom();
		callbackJoin = callback;
		isRejoinRoom = false;

		m_coroutineJoinRoom = StartCoroutine(OnJoinRoom(roomName, (byte)Mathf.Clamp(maxPlayers, 0, 255), roomProperties));
		return true;
	}

	private IEnumerator OnJoinRoom(string name, byte maxPlayers, Hashtable roomProperties)
	{
		yield return StartCoroutine(_WaitReady());

		Hashtable expected = null;
		// Random joins filter only on the map ID property; other entries in roomProperties are not
		// matched.
		if (null != roomProperties && roomProperties.ContainsKey(SAProperties.MapID))
		{
			expected = new Hashtable();
			expected[SAProperties.MapID] = roomProperties[SAProperties.MapID];
		}

		for (int i = 0; i < RETRY_COUNT; ++i)
		{
			bool send = string.IsNullOrEmpty(name) ? PhotonNetwork.JoinRandomRoom(expected, maxPlayers) : PhotonNetwork.JoinRoom(name);
			if (send)
			{
				m_coroutineJoinRoom = null;
				yield break;
			}
			yield return new WaitForSeconds(RETRY_DELAY);
			yield return StartCoroutine(_WaitReady());
		}

		m_coroutineJoinRoom = null;
		_CallbackJoin(true, null);
	}

	// 방 요청이 가능한 상태(마스터 서버 접속, 방 밖)까지 대기
	private IEnumerator _WaitReady()
	{
		// Being in a room starts a leave first; the loop below then also waits for OnLeaveRoom to
		// finish.
		if (PhotonNetwork.inRoom)
		{
			LeaveRoom();
		}
		while (false == PhotonNetwork.connectedAndReady || PhotonNetwork.inRoom || m_IsLeaving)
		{
			yield return null;
		}
	}

	public void StopCoroutineCreateRoom()
	{
		if (null != m_coroutineCreateRoom)
		{
			StopCoroutine(m_coroutineCreateRoom);
			m_coroutineCreateRoom = null;
		}
	}

	public void StopCoroutineJoinRoom()
	{
		if (null != m_coroutineJoinRoom)
		{
			StopCoroutine(m_coroutineJoinRoom);
			m_coroutineJoinRoom = null;
		}
	}

	public bool LeaveRoom()
	{
		// Even outside a room this gives up any pending rejoin; a second call while a leave is
		// already running just returns true.
		isEnableRejoin = false;
		m_strRejoinRoomName = string.Empty;

		if (false == PhotonNetwork.inRoom)
		{
			return false;
		}

		if (null == m_coroutineLeaveRoom)
		{
			m_coroutineLeaveRoom = StartCoroutine(OnLeaveRoom());
		}
		return true;
	}

	private IEnumerator OnLeaveRoom()
	{
		m_IsLeaving = true;
		// Each try waits up to RETRY_DELAY * 3, that is 3 unscaled seconds, before sending again,
		// and the loop stops once the client is out; false leaves for good rather than as an
		// inactive player.
		for (int i = 0; i < RETRY_COUNT && PhotonNetwork.inRoom; ++i)
		{
			PhotonNetwork.LeaveRoom(false);

			float fTime = 0f;
			while (PhotonNetwork.inRoom && RETRY_DELAY * 3f > fTime)
			{
				fTime += Time.unscaledDeltaTime;
				yield return null;
			}
		}
		m_IsLeaving = false;
		m_coroutineLeaveRoom = null;
	}

	private void _CallbackJoin(bool error, object[] codeAndMsg)
	{
		if (null != callbackJoin)
		{
			callbackJoin(error, codeAndMsg);
		}
	}

	private void _ClearRoom()
	{
		recvRoomData = false;
		objMyPlayer = null;
		m_hashPhotonObject.Clear();
	}

	public override void OnJoinedRoom()
	{
		// A successful rejoin uses up the stored room name.
		if (isEnableRejoin)
		{
			isEnableRejoin = false;
			m_strRejoinRoomName = string.Empty;
		}
		recvRoomData = false;
		_CallbackJoin(false, null);
	}

	public override void OnPhotonCreateRoomFailed(object[] codeAndMsg)
	{
		_CallbackJoin(true, codeAndMsg);
	}

	public override void OnPhotonJoinRoomFailed(object[] codeAndMsg)
	{
		// A failed rejoin gives up on that room for good.
		if (isRejoinRoom)
		{
			isRejoinRoom = false;
			isEnableRejoin = false;
			m_strRejoinRoomName = string.Empty;
		}
		_CallbackJoin(true, codeAndMsg);
	}

	public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
	{
		_CallbackJoin(true, codeAndMsg);
	}

	public override void OnLeftRoom()
	{
		_ClearRoom();
		isRejoinRoom = false;

		if (null != callbackLeaveRoom)
		{
			callbackLeaveRoom();
		}
	}

	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		// 다시 들어온 사용자에게 방 정보 전달
		GPhotonObject obj = GetPlayerObject(newPlayer.ID);
		// An object still on record for this ID marks a player who left inactive and came back;
		// only the master client that has its own object sends the data.
		if (null != obj && isMasterClient && null != objMyPlayer)
		{
			objMyPlayer.SendRPCRoomData(newPlayer.ID);
		}
		if (null != callbackPlayerConnect)
		{
			callbackPlayerConnect(true, newPlayer);
		}
	}

	public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
	{
		// Inactive players keep their object entry, so OnPhotonPlayerConnected can recognize them
		// when they return.
		if (false == otherPlayer.IsInactive)
		{
			m_hashPhotonObject.Remove(otherPlayer.ID);
		}
		if (null != callbackPlayerConnect)
		{
			callbackPlayerConnect(false, otherPlayer);
		}
	}

	//--------------------------------------------------------------------------------------------
	// 프로퍼티

	public T GetRoomProperties<T>(string key)
	{
		if (null == PhotonNetwork.room)
		{
			return default(T);
		}
		return _Convert<T>(PhotonNetwork.room.CustomProperties, key);
	}

	public bool SetRoomProperties(string key, object value, bool webForward = false)
	{
		if (null == PhotonNetwork.room)
		{
			return false;
		}
		Hashtable hash = new Hashtable();
		hash[key] = _ToPhotonValue(value);
		PhotonNetwork.room.SetCustomProperties(hash, null, webForward);
		return true;
	}

	public T GetPlayerProperties<T>(PhotonPlayer player, string key)
	{
		if (null == player)
		{
			return default(T);
		}
		return _Convert<T>(player.CustomProperties, key);
	}

	public bool SetPlayerProperties(string key, object value, bool webForward = false)
	{
		if (null == PhotonNetwork.player)
		{
			return false;
		}
		Hashtable hash = new Hashtable();
		hash[key] = _ToPhotonValue(value);
		PhotonNetwork.player.SetCustomProperties(hash, null, webForward);
		return true;
	}

	private static object _ToPhotonValue(object value)
	{
		// Enums are stored as their int value, which _Convert turns back into the enum on read.
		if (null != value && value.GetType().IsEnum)
		{
			return Convert.ToInt32(value);
		}
		return value;
	}

	private static T _Convert<T>(Hashtable hash, string key)
	{
		object value;
		// Tries a direct cast, then enum from int, then Convert.ChangeType: a stored 3 read as an
		// enum gives that enum's value 3, and read as float gives 3.0. A missing key or null value
		// gives default(T); a value that cannot convert throws.
		if (null == hash || false == hash.TryGetValue(key, out value) || null == value)
		{
			return default(T);
		}
		if (value is T)
		{
			return (T)value;
		}
		Type type = typeof(T);
		if (type.IsEnum)
		{
			return (T)Enum.ToObject(type, Convert.ToInt32(value));
		}
		return (T)Convert.ChangeType(value, type);
	}

	// 방 시작 시간 설정 (먼저 설정한 값이 유지된다)
	public void UpdateRoomStartTimestamp()
	{
		// The first start time written is kept: any nonzero value already in the room stops later
		// calls.
		if (null == PhotonNetwork.room || 0 != roomUpdateTimestamp)
		{
			return;
		}
		SetRoomProperties(ROOM_UPDATE_TIMESTAMP, serverTimestamp);
	}

	//--------------------------------------------------------------------------------------------
	// 이벤트

	public bool SendRaiseEvent(byte eventCode, object content, EventCaching caching, bool sendReliable = true, bool receiveAll = true, int[] targetActors = null)
	{
		if (false == PhotonNetwork.inRoom)
		{
			return false;
		}
		RaiseEventOptions options = new RaiseEventOptions();
		options.CachingOption = caching;
		// receiveAll includes the sender; targetActors, when given, limits delivery to those actor
		// IDs.
		options.Receivers = receiveAll ? ReceiverGroup.All : ReceiverGroup.Others;
		options.TargetActors = targetActors;
		return PhotonNetwork.RaiseEvent(eventCode, content, sendReliable, options);
	}

	private void OnEvent(byte eventCode, object content, int senderID)
	{
		if (null != callbackRaiseEvent)
		{
			callbackRaiseEvent(eventCode, content, senderID);
		}
	}

	private Action<bool, Dictionary<string, object>> m_callbackWebRPC = null;

	public bool SendWebRPC(string name, Dictionary<string, object> data, Action<bool, Dictionary<string, object>> callback = null)
	{
		if (false == PhotonNetwork.inRoom)
		{
			return false;
		}
		// Only the latest callback is kept: a second call before the first response replaces it,
		// and the response goes to whichever callback is stored at that time.
		m_callbackWebRPC = callback;
		return PhotonNetwork.WebRpc(name, data);
	}

	// WebRPC 응답을 보낸 쪽의 콜백에 넘긴다 (ResultCode 0 이 성공)
	public override void OnWebRpcResponse(OperationResponse response)
	{
		Action<bool, Dictionary<string, object>> callback = m_callbackWebRPC;
		m_callbackWebRPC = null;
		if (null != callback)
		{
			// Reports failure when ReturnCode is nonzero or the int under key 207 is nonzero; the
			// value under key 208 is passed on, or null when it is not a dictionary.
			object resultCode = response[207];
			callback(0 != response.ReturnCode || (resultCode is int && 0 != (int)resultCode), response[208] as Dictionary<string, object>);
		}
	}

	//--------------------------------------------------------------------------------------------
	// RPC 큐

	// 방 정보를 받기 전에 도착한 RPC 를 보관할지 여부
	public bool EnqueueRPC(string rpcMethodName)
	{
		// A null name is looked up as empty; any name not added through AddQueueRPCIgnore gives
		// true.
		return false == m_hashQueueRPCIgnore.Contains(rpcMethodName ?? string.Empty);
	}

	public void AddQueueRPCIgnore(string rpcMethodName)
	{
		m_hashQueueRPCIgnore.Add(rpcMethodName);
	}

	//--------------------------------------------------------------------------------------------
	// 객체

	public GameObject Instantiate(string prefab)
	{
		if (false == PhotonNetwork.inRoom)
		{
			return null;
		}
		// One own object per room: once registered it is returned instead of instantiating
		// another.
		if (null != objMyPlayer)
		{
			return objMyPlayer.gameObject;
		}
		return PhotonNetwork.Instantiate(prefab, Vector3.zero, Quaternion.identity, 0);
	}

	public void AddPhotonInstantiate(GPhotonObject obj)
	{
		int ownerID = obj.photonView.ownerId;
		// A later object for the same owner replaces the earlier entry.
		m_hashPhotonObject[ownerID] = obj;

		if (obj.photonView.isMine)
		{
			objMyPlayer = obj;
			// 경기 중 재입장 : 끊기기 전 동기화 상태를 이어간다
			if (isRejoinRoom)
			{
				obj.enabledSync = m_IsRejoinSync;
			}
		}
		else if (isMasterClient && null != objMyPlayer)
		{
			// 늦게 들어온 사용자에게 방 정보 전달
			objMyPlayer.SendRPCRoomData(ownerID);
		}
	}

	public GPhotonObject GetPlayerObject(int id)
	{
		GPhotonObject obj = null;
		if (m_hashPhotonObject.TryGetValue(id, out obj) && null != obj)
		{
			return obj;
		}
		return null;
	}

	public PhotonPlayer GetPlayerData(int id)
	{
		// Linear search over the room's players; gives null outside a room or for an unknown ID.
		PhotonPlayer[] players = roomPlayerList;
		for (int i = 0; i < players.Length; ++i)
		{
			if (id == players[i].ID)
			{
				return players[i];
			}
		}
		return null;
	}

	public void LoadLevel(string scene)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using NetBase;

using WS;

/// <summary>
/// websocket을 관리.
/// </summary>
public class SAWebSocketManager : GSingletonMono<SAWebSocketManager>
{
	/// <summary>
	/// Heartbeat interval in seconds. The server drops a socket whose heartbeats arrive too slowly.
	/// </summary>
	private const float HEARTBEAT_TIME = 60f;

	private Dictionary<string, Action<string>>	m_hashRecv	= new Dictionary<string, Action<string>>();
	private BestHTTP.WebSocket.WebSocket		m_webSocket;
	private string								m_strURL	= string.Empty;

	/// <summary>
	/// -1 marks "no channel yet", so the first login ack always counts as a channel change.
	/// </summary>
	private int		m_nChannelIndex	= -1;
	private int		m_nMapID;
	private string[]	m_strTeamUIDs;

	private int m_nReconnectCount;

	/// <summary>
	/// 방에 입장하기 위해 만든 코루틴.
	/// </summary>
	private Coroutine	m_coroutineCreateRoom	= null;

	/// <summary>
	/// 서버에 연결된 상태인지 확인.
	/// </summary>
	private bool	m_IsConnected	= false;

	/// <summary>
	/// 채널 변경을 보낸 샌드큐.
	/// </summary>
	private GQueue<int> m_queueChangeChannel = new GQueue<int>();

	/// <summary>
	/// 유저 상태.
	/// </summary>
	public WS.E_MY_STATUS	myStatus { get; set; }

	/// <summary>
	/// 포톤방 이름.
	/// </summary>
	public string	roomName { get; set; }

	/// <summary>
	/// 서버 연결 여부.
	/// </summary>
	public bool	connected
	{
		get { return m_IsConnected; }
		set { m_IsConnected = value; }
	}

	/// <summary>
	/// 채널 번호.
	/// </summary>
	public int	channelIndex
	{
		get { return m_nChannelIndex; }
	}

	/// <summary>
	/// 방 응답 보다 내 응답이 먼저 도착했니?
	/// </summary>
	public bool	isEnterRoom
	{
		// True while a room coroutine is pending, meaning a match reply has arrived but the room
		// call has not finished yet.
		get { return null != m_coroutineCreateRoom; }
	}

	/// <summary>
	/// 초기화.
	/// </summary>
	public override void Awake()
	{

		base.Awake();

		m_hashRecv["SocketLogin"]					= OnRecvSocketLogin;
		m_hashRecv["ChannelMsgRecv"]				= OnRecvChannelMsgRecv;
		m_hashRecv["WhisperMessage"]				= OnRecvWhisperMessage;
		m_hashRecv["ChannelMove"]					= OnRecvChannelMove;
		m_hashRecv["HeartBeat"]						= OnRecvHeartBeat;
		m_hashRecv["PartyInviteRequest"]			= OnRecvPartyInviteRequest;
		m_hashRecv["PartyInviteAcceptNotify"]		= OnRecvPartyInviteAcceptNotify;
		m_hashRecv["PartyInviteRejectRequest"]		= OnRecvPartyInviteRejectRequest;
		m_hashRecv["PartyOutNotify"]				= OnRecvPartyOutNotify;
		m_hashRecv["PartyDataNotify"]				= OnRecvPartyDataNotify;
		m_hashRecv["PartyKickOutNotify"]			= OnRecvPartyKickOutNotify;
		m_hashRecv["GameMatch"]						= OnRecvGameMatch;
		m_hashRecv["GameMatchNotify"]				= OnRecvGameMatchNotify;
		m_hashRecv["TeamNotify"]					= OnRecvTeamNotify;
		m_hashRecv["InGameResult"]					= OnRecvInGameResult;
		m_hashRecv["MailNotify"]					= OnRecvMailNotify;
		m_hashRecv["FriendRequestNotify"]			= OnRecvFriendRequestNotify;
		m_hashRecv["FriendAllowNotify"]				= OnRecvFriendAllowNotify;
		m_hashRecv["FriendDeleteNotify"]			= OnRecvFriendDeleteNotify;
		m_hashRecv["DailyReset"]					= OnRecvDailyReset;
		m_hashRecv["GameCloseNotify"]				= OnRecvGameCloseNotify;

		// 포톤 IP 어드레스가 바뀌었을때 소켓도 바뀐 방식으로 접속.
		GSingletonPun<GPhotonManager>.Inst.callbackChangeIPAddr = OnChangeIPAddrCB;
	}

	private GQueue<S_Friend_Toast> m_queueFriendToast = new GQueue<S_Friend_Toast>();

	private struct S_Friend_Toast
	{
		public	string	uid;
		public	string	formatID;
	}

	private void Update()
	{
		// Toasts are shown in arrival order. If the head entry's friend data is not loaded yet,
		// the loop stops and retries next frame, so later toasts never overtake it.
		while(0 < m_queueFriendToast.Count)
		{
			// 전진만 가능한 friend toast.
			var data	= m_queueFriendToast.Peek();
			var info	= GSingletonMono<SAFriendManager>.Inst.FindData(data.uid);

			// 친구 데이터가 없으면 그만.
			if(null == info)
			{
				break;
			}

			// 친구 리스트가 있으면 토스트 발사.
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(data.formatID, info.nickName);

			// 이전으로 가지 않도록 삭제.
			m_queueFriendToast.Dequeue();
		}
	}

	/// <summary>
	/// 종료되면 ...
	/// </summary>
	private void OnApplicationQuit()
	{
		// This cancels "_invokeReconnectCB", which is a different name from the
		// "_OnInvokeReconnect" that _Reconnect schedules.
		CancelInvoke("_invokeReconnectCB");
		Close(false);
	}

	/// <summary>
	/// 접속을 끊을때 까지의 초기화.
	/// </summary>
	public void Destroy()
	{
		// Close runs first, because it ignores the queues and fields that are reset afterwards and
		// returns early when no socket exists.
		Close(false);

		m_queueChangeChannel.Clear();
		m_queueFriendToast.Clear();
		
		m_strURL			= string.Empty;
		m_nChannelIndex		= -1;
		m_nMapID			= 0;
		m_strTeamUIDs		= null;
		roomName			= string.Empty;
		m_nReconnectCount	= 0;

		CancelInvoke("_OnInvokeReconnect");
	}

	/// <summary>
	/// 연결.
	/// </summary>
	public void Connect(string url)
	{
		try
		{
			// Connect does nothing while a socket object exists, so a reconnect must call Close
			// first, which nulls m_webSocket. Any exception from the Uri or the socket setup is
			// swallowed.
			if(null != m_webSocket)
			{
				return;
			}

			// 나중에 재연결 때 사용하기 위해서 url을 저장.
			m_strURL	= url;

			m_webSocket	= new BestHTTP.WebSocket.WebSocket(new Uri(url), string.Empty, string.Empty);
			m_webSocket.OnOpen		= OnWebSocketOpenCB;
			m_webSocket.OnError		= OnWebSocketErrorCB;
			m_webSocket.OnMessage	= OnWebSocketMessageCB;
			m_webSocket.Open();
		}
		catch(Exception)
		{

		}
	}

	/// <summary>
	/// 닫는다.
	/// </summary>
	public void Close(bool reconnect)
	{
		if(null == m_webSocket)
		{
			return;
		}

		// The heartbeat repeat is started on each successful login, so it has to be cancelled
		// here. Otherwise a reconnect would leave two repeating timers running.
		CancelInvoke("_invokeHeartBeatCB");

		connected = false;

		// A reconnect keeps the room coroutine alive so a match already received can still enter
		// its room on the new socket. A full close stops it and clears the handle, so isEnterRoom
		// reads false afterwards.
		if(false == reconnect && null != m_coroutineCreateRoom)
		{
			StopCoroutine(m_coroutineCreateRoom);
			m_coroutineCreateRoom = null;
		}

		// 채널을 변경할 필요가 없으므로 큐를 비워준다.
		m_queueChangeChannel.Clear();

		m_webSocket.Close();
		m_webSocket = null;
	}

	/// <summary>
	/// 친구 토스트를 넣어준다.
	/// </summary>
	private void _AddFriendToast(string uid, string formatID)
	{
		S_Friend_Toast data;
		data.uid		= uid;
		data.formatID	= formatID;
		m_queueFriendToast.Enqueue(data);
	}

	#region OnWebSocket Callback
	/// <summary>
	/// 포톤 IP 어드레스가 바뀌었을때 재연결.
	/// </summary>
	private void OnChangeIPAddrCB(string oldIP, string newIP)
	{
		// URL가 없으면 연결조차 안됨.
		if(string.IsNullOrEmpty(m_strURL))
		{
			return;
		}

		// 연결하는 코드를 재활용.
		m_nReconnectCount	= 1;
		_Reconnect();
	}

	/// <summary>
	/// 서버에 재접속하도록 연출만 수행한다.
	/// </summary>
	private void _Reconnect()
	{
		// The IsInvoking check collapses repeated errors into a single pending reconnect, so a
		// burst of errors within 0.5s reopens the socket once.
		if(false == IsInvoking("_OnInvokeReconnect"))
		{
			Invoke("_OnInvokeReconnect", 0.5f);
		}
	}

	/// <summary>
	/// 서버에 재접속한다.
	/// </summary>
	private void _OnInvokeReconnect()
	{
		// 10회 이상 서버 접속 실패면 타이틀로 보낸다.
		if(10 < m_nReconnectCount)
		{
			SAWeb.Disconnect("Websocket reconnect");
		}
		else
		{
			Close(true);
			Connect(m_strURL);
		}

		++m_nReconnectCount;
	}

	/// <summary>
	/// 서버에 연결된 후 로그인을 수행.
	/// </summary>
	public void OnWebSocketOpenCB(BestHTTP.WebSocket.WebSocket ws)
	{
		SendSocketLogin();
	}

	/// <summary>
	/// 웹소켓에 에러가 발생했을때.
	/// </summary>
	public void OnWebSocketErrorCB(BestHTTP.WebSocket.WebSocket ws, Exception ex)
	{
		// Exception: Server initiated close
		// 에러메시지를 보면 닫힌다고 하는것으로 보임.
		// 웹소켓 서버에서 정해진 시간보다 하트비트가 느리면 강제로 접속 끊음.
		if(ex.Message.Equals("TCP Stream closed unexpectedly by the remote server"))
		{
			SAWeb.Disconnect(ex.Message);
		}
		else
		{
			// Any error other than a remote stream close starts the count at 1 if no run of
			// attempts is in progress; otherwise the running count is kept.
			if(0 == m_nReconnectCount)
			{
				m_nReconnectCount	= 1;
			}
			_Reconnect();
		}
	}

	/// <summary>
	/// 웹소켓에서 메시지가 왔을때.
	/// </summary>
	public void OnWebSocketMessageCB(BestHTTP.WebSocket.WebSocket ws, string message)
	{
		// 웹소켓 패킷을 받는다.
		WebSocketPacket packet = JsonConvert.DeserializeObject<WebSocketPacket>(message);

		// 핸들러가 등록되어 있는지 검색.
		if(m_hashRecv.ContainsKey(packet.Action) == false)
		{
			return;
		}


		// 패킷 타입에 맞는 함수를 부른다.
		m_hashRecv[packet.Action].Invoke(packet.Body);
	}

	/// <summary>
	/// 연결이 끊어졌을때 접속을 했었다면 타이틀로 보낸다.
	/// </summary>
	public void OnWebSocketCloseCB(BestHTTP.WebSocket.WebSocket ws, UInt16 code, string message)
	{
		// 재연결 하지 않고 웹소켓 접속 끊음.
		SAWeb.Disconnect("Websocket Close");
	}
	#endregion

	#region SendCommand
	/// <summary>
	/// 하트비트를 보내야 하는 시간이 됨.
	/// </summary>
	private void _invokeHeartBeatCB()
	{
		if(true == connected)
		{
			SendHeartBeat();
		}
	}

	/// <summary>
	/// 소켓 로그인.
	/// </summary>
	public bool SendSocketLogin()
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		SocketLogin.Req data = new SocketLogin.Req();

		try
		{
			WebSocketPacket packet	= new WebSocketPacket();
			packet.Action	= "SocketLogin";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.Nick 		= GSingletonMono<SAUserManager>.Inst.nickName;
			data.MacAddr	= GNetworkUtil.getMACAddress();
			data.OS			= 1;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 챗메시지 보내기.
	/// </summary>
	public bool SendChatMessage(string nickName, string message)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		SendMessage.Req data = new SendMessage.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "SendMessage";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.Nick		= nickName;
			data.Msg		= message;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 귓속말 메시지를 보낸다.
	/// </summary>
	public bool SendWhisperMessage(string uid, string nick, string message)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		WhisperMessage.Req data = new WhisperMessage.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "WhisperMessage";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.TargetNick	= nick;
			data.TargetUid	= uid;
			data.Msg		= message;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 서버에 채널 이동을 알린다.
	/// </summary>
	public bool SendChangedChannel(int index)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		ChannelMove.Req data = new ChannelMove.Req();

		try
		{
			WebSocketPacket packet	= new WebSocketPacket();
			packet.Action 	= "ChannelMove";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.Idx		= index;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);

			// 채널을 큐에 넣어준다.
			m_queueChangeChannel.Enqueue(index);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 서버에 하트비트전송.
	/// </summary>
	public bool SendHeartBeat()
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		HeartBeat.Req data = new HeartBeat.Req();

		try
		{
			WebSocketPacket packet	= new WebSocketPacket();
			packet.Action	= "HeartBeat";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 파티 초대 요청.
	/// </summary>
	public bool SendPartyInvite(string uid, int mapID)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		PartyInvite.Req data = new PartyInvite.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "PartyInvite";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.ReqUid		= uid;
			data.MapId		= mapID;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 파티 초대 수락.
	/// </summary>
	public bool SendPartyInviteAccept(string uid)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		// The old room name is cleared before accepting, so a stale name is not used before the
		// match notice sets a new one.
		roomName	= string.Empty;

		bool retcode = true;

		PartyInviteAccept.Req data = new PartyInviteAccept.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "PartyInviteAccept";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.ReqUid 	= uid;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 파티 초대 거부.
	/// </summary>
	public bool SendPartyInviteReject(string uid)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		PartyInviteReject.Req data = new PartyInviteReject.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "PartyInviteReject";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.ReqUid 	= uid;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 파티 갱신 요청.
	/// </summary>
	public bool SendPartyOut(string[] members)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		PartyOut.Req data = new PartyOut.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "PartyOut";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.Members	= members;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 파티 추방 요청.
	/// </summary>
	public bool SendPartyKickOut(string uid)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		PartyKickOut.Req data = new PartyKickOut.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "PartyKickOut";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.ReqUid		= uid;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}
	
	/// <summary>
	/// 게임 매칭 요청.
	/// </summary>
	public bool SendGameMatch(int mapID, string[] team)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		// Map and team are stored even if the send fails afterwards.
		m_nMapID		= mapID;
		m_strTeamUIDs	= team;

		bool retcode = true;

		GameMatch.Req data = new GameMatch.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "GameMatch";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.UserId 	= GSingletonMono<SAUserManager>.Inst.nickName;
			data.MapId		= mapID;
			data.Uids		= team;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}

	/// <summary>
	/// 인게임 셋팅.
	/// </summary>
	public bool SendInGameSetting(string gameId, int charId, int charLv, int weaponId, int weaponLv, int costumeId, int costumeLv)
	{
		if(null == m_webSocket)
		{
			return false;
		}

		if(true == string.IsNullOrEmpty(SAWeb.UID)
		|| true == string.IsNullOrEmpty(SAWeb.SESSION_KEY))
		{
			return false;
		}

		bool retcode = true;

		InGameSetting.Req data = new InGameSetting.Req();

		try
		{
			WebSocketPacket packet = new WebSocketPacket();
			packet.Action	= "InGameSetting";

			data.SessionKey	= SAWeb.SESSION_KEY;
			data.Uid 		= SAWeb.UID;
			data.GameId		= gameId;
			data.CharId		= charId;
			data.CharLv		= charLv;
			data.WeaponId	= weaponId;
			data.WeaponLv	= weaponLv;
			data.CostumeId	= costumeId;
			data.CostumeLv	= costumeLv;

			packet.Body		= JsonConvert.SerializeObject(data);

			string jsonPacket = JsonConvert.SerializeObject(packet);

			m_webSocket.Send(jsonPacket);
		}
		catch(Exception)
		{
			retcode = false;
		}

		data = null;

		return retcode;
	}
	#endregion

	#region Recv Proc
	/// <summary>
	/// 소켓 로그인이 완료 되었으면 하트비트 시작.
	/// </summary>
	private void OnRecvSocketLogin(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				SocketLogin.Ack ack = JsonConvert.DeserializeObject<SocketLogin.Ack>(data);

				if(false == string.IsNullOrEmpty(ack.Err))
				{
					SAWeb.Disconnect(string.Format("OnRecvSocketLogin error={0}", ack.Err));
					return;
				}

				// 하트비트 시작.
				InvokeRepeating("_invokeHeartBeatCB", HEARTBEAT_TIME, HEARTBEAT_TIME);

				// 입장하는 채널의 변경된 채널만 확인.
				if(ack.Idx != m_nChannelIndex)
				{
					// 채팅 초기화 하고.
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().Reset();
					// 채널에 진입했다고 메시지 띄운다.
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(string.Format(Localization.Get("TEXT_CHAT_SYS_MSG_CHANNEL_JOIN"), ack.Idx), false);
				}

				// 입력에 성공했으니 재접속 카운트 리셋하영.
				m_nReconnectCount	= 0;

				// 연결됨.
				m_IsConnected	= true;

				// 채널인덱스 갱신.
				m_nChannelIndex = ack.Idx;
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 채팅 정보가 넘어왔다.
	/// </summary>
	private void OnRecvChannelMsgRecv(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				ChannelMsgRecv ack = JsonConvert.DeserializeObject<ChannelMsgRecv>(data);

				// 블락된 친구의 메시지면 무시.
				if(GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, ack.Uid))
				{
					return;
				}

				// 인터넷 채팅에 표시하도록 전달.
				switch((E_CHAT)ack.Type)
				{
				case E_CHAT.Normal:
					// The server echoes normal chat back to its sender. The local copy is assumed
					// to be shown already, so the echo is skipped.
					if(false == SAWeb.UID.Equals(ack.Uid))			// 서버에서는 채팅을 자신에게두 보내고 있땅.
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(ack.Uid, ack.Nick, ack.Msg, "FFFFFFFF", false);
					}
					break;
				case E_CHAT.Whisper:		// 다른 사람한테서 오는 메시지는 여기서 온다.
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(ack.Uid, ack.Nick, ack.Msg, "FF00FFFF", false);
					break;
				case E_CHAT.Announce:
					GSingletonMono<GUIManager>.Inst.Get<SAUIAnnouncement>().EnqueueMessage(ack.Msg);
					break;
				case E_CHAT.Item:
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(ack.Uid, ack.Nick, ack.Msg, "FFFFFFFF", false);
					break;
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 귓속말이 왔닷.
	/// </summary>
	private void OnRecvWhisperMessage(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				WhisperMessage.Ack ack = JsonConvert.DeserializeObject<WhisperMessage.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvWhisperMessage error={0}", ack.Err));
					return;
				}

				// 인터넷 채팅에 표시하도록 전달.
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(ack.TargetUid, ack.TargetNick, ack.Msg, "FF00FFFF", false);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 채널 이동.
	/// </summary>
	private void OnRecvChannelMove(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				ChannelMove.Ack ack = JsonConvert.DeserializeObject<ChannelMove.Ack>(data);

				// 보내기 전에 넣었던 채널을 꺼낸다.
				int index = m_queueChangeChannel.Dequeue();

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					if(ack.Err.Equals("channel_overflow"))
					{
						// 해당채널이 꽉찼다고 경고 메시지를 띄운다.
						GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CHANNEL_OVERFLOW"));
					}
					else
					{
						// 웹 서버 연결 정보가 없으면 재접속해주기.
						SAWeb.Disconnect(string.Format("OnRecvChannelMove error={0}", ack.Err));
					}
					return;
				}

				// 성공해서 채널 값을 갱신.
				m_nChannelIndex = index;

				// 인터넷 채팅에 표시하도록 전달.
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().AddMessage(string.Format(Localization.Get("TEXT_CHAT_SYS_MSG_CHANNEL_JOIN"), m_nChannelIndex), false);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 하트비트가 왔으니 갱신.
	/// </summary>
	private void OnRecvHeartBeat(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				HeartBeat.Ack ack = JsonConvert.DeserializeObject<HeartBeat.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvHeartBeat error={0}", ack.Err));
					return;
				}

				// Server time is updated from each heartbeat reply.
				GDateTime.ServerTime = GValueParse.DateParse(ack.Date);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 요청 보낸 녀석이 파티초대를 보냈다.
	/// 우리는 내 UI가 떠있지 않으면 파티대기실 뛰어줘야 한다.
	/// </summary>
	private void OnRecvPartyInviteRequest(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyInviteRequest.Ack ack = JsonConvert.DeserializeObject<PartyInviteRequest.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyInviteRequest error={0}", ack.Err));
					return;
				}

				// 나는 파티 생성 팝업이 있거나 포톤룸에 참가 되어 있는 상태면 자동 거부 처리.
				if(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow
				|| GSingletonPun<GPhotonManager>.Inst.inRoom)
				{
					SendPartyInviteReject(ack.ReqUid);
				}
				else
				{
					// 이미 초대를 받은 상태라면 비워준다.
					if(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().isShow)
					{
						SAWebSocketManager.Inst.SendPartyInviteReject(ack.ReqUid);
					}
					else
					{
						// 안내 팝업을 보여준다.
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().ownerID	= ack.ReqUid;
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().mapID		= ack.MapId;
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					}

					// 메뉴에 있는 경우 보내기 UI에 초대를 받은 녀석 이름이 있다면 바로 OnClickCancel을 수행한다.
					if(GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.TeamMake
					&& null != GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().GetInvitingUid(ack.ReqUid))
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().OnClickCancel();
					}
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 요청에 대해 수락을 했으니 멤버에 넣어줘야한다.
	/// </summary>
	private void OnRecvPartyInviteAcceptNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyInviteAcceptNotify.Ack ack = JsonConvert.DeserializeObject<PartyInviteAcceptNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyInviteAcceptNotify error={0}", ack.Err));
					return;
				}

				// 팀에 추가.
				GSingletonMono<SAFriendManager>.Inst.AddTeam(ack.ReqUid);

				// 방장은 수락을 받으면 바로 파티를 만들자. (포톤서버를 한번만킨다.)
				if(SAWeb.UID.Equals(GSingletonMono<SAFriendManager>.Inst.teamOwnerID))
				{
					// 수락했다고 전송.
					GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamInviteAccept(ack.ReqUid);
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 요청에 대해 거부했으니 메시지를 전달하자.
	/// </summary>
	private void OnRecvPartyInviteRejectRequest(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyInviteRejectRequest.Ack ack = JsonConvert.DeserializeObject<PartyInviteRejectRequest.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyInviteRejectRequest error={0}", ack.Err));
					return;
				}

				// 방장은 거부이벤트를 받으면 메시지 보낸다.
				if(SAWeb.UID.Equals(GSingletonMono<SAFriendManager>.Inst.teamOwnerID))
				{
					// 거부했다고 전송.
					GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamInviteReject(ack.ReqUid);
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 파티 방을 나갔다는 정보.
	/// </summary>
	private void OnRecvPartyOutNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyOutNotify.Ack ack = JsonConvert.DeserializeObject<PartyOutNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyOutNotify error={0}", ack.Err));
					return;
				}

				// 방장이 나가면 파티 해체.
				if(ack.ReqUid.Equals(GSingletonMono<SAFriendManager>.Inst.teamOwnerID))
				{
					// 포톤 채널에 있을때는 So Long.
					if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
					{
						GSingletonMono<SAFriendManager>.Inst.DestroyTeam();

						// 초대 팝업이 있는 상태면 끈다.
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
					}
				}
				else	// 일반 인원 나가면 리스트에서 삭제.
				{
					GSingletonMono<SAFriendManager>.Inst.RemoveTeam(ack.ReqUid);

					// 방장은 나갔다고 전송.
					if(SAWeb.UID.Equals(GSingletonMono<SAFriendManager>.Inst.teamOwnerID))
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamOut(ack.ReqUid);
					}
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 파티 정보가 왔다.
	/// </summary>
	private void OnRecvPartyDataNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyDataNotify.Ack ack = JsonConvert.DeserializeObject<PartyDataNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyDataNotify error={0}", ack.Err));
					return;
				}

				// A null Members array throws here and the exception is swallowed, so nothing is
				// added to the team.
				int length = ack.Members.Length;
				for(int i = 0; i < length; ++i)
				{
					GSingletonMono<SAFriendManager>.Inst.AddTeam(ack.Members[i]);
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 파티원 중 누군가 추방 당함.
	/// </summary>
	private void OnRecvPartyKickOutNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				PartyKickOutNotify.Ack ack = JsonConvert.DeserializeObject<PartyKickOutNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvPartyKickOutNotify error={0}", ack.Err));
					return;
				}

				// 내가 추방당해야 한다.
				if(SAWeb.UID.Equals(ack.ReqUid))
				{
					// 팀을 없애고.
					GSingletonMono<SAFriendManager>.Inst.DestroyTeam();

					// 팝업을 끈다.
					GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
				}
				else	// 나머지는 리스트에서 없앤다.
				{
					GSingletonMono<SAFriendManager>.Inst.RemoveTeam(ack.ReqUid);
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 포톤 서버 정보가 왔어요.
	/// </summary>
	private void OnRecvGameMatch(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				GameMatch.Ack ack = JsonConvert.DeserializeObject<GameMatch.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvGameMatch error={0}", ack.Err));
					return;
				}

				// 포톤 방이름을 보관하고.
				roomName	= ack.GameId;

				// 방 생성 코루틴이 없으면 만들어 준다.
				if(null == m_coroutineCreateRoom)
				{
					m_coroutineCreateRoom = StartCoroutine(OnCreateRoom(true));
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 포톤으로 방생성 goo goo dolls.
	/// </summary>
	private IEnumerator OnCreateRoom(bool isCreate)
	{
		// 방 생성 시그널을 받기도 전에 혼자 생성했네염.
		while(false == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Equals("SceneLobby"))
		{
			yield return new WaitForSeconds(0.1f);
		}

		// 방장은 방 이름만 생성만 하면 될듯.
		if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
		{
			// Wait until Photon reports ConnectedToMaster or JoinedLobby, because creating or
			// joining a room in any other client state would be rejected. This loop has no
			// timeout, so it polls every 0.1s until one of those states is reached.
			while(PhotonNetwork.networkingPeer.State != ClientState.ConnectedToMaster &&
			      PhotonNetwork.networkingPeer.State != ClientState.JoinedLobby)
			{
				yield return new WaitForSeconds(0.1f);
			}

			// An extra half-second pause after the peer state check, before the room call is
			// issued.
			yield return new WaitForSeconds(0.5f);

			if(isCreate)
			{
				GSingletonPun<GPhotonManager>.Inst.CreateRoom(roomName, 
				                                              GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
				                                              GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonCreateCB,
				                                              GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties,
				                                              false,
				                                              GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value);
			}
			else
			{
				// 이 부분은 regist 나 웹소켓 로그인에서 포톤 초기화가 성공하면 호출되는 곳이다.
				GSingletonPun<GPhotonManager>.Inst.JoinRoom(roomName,
				                                            GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
				                                            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB,
				                                            GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
			}
		}

		// 코루틴 핸들 제거.
		m_coroutineCreateRoom = null;
	}

	/// <summary>
	/// 게임 매치 정보가 왔으니 포톤방에 입장.
	/// </summary>
	private void OnRecvGameMatchNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				GameMatchNotify.Ack ack = JsonConvert.DeserializeObject<GameMatchNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvGameMatchNotify error={0}", ack.Err));
					return;
				}

				// 포톤 방이름을 보관하고.
				roomName	= ack.GameId;

				// 방 생성 코루틴이 없으면 만들어 준다.
				if(null == m_coroutineCreateRoom)
				{
					m_coroutineCreateRoom = StartCoroutine(OnCreateRoom(false));
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// TeamNotify를 받았다.
	/// </summary>
	private void OnRecvTeamNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				TeamNotify.Ack ack = JsonConvert.DeserializeObject<TeamNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvTeamNotify error={0}", ack.Err));
					return;
				}

				// 데모 씬이 아니면...
				if(false == string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
				{
					// Raise Event 3번 호출하자.
					GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent(Photon.Common.E_EVENTID.ETYPE_RECV_PARTY_INFO,
					                                                  data,
					                                                  EventCaching.AddToRoomCacheGlobal,
					                                                  false,
					                                                  true,
					                                                  null);
				}

				// 기존정보 세팅.
				GSingletonMono<SAPlayManager>.Inst.SetTeamIndex(ack.BlueTeam, ack.RedTeam);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 게임 결과 정보가 왔다.
	/// </summary>
	private void OnRecvInGameResult(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				InGameResult.Ack ack = JsonConvert.DeserializeObject<InGameResult.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvInGameResult error={0}", ack.Err));
					return;
				}

				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().recvData	= ack;
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 메일 정보가 왔다.
	/// </summary>
	private void OnRecvMailNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				MailNotify.Ack ack = JsonConvert.DeserializeObject<MailNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvMailNotify error={0}", ack.Err));
					return;
				}

				// The two literal 1 arguments are passed to Add as they are.
				GSingletonMono<SAMailManager>.Inst.Add(
					ack.MailIdx,
					ack.Mail.Id,
					(E_ITEM)ack.Mail.Item.Type,
					1,
					1,
					ack.Mail.Item.Id,
					ack.Mail.Item.Amount,
					GValueParse.DateParse(ack.Mail.Tm)
				);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 친구 요청 정보가 왔다.
	/// </summary>
	private void OnRecvFriendRequestNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				FriendRequestNotify.Ack ack = JsonConvert.DeserializeObject<FriendRequestNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvFriendRequestNotify error={0}", ack.Err));
					return;
				}

				// 차단 리스트에 있으면 바로거부하자.
				if(GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, ack.FriendUid))
				{
					// A friend request from a blocked user is rejected through the web API, not
					// the socket, and no toast is queued.
					SAWeb.Request<FriendReject.Req>(SAWeb.OnWebResponseCB, new FriendReject.Req(ack.FriendUid));
				}
				else	// 이외는 추가해 주자~
				{
					// 데이터를 추가.
					GSingletonMono<SAFriendManager>.Inst.AddData(ack.FriendUid, string.Empty, -1, -1, GDateTime.Now.ToString());

					// 친구 응답에 추가.
					GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listResponse, ack.FriendUid);
					
					// 화면에 갱신.
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Response, ack.FriendUid);

					// 메뉴 뱃지 갱신.
					GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Friend);

					// 팝업의 카운트도 갱신.
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateRecvFriendCount();

					// 토스트 메시지 띄우기.
					// ex. <SPACE '닉네임' FORMAT="TEXT_CHAT_SYS_MSG_FRIEND_REQUEST"/>
					// "닉네임"님에게 친구요청을 받았습니다.
					_AddFriendToast(ack.FriendUid, "TEXT_CHAT_SYS_MSG_FRIEND_REQUEST");
				}
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 친구 수락 정보가 왔다.
	/// </summary>
	private void OnRecvFriendAllowNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				FriendAllowNotify.Ack ack = JsonConvert.DeserializeObject<FriendAllowNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvFriendAllowNotify error={0}", ack.Err));
					return;
				}

				// 기존에 보낸 리스트를 화면에서 없앰.
				GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Request, ack.FriendUid);

				// 응답 리스트가 남아있다면 화면에서 없앰.
				GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Response, ack.FriendUid);

				// 이 도우미는 add가 성공하면 리턴한다.
				if(GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listFriend, ack.FriendUid))
				{
					// 친구 리스트에 추가 추가.
					GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Friend, ack.FriendUid);
				}

				// 토스트 메시지 띄우기.
				// ex. <SPACE '닉네임' FORMAT="TEXT_CHAT_SYS_MSG_FRIEND"/>
				// "닉네임"님과 친구가 되었습니다.
				_AddFriendToast(ack.FriendUid, "TEXT_CHAT_SYS_MSG_FRIEND");
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 친구 삭제 정보가 왔다.
	/// </summary>
	private void OnRecvFriendDeleteNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				FriendDeleteNotify.Ack ack = JsonConvert.DeserializeObject<FriendDeleteNotify.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvFriendDeleteNotify error={0}", ack.Err));
					return;
				}

				// 친구 리스트에서 삭제.
				GSingletonMono<SAFriendManager>.Inst.RemoveList(GSingletonMono<SAFriendManager>.Inst.listFriend, ack.FriendUid);

				// 리스트 화면에서 친구 리스트에 있는 것을 제거.
				GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().RemoveItem(SAUIFriendItem.E_TYPE.Friend, ack.FriendUid);
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 일일 리셋 정보가 왔다.
	/// </summary>
	private void OnRecvDailyReset(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				DailyReset.Ack ack = JsonConvert.DeserializeObject<DailyReset.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvDailyReset error={0}", ack.Err));
					return;
				}

				// 신규 아이템 업데이트.
				GSingletonMono<SAUserManager>.Inst.SetShopPiece(ack.Goods);

				// 상점 new 표시.
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().hasNewItem = true;

				// 영향받는 상점과 조각으로 넘어야한다.
				GSingletonMono<SAItemCountManager>.Inst.updateFlags |= SAItemCountManager.E_FLAG.Shop | SAItemCountManager.E_FLAG.Piece;

				// 메뉴에 있는 상점 뱃지 갱신.
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Shop);

				// 상점 갱신.
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdateList();
			}
			catch(Exception)
			{
			}
		}
	}

	/// <summary>
	/// 게임 닫기 정보가 왔다.
	/// </summary>
	private void OnRecvGameCloseNotify(string data)
	{
		if(false == string.IsNullOrEmpty(data))
		{
			try
			{
				// The body is read as DailyReset.Ack, and only its Err field is used.
				DailyReset.Ack ack = JsonConvert.DeserializeObject<DailyReset.Ack>(data);

				// 에러코드가 있니?
				if(false == string.IsNullOrEmpty(ack.Err))
				{
					// 웹 서버 연결 정보가 없으면 재접속해주기.
					SAWeb.Disconnect(string.Format("OnRecvGameCloseNotify error={0}", ack.Err));
					return;
				}

				// 방이름을 비워라.
				roomName = string.Empty;

				// 메시지를 띄워준다.
				GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_CHAT_SYS_MSG_MATCH_FAILURE");

				// 파티 팝업을 강제 종료.
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnClickExit();
			}
			catch(Exception)
			{
			}
		}
	}
	#endregion
}

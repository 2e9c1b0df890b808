/*
 * Runs the login screen from server choice through to the lobby or a rejoined room. Entering the
 * Login state starts a coroutine that polls a web concurrent-user count; it then starts a chain of
 * web requests in which each callback sends the next: login (or account creation), config, account
 * data, friend list and mail list. The mail list callback connects to Photon, and the connect
 * callback loads the lobby or, for a pending rejoin, installs join and leave handlers. The state
 * setter, m_eServerURL and the static SAConfig and SAWeb fields are the shared state every step
 * reads. Web failures in the chain end in SAWeb.Disconnect, while Local responses fill in
 * placeholder data so the chain can continue without a server.
 */
using BestHTTP;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUISceneLogin : GUIBase 
{
	/// <summary>
	/// Body of the concurrent-user reply, deserialized in OnWebResponseCCUCB; only CCU is compared,
	/// against SAConfig.MAX_CCU.
	/// </summary>
	[System.Serializable]
	public class ServerCCU
	{
		public int CCU;
		public string Date;
	}
	/// <summary>
	/// Panels chosen by the state setter; Total is the field's starting value, so the first real
	/// assignment always differs and takes effect.
	/// </summary>
	public enum E_STATE
	{
		Wait,
		LoginInput,
		LoginTouch,
		Login,
		PlatformLogin,

		Total
	}
	/// <summary>
	/// The integer value is saved to PlayerPrefs and matched against uiToggleServer indexes, so
	/// reordering members changes both the saved choice and which toggle lights up.
	/// </summary>
	public enum E_SERVER_URL
	{
		Dev,
		TaltevikQA,		
		LoadQA,
		Local,
		Service,

		Total
	}
	/// <summary>
	/// Steps of the OnWebMaxCCU loop; the loop leaves Wait only when OnWebResponseCCUCB sets MaxCCU
	/// or Next.
	/// </summary>
	public enum E_WEB_CCU
	{
		Req,
		Wait,
		MaxCCU,
		Next,

		Total
	}

	public	UIInput				uiInputID;
	public	GameObject			goServer;
	/// <summary>
	/// Toggle i is checked when (int)m_eServerURL equals i, so the array order must follow
	/// E_SERVER_URL.
	/// </summary>
	public	UIToggle[]			uiToggleServer;
	public	GameObject			goWait;
	public	GameObject			goLoginInput;
	public	GameObject			goLoginTouch;
	public	UILabel				uiLabelVersion;
	public	GameObject			goPlatformLogin;
	public	UIWidget			uiWidgetDeviceCode;
	/// <summary>
	/// Moved by _FitPosition, together with the tween endpoints in tpCoa, for the current screen
	/// ratio.
	/// </summary>
	public	Transform			tmCoa;
	public	TweenPosition		tpCoa;

	/// <summary>
	/// Sent with the ClientLogin and CreateAccount requests; the field starts empty because this
	/// initializer does not go through the userID setter.
	/// </summary>
	private	string				m_strUserID				= string.Empty;
	/// <summary>
	/// Set while the one-player room is being created after a failed rejoin; while it is true,
	/// OnPhotonConnectCB returns before loading any scene.
	/// </summary>
	private	bool				m_IsTempCreateRoom		= false;
	private	E_STATE				m_eState				= E_STATE.Total;
	private	E_SERVER_URL		m_eServerURL			= E_SERVER_URL.Total;
	private	E_WEB_CCU			m_eWebCCU				= E_WEB_CCU.Total;

#region Get/Set
	/// <summary>
	/// An empty or null value is replaced with SystemInfo.deviceUniqueIdentifier, so a blank ID box
	/// logs in with the device identifier.
	/// </summary>
	public	string					userID				{ get { return m_strUserID; }			set
		{
			m_strUserID = value;
			if (string.IsNullOrEmpty(m_strUserID))
			{
				m_strUserID = SystemInfo.deviceUniqueIdentifier;
			}					
		}
	}
	/// <summary>
	/// Assigning the current state does nothing. Every real change first stops all coroutines on
	/// this object, which ends a running OnWebMaxCCU or OnJoinRoom, and then shows exactly one of
	/// the four panels.
	/// </summary>
	public	E_STATE					state				{ get { return m_eState; }				set
	{
		if (m_eState			!= value)
		{
			m_eState = value;

			StopAllCoroutines();

			switch (m_eState)
			{
			case E_STATE.Wait:
				// SAUserManager is switched off while waiting on a platform sign-in and switched
				// back on when Login starts.
				GSingletonMono<SAUserManager>.Inst.enabled	= false;
				goWait.SetActive(true);
				goLoginInput.SetActive(false);
				goLoginTouch.SetActive(false);
				goPlatformLogin.SetActive(false);
				break;

			case E_STATE.LoginInput:
				goWait.SetActive(false);
				goLoginInput.SetActive(true);
				goLoginTouch.SetActive(false);
				goPlatformLogin.SetActive(false);
				break;

			case E_STATE.LoginTouch:
				goWait.SetActive(false);
				goLoginInput.SetActive(false);
				goLoginTouch.SetActive(true);
				goPlatformLogin.SetActive(false);
				break;

			case E_STATE.Login:
				GSingletonMono<SAUserManager>.Inst.enabled	= true;
				goWait.SetActive(true);
				goLoginInput.SetActive(false);
				goLoginTouch.SetActive(false);
				goPlatformLogin.SetActive(false);
				// The login request is sent only after this coroutine's concurrent-user check
				// reaches Next.
				StartCoroutine(OnWebMaxCCU());
				break;

			case E_STATE.PlatformLogin:
				goWait.SetActive(false);
				goLoginInput.SetActive(false);
				goLoginTouch.SetActive(false);
				goPlatformLogin.SetActive(true);
				break;
			}
		}
	} }
	/// <summary>
	/// Write-only. Local clears SAConfig.WEB_SERVER_URL, which makes OnWebMaxCCU skip the count
	/// check and sets webAuth to false in _ConnectPhotonServer. There is no case for Service here,
	/// so choosing it leaves the URL unchanged. Any change is saved under SERVER_URL for Show to
	/// restore.
	/// </summary>
	public	E_SERVER_URL			serverURL			{ set
		{
			if (m_eServerURL		!= value)
			{
				m_eServerURL = value;

				switch (m_eServerURL)
				{
				case E_SERVER_URL.Dev:		SAConfig.WEB_SERVER_URL = "http://dev-server.example:3301/";							break;
				case E_SERVER_URL.TaltevikQA:	SAConfig.WEB_SERVER_URL = "http://203.0.113.10:3301/";									break;
				case E_SERVER_URL.LoadQA:	SAConfig.WEB_SERVER_URL = "http://203.0.113.11:3301/";									break;
				case E_SERVER_URL.Local:	SAConfig.WEB_SERVER_URL = string.Empty;													break;
				}					

				PlayerPrefs.SetInt("SERVER_URL", (int)m_eServerURL);
				PlayerPrefs.Save();
			}
		}
	}
#endregion Get/Set

	public override void Awake()
	{
		base.Awake();
		
		// The literal tested here is non-empty, so in practice the server picker is visible only
		// when SAConfig.DEBUG is set.
		if (false == SAConfig.DEBUG && false == string.IsNullOrEmpty("https://storage.example/Client/client.json"))
		{
			goServer.SetActive(false);
		}
		else if (SAConfig.DEBUG)
		{
			goServer.SetActive(true);
		}
		else
		{
			goServer.SetActive(false);
		}

		_FitPosition();
		// Delegate.Combine adds _FitPosition to any handlers already on callbackResize instead of
		// replacing them, so the layout is reapplied after every resize.
		GSingletonMono<SAUIFitManager>.Inst.callbackResize = (System.Action)System.Delegate.Combine(GSingletonMono<SAUIFitManager>.Inst.callbackResize, new System.Action(_FitPosition));

		uiLabelVersion.text = string.Format("v{0}", Application.version);
		goPlatformLogin.SetActive(false);
		uiWidgetDeviceCode.grayscale = 1;
	}

	/// <summary>
	/// If the base Show refuses, nothing here runs. Showing resets the temporary-room flag and, in
	/// debug, restores the server and the last typed ID. Hiding stops every coroutine on this
	/// object.
	/// </summary>
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (base.Show(IsShow, ePopup, eType) == false)
		{
			return false;
		}

		if (IsShow)
		{
			GSingletonMono<GBlurManager>.Inst.Release();

			m_IsTempCreateRoom		= false;
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

 			// The literal is non-empty, so this branch runs only in debug builds.
 			if (SAConfig.DEBUG || string.IsNullOrEmpty("https://storage.example/Client/client.json"))
			{				
				if (goServer.activeSelf)
				{
					// With no saved value the default 2 casts to LoadQA; the toggle loop that
					// follows then checks only the button whose index matches.
					serverURL = (E_SERVER_URL)PlayerPrefs.GetInt("SERVER_URL", 2);

					for(int i = 0; i < uiToggleServer.Length; ++i)
					{
						if ((int)m_eServerURL == i)
						{
							uiToggleServer[i].value		= true;
						}
						else
						{
							uiToggleServer[i].value		= false;
						}
					}
				}
				else if (SAConfig.DEV)
				{
					serverURL = E_SERVER_URL.Dev;
				}
				else
				{
					serverURL = E_SERVER_URL.LoadQA;
				}

				// Restores the ID that OnClickLogin last saved.
				uiInputID.value = PlayerPrefs.GetString("UserID");
			}
		}
		else
		{
			StopAllCoroutines();
		}

		return true;
	}

	/// <summary>
	/// For 4:3 the emblem starts at y 647 and tweens up to 837; for every other ratio it starts at
	/// 593 and tweens to 647, with x held at 161. The tween's from is read back after localPosition
	/// is set, so it always equals the new starting point.
	/// </summary>
	private	void					_FitPosition()
	{
		if (null == tmCoa || null == tpCoa)
		{
			return;
		}

		float fPosY = 0f;
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._4x3:
			fPosY							= 837f;
			tmCoa.transform.localPosition	= new Vector3(161f, 647f, 0f);
			break;

		default:
			fPosY							= 647f;
			tmCoa.transform.localPosition	= new Vector3(161f, 593f, 0f);
			break;
		}

		tpCoa.from							= new Vector3(tmCoa.localPosition.x, tmCoa.localPosition.y, 0f);
		tpCoa.to							= new Vector3(161f, fPosY, 0f);
	}

	public	void					OnClickLoginTouch()
	{
		// Does not assign userID, so the login request uses whatever m_strUserID already holds.
		state			= E_STATE.Login;
	}

	public	void					OnClickLogin()
	{
		// The setter swaps a blank entry for the device identifier before it is saved, so
		// PlayerPrefs stores that identifier rather than an empty string.
		userID		= uiInputID.value;
		PlayerPrefs.SetString("UserID", userID);
		PlayerPrefs.Save();

		state		= E_STATE.Login;
	}

	public	void					OnClickDeviceLink()
	{
		// Shows a toast and performs no linking.
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
	}

	public	void					OnClickDev()
	{
		serverURL		= E_SERVER_URL.Dev;
	}

	public	void					OnClickQA()
	{
		serverURL		= E_SERVER_URL.TaltevikQA;
	}

	public	void					OnClickService()
	{
		// This button selects LoadQA, not E_SERVER_URL.Service.
		serverURL		= E_SERVER_URL.LoadQA;
	}

	public	void					OnClickLocal()
	{
		serverURL		= E_SERVER_URL.Local;
	}

	public	void					OnClickLoginGoogle()
	{
		// Wait hides every panel and disables SAUserManager until SASceneLogin.callbackLogin
		// handles the sign-in result.
		state					= E_STATE.Wait;

		GSingletonMono<LCSdkManager>.Inst.SignIn(SASceneLogin.callbackLogin);
	}

	public	void					OnClickLoginGuest()
	{
		state					= E_STATE.Wait;

		GSingletonMono<LCSdkManager>.Inst.SignInGuest(SASceneLogin.callbackLogin);
	}

	/// <summary>
	/// Loops through E_WEB_CCU without a timeout: Req sends the count request, Wait yields one
	/// frame at a time until the HTTP callback changes the step, and MaxCCU shows the busy popup,
	/// pauses 5 seconds and goes back to Req. On Next it hides the popup and sends ClientLogin with
	/// m_strUserID and the app version, which starts the callback chain.
	/// </summary>
	private	IEnumerator				OnWebMaxCCU()
	{
		m_eWebCCU			= E_WEB_CCU.Req;

		while (m_eWebCCU != E_WEB_CCU.Next)
		{
			switch(m_eWebCCU)
			{
			case E_WEB_CCU.Req:
				{					
					// An empty web URL (the Local server) skips the count check and goes straight
					// to login.
					if (false == string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
					{
						switch(m_eServerURL)
						{
						// Dev, TaltevikQA and LoadQA all use the same count endpoint; for Service,
						// CUU_SERVER_URL keeps whatever value it already had.
						case E_SERVER_URL.Dev:			SAConfig.CUU_SERVER_URL		= "https://api.example/dev/Dev_CCU";		break;
						case E_SERVER_URL.TaltevikQA:		SAConfig.CUU_SERVER_URL		= "https://api.example/dev/Dev_CCU";		break;
						case E_SERVER_URL.LoadQA:		SAConfig.CUU_SERVER_URL		= "https://api.example/dev/Dev_CCU";		break;
						}
						
						if (false == string.IsNullOrEmpty(SAConfig.CUU_SERVER_URL))
						{
							HTTPRequest	req = new HTTPRequest(new System.Uri(SAConfig.CUU_SERVER_URL), HTTPMethods.Get, OnWebResponseCCUCB);
							req.Send();

							m_eWebCCU	= E_WEB_CCU.Wait;
						}
						else
						{
							m_eWebCCU	= E_WEB_CCU.Next;
						}
					}
					else
					{
						m_eWebCCU		= E_WEB_CCU.Next;
					}
				}
				break;

			case E_WEB_CCU.Wait:
				{
					// Yields each frame so OnWebResponseCCUCB can set MaxCCU or Next.
					yield return null;
				}
				break;

			case E_WEB_CCU.MaxCCU:
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type		= SAUIPhtonMaxCCU.E_TYPE.Web;
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					yield return new WaitForSeconds(5f);

					m_eWebCCU		= E_WEB_CCU.Req;
				}
				break;
			}
		}

		// Hides the popup in case an earlier pass showed it.
		GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		SAWeb.Request<NetBase.ClientLogin.Req>(OnWebResponseLoginCB, new NetBase.ClientLogin.Req(m_strUserID, Application.version));
	}

	/// <summary>
	/// Repeats the full Photon connect with the same result handler used after login.
	/// </summary>
	public	void					ReconnectPhoton()
	{
		_ConnectPhotonServer(OnPhotonConnectCB);
	}

	/// <summary>
	/// Loads the ServerSettings asset that matches m_eServerURL, then sets up authentication and
	/// connects. It reads SAWeb.UID, so it must run after a login callback has set it. Photon web
	/// authentication is on only when a web URL is configured.
	/// </summary>
	private	void					_ConnectPhotonServer(System.Action<bool, DisconnectCause> callback)
	{
		switch (m_eServerURL)
		{
		case E_SERVER_URL.Dev:
			PhotonNetwork.PhotonServerSettings			= (ServerSettings)Resources.Load("PhotonServerSettings", typeof(ServerSettings));
			break;

		case E_SERVER_URL.TaltevikQA:
			PhotonNetwork.PhotonServerSettings			= (ServerSettings)Resources.Load("PhotonServerSettingsTaltevikQA", typeof(ServerSettings));
			break;

		case E_SERVER_URL.LoadQA:
			PhotonNetwork.PhotonServerSettings			= (ServerSettings)Resources.Load("PhotonServerSettingsLoadQA", typeof(ServerSettings));
			break;

		case E_SERVER_URL.Local:
			PhotonNetwork.PhotonServerSettings			= (ServerSettings)Resources.Load("PhotonServerSettingsLocal", typeof(ServerSettings));
			break;

		case E_SERVER_URL.Service:
			PhotonNetwork.PhotonServerSettings			= (ServerSettings)Resources.Load("PhotonServerSettingsService", typeof(ServerSettings));
			break;
		}

		GSingletonPun<GPhotonManager>.Inst.webAuth													= !string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL);
		GSingletonPun<GPhotonManager>.Inst.userID													= SAWeb.UID;
		GSingletonPun<GPhotonManager>.Inst.callbackCustomAuthentication								= OnPhotonCustomAuthenticationResponse;
		// The plugin version keeps the first two dot-separated parts: "1.4.12" gives "1.4", and
		// "2" stays "2".
		string[]	szVersion		= Application.version.Split('.');
		string		szPluginVersion	= string.Empty;
		for (int i = 0; i < szVersion.Length && i < 2; ++i)
		{
			if (0 < i)
			{
				szPluginVersion		+= ".";
			}

			szPluginVersion			+= szVersion[i];
		}

		GSingletonPun<GPhotonManager>.Inst.Connect(szPluginVersion, callback);
	}

	/// <summary>
	/// On failure the screen returns to its input panel, except for MaxCcuReached, which leaves the
	/// state as it is and shows the busy popup of type Login; every other cause also disconnects
	/// with a message. On success it connects the web socket, starts friend refresh and user init,
	/// then either loads the lobby or waits for the rejoin through the join and leave callbacks.
	/// </summary>
	private	void					OnPhotonConnectCB(bool error, DisconnectCause cause)
	{
		if (true == error)
		{
			if (cause != DisconnectCause.MaxCcuReached)
			{
				if (SAConfig.DEBUG)
				{
					state				= E_STATE.LoginInput;
				}
				else
				{
					state				= E_STATE.LoginTouch;
				}
			}

			switch (cause)
			{
			case DisconnectCause.MaxCcuReached:
				GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type		= SAUIPhtonMaxCCU.E_TYPE.Login;
				GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				break;

			case DisconnectCause.AuthenticationTicketExpired:
				SAWeb.Disconnect(string.Format("Photon connection error={0}", cause.ToString()));
				break;

			case DisconnectCause.DisconnectByClientTimeout:
				SAWeb.Disconnect(string.Format("Photon Timeout"));
				break;

			default:
				SAWeb.Disconnect(string.Format("Photon connection error={0}", cause.ToString()));
				break;
			}
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

			// Nothing more runs once a disconnect has started, or while the temporary room from
			// OnPhotonJoinCB is being created.
			if (SAWeb.DISCONNECT)
			{
				return;
			}

			if (m_IsTempCreateRoom)
			{
				return;
			}

			GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
			// WS_IP comes from the account data reply; if it is empty, no web socket is opened.
			if (false == string.IsNullOrEmpty(SAWeb.WS_IP))
			{
				GSingletonMono<SAWebSocketManager>.Inst.Connect(string.Format("ws://{0}:3301/ws", SAWeb.WS_IP));
			}
			// These set the refresh intervals SAFriendManager uses: 5 for the friend list and 1
			// for pending responses.
			GSingletonMono<SAFriendManager>.Inst.updateFriendListTime							= 5f;
			GSingletonMono<SAFriendManager>.Inst.updateResponseListTime							= 1f;					
			GSingletonMono<SAUserManager>.Inst.Init();

			if (GSingletonPun<GPhotonManager>.Inst.isRejoinRoom)
			{
				GSingletonPun<GPhotonManager>.Inst.callbackJoin		= OnPhotonJoinCB;
                GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom= OnPhotonLeaveRoomCB;
			}
			else
			{
				GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
			}
		}
	}

	/// <summary>
	/// Only failure is handled: it ends the session. A successful authentication is left to the
	/// connect callback.
	/// </summary>
	private	void					OnPhotonCustomAuthenticationResponse(bool error, Dictionary<string, object> data)
	{
		if (true == error)
		{
			SAWeb.Disconnect("Photon CustomAuthenticatio");
		}
	}

	/// <summary>
	/// If the rejoin fails, it sets m_IsTempCreateRoom and creates a fallback room using mapID 2
	/// and the team popup's room properties. If the rejoin succeeds but the room allows at most one
	/// player or has MapId 0, it leaves the room; otherwise OnJoinRoom decides the scene.
	/// </summary>
	private	void					OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if (true == error)
		{
			m_IsTempCreateRoom		= true;

			GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID			= 2;
			GSingletonPun<GPhotonManager>.Inst.CreateRoom(string.Empty, 1, OnPhotonJoinErrorCreateCB, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties, false, 0f, 60f);
		}
		else
		{
			if (1 >= PhotonNetwork.room.MaxPlayers || GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId") == 0)
			{
				GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
			}
			else
			{
				StartCoroutine(OnJoinRoom());
			}
		}
	}

	/// <summary>
	/// Always clears the temporary flag. If creation failed, it goes straight to the lobby through
	/// OnPhotonLeaveRoomCB; if it succeeded, it leaves the room it just made.
	/// </summary>
	private	void					OnPhotonJoinErrorCreateCB(bool error, object[] codeAndMsg)
	{
		m_IsTempCreateRoom			= false;
        if (true == error)
        {
            OnPhotonLeaveRoomCB();
        }
        else
        {
            GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
        }		
	}

	/// <summary>
	/// Does nothing once a disconnect is under way; otherwise it clears SAPlayManager and loads the
	/// lobby.
	/// </summary>
	private	void					OnPhotonLeaveRoomCB()
	{
		if (SAWeb.DISCONNECT)
		{
			return;
		}

		GSingletonMono<SAPlayManager>.Inst.Destroy();
		GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
	}

	/// <summary>
	/// Waits until the room data this scene needs has arrived, then chooses a scene.
	/// MatchSettingEnter waits for matchSettingEnterTime and RoomUpdateTime waits for
	/// roomUpdateTimestamp; any state then waits for the local player object and for recvRoomData
	/// to become true. A state change or hiding the screen stops this coroutine partway through.
	/// </summary>
	private	IEnumerator				OnJoinRoom()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID					= GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId");

		switch (GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS"))
		{
		case SAProperties.E_ROOM_STATE.Home:
			{
				GSingletonPun<GPhotonManager>.Inst.recvRoomData				= true;
			}
			break;
			
		case SAProperties.E_ROOM_STATE.MatchSettingEnter:
			{
				GSingletonPun<GPhotonManager>.Inst.recvRoomData				= true;
				
				while (0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
				{
					yield return null;
				}
			}
			break;
			
		case SAProperties.E_ROOM_STATE.RoomUpdateTime:
			{
				// For RoomUpdateTime, recvRoomData is cleared here, so the wait below holds until
				// other code sets it again.
				GSingletonPun<GPhotonManager>.Inst.recvRoomData				= false;
				
				while (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
				{
					yield return null;
				}
			}
			break;
		}

		while (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
		{
			yield return null;
		}			

		while (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
		{
			yield return null;
		}

		// A time of 0 means no match setting was entered, so the lobby is loaded.
		int		nMatchSettingEnter	= GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
		if (0 == nMatchSettingEnter)
		{
			GSingletonPun<GPhotonManager>.Inst.callbackJoin				= GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
            GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
        }
		else if ((uint)nMatchSettingEnter > (uint)GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
		{
			GSingletonPun<GPhotonManager>.Inst.callbackJoin				= GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
		else if (SASceneLoading.isOtherPlayerReadyComplete || 0f >= GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().leftTime)
		{
			GSingletonPun<GPhotonManager>.Inst.callbackConnect			= OnPhotonConnectCB;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
		}
		else
		{
			GSingletonPun<GPhotonManager>.Inst.callbackJoin				= GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB;
			GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom		= GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonLeaveRoomCB;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve	= SAUISceneLobby.E_MENU.SettingRoom;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
		}
	}

	/// <summary>
	/// A failed request is sent again while RedirectCount is positive, with the count reduced by
	/// one each time; once it reaches zero, the failure is treated like a full server, so the loop
	/// shows the popup and retries after 5 seconds. A success counts as full at or above the limit:
	/// if MAX_CCU were 500, a reply of 500 would wait.
	/// </summary>
	private	void					OnWebResponseCCUCB(HTTPRequest req, HTTPResponse resp)
	{
		if (HTTPRequestStates.Finished	!= req.State
			|| false					== resp.IsSuccess)
		{
			if (0 < req.RedirectCount)
			{
				--req.RedirectCount;
				req.Send();
			}
			else
			{
                m_eWebCCU						= E_WEB_CCU.MaxCCU;
			}

			return;
		}

		ServerCCU				ccu = JsonConvert.DeserializeObject<ServerCCU>(resp.DataAsText);
		if (SAConfig.MAX_CCU	<= ccu.CCU)
		{
			m_eWebCCU						= E_WEB_CCU.MaxCCU;
		}
		else
		{
			m_eWebCCU						= E_WEB_CCU.Next;
		}
	}

	/// <summary>
	/// On success a non-empty Uid stores the session key and UID, passes the UID to LCSdkManager
	/// and requests config; an empty Uid creates an account from m_strUserID instead. Local uses
	/// m_strUserID as both UID and nickname. A server error starting with invalid_version asks for
	/// a new version; every other error disconnects, reporting the request URI.
	/// </summary>
	private	void					OnWebResponseLoginCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.ClientLogin.Ack		ackHandle	= null;
		SAWeb.E_RESPONSE			eResponse	= SAWeb.Response<NetBase.ClientLogin.Ack>(req, resp, ref ackHandle);
		switch(eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				if (false == string.IsNullOrEmpty(ackHandle.Uid))
				{
					SAWeb.SESSION_KEY	= ackHandle.SessionKey;
					SAWeb.UID			= ackHandle.Uid;
					GSingletonMono<LCSdkManager>.Inst.SetUserId(SAWeb.UID);
	
					SAWeb.Request<NetBase.ConfigInfo.Req>(OnWebResponseConfigInfoCB, new NetBase.ConfigInfo.Req());
				}
				else
				{
					SAWeb.Request<NetBase.CreateAccount.Req>(OnWebResponseCreateAccountCB, new NetBase.CreateAccount.Req(m_strUserID, string.Empty));
				}
			}
			break;

		case SAWeb.E_RESPONSE.Local:
			{
				SAWeb.UID				= m_strUserID;
				GSingletonMono<SAUserManager>.Inst.nickName			= m_strUserID;
				SAWeb.Request<NetBase.ConfigInfo.Req>(OnWebResponseConfigInfoCB, new NetBase.ConfigInfo.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Server:
			{
				if (ackHandle.Err.StartsWith("invalid_version"))
				{
					SASceneLogin.ShowNewVersion();
				}
				else
				{
					SAWeb.Disconnect(req.Uri.ToString());
				}
			}
			break;

		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// The account creation step of the chain: success stores the new session key and UID, and both
	/// success and Local go on to the config request.
	/// </summary>
	private	void					OnWebResponseCreateAccountCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.CreateAccount.Ack		ackHandle	= null;
		SAWeb.E_RESPONSE				eResponse	= SAWeb.Response<NetBase.CreateAccount.Ack>(req, resp, ref ackHandle);
		switch (eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				SAWeb.SESSION_KEY		= ackHandle.SessionKey;
				SAWeb.UID				= ackHandle.Uid;

				SAWeb.Request<NetBase.ConfigInfo.Req>(OnWebResponseConfigInfoCB, new NetBase.ConfigInfo.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Local:
			{
				SAWeb.Request<NetBase.ConfigInfo.Req>(OnWebResponseConfigInfoCB, new NetBase.ConfigInfo.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// Local uses a default Config, so later steps still find SAWeb.CONFIG set; both success and
	/// Local continue with the account data request.
	/// </summary>
	private	void					OnWebResponseConfigInfoCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.ConfigInfo.Ack		ackHandle	= null;
		SAWeb.E_RESPONSE			eResponse	= SAWeb.Response<NetBase.ConfigInfo.Ack>(req, resp, ref ackHandle);
		switch (eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				SAWeb.CONFIG				= ackHandle.Info;
				SAWeb.Request<NetBase.AccountData.Req>(OnWebResponseAccountDataCB, new NetBase.AccountData.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Local:
			{
				SAWeb.CONFIG		= new NetBase.Config();
				SAWeb.Request<NetBase.AccountData.Req>(OnWebResponseAccountDataCB, new NetBase.AccountData.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// LoadNewly runs before the lists are filled, and any list that comes back null is skipped.
	/// Response and request entries are added both to their list and as friend data. Both success
	/// and Local go on to the mail list request.
	/// </summary>
	private	void					OnWebResponseFriendListCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.FriendList.Ack		ackHandle	= null;
		SAWeb.E_RESPONSE			eResponse	= SAWeb.Response<NetBase.FriendList.Ack>(req, resp, ref ackHandle);
		switch (eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				GSingletonMono<SAFriendManager>.Inst.LoadNewly();

				if (null != ackHandle.Friends)
				{
					for (int i = 0, max = ackHandle.Friends.Count; i < max; ++i)
					{
						GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listFriend, ackHandle.Friends[i]);
					}
				}
				if (null != ackHandle.AckList)
				{
					for (int i = 0, max = ackHandle.AckList.Count; i < max; ++i)
					{
						GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listResponse, ackHandle.AckList[i].Uid);
						GSingletonMono<SAFriendManager>.Inst.AddData(ackHandle.AckList[i].Uid, ackHandle.AckList[i].Nick, -1, 0, ackHandle.AckList[i].Tm);
					}
				}
				if (null != ackHandle.ReqList)
				{
					for (int i = 0, max = ackHandle.ReqList.Count; i < max; ++i)
					{
						GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listRequest, ackHandle.ReqList[i].Uid);
						GSingletonMono<SAFriendManager>.Inst.AddData(ackHandle.ReqList[i].Uid, ackHandle.ReqList[i].Nick, -1, 0, ackHandle.ReqList[i].Tm);
					}
				}
				if (null != ackHandle.BlockList)
				{
					for (int i = 0, max = ackHandle.BlockList.Count; i < max; ++i)
					{
						GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listBlock, ackHandle.BlockList[i]);
					}
				}

				SAWeb.Request<NetBase.MailList.Req>(OnWebResponseMailListCB, new NetBase.MailList.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Local:
			{
				GSingletonMono<SAFriendManager>.Inst.LoadNewly();

				SAWeb.Request<NetBase.MailList.Req>(OnWebResponseMailListCB, new NetBase.MailList.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// On success the account reply is copied into the user, friend, notification and tutorial
	/// managers, and WS_IP is stored for the web socket opened after Photon connects. The next step
	/// is the friend list, followed by mail and then Photon.
	/// </summary>
	private	void					OnWebResponseAccountDataCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.AccountData.Ack		ackHandle	= null;
		SAWeb.E_RESPONSE			eResponse	= SAWeb.Response<NetBase.AccountData.Ack>(req, resp, ref ackHandle);
		switch(eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				GSingletonMono<SANotificationManager>.Inst.Load();
				GSingletonMono<SANotificationManager>.Inst.ShopPiece();

				SAWeb.WS_IP														= ackHandle.IpAddr;

				GSingletonMono<SAUserManager>.Inst.dtCreateAccount				= GValueParse.DateParse(ackHandle.Account.TmCreate);
				GSingletonMono<SAUserManager>.Inst.nickName						= ackHandle.Account.Nick;
				GSingletonMono<SAUserManager>.Inst.exp							= (int)ackHandle.Account.Exp;
				GSingletonMono<SAUserManager>.Inst.gold							= (int)ackHandle.Account.Gold;
				GSingletonMono<SAUserManager>.Inst.cash							= (int)ackHandle.Account.Cash;
				GSingletonMono<SAUserManager>.Inst.winPoint						= ackHandle.Account.WP;
				GSingletonMono<SAUserManager>.Inst.dailyGoldReward				= ackHandle.Account.BlackOutRewardLimit;

				GSingletonMono<SAFriendManager>.Inst.deleteCount				= ackHandle.Account.FDel;

				GSingletonMono<SAUserManager>.Inst.avgRank						= ackHandle.Account.AverageRank;
				GSingletonMono<SAUserManager>.Inst.winCount						= ackHandle.Account.WinCount;
				GSingletonMono<SAUserManager>.Inst.abortReward					= ackHandle.Account.AbortReward;

				GSingletonMono<SAUserManager>.Inst.SetShopPiece(ackHandle.Account.Goods);

				if (null != ackHandle.Account.IChar)
				{
					foreach (KeyValuePair<string, NetBase.Inven> item in ackHandle.Account.IChar)
					{
						// Inventory keys arrive as strings and are parsed to the integer ids the
						// setters use.
						int			key		= GValueParse.IntParse(item.Key);
						GSingletonMono<SAUserManager>.Inst.SetCharLevelUp(key, item.Value.Lv);
						GSingletonMono<SAUserManager>.Inst.SetCharPiece(key, item.Value.Cnt);
					}
				}

				if (null != ackHandle.Account.ICostume)
				{
					foreach (KeyValuePair<string, NetBase.Inven> item in ackHandle.Account.ICostume)
					{
						int			key		= GValueParse.IntParse(item.Key);
						GSingletonMono<SAUserManager>.Inst.SetCostumeLevelUp(key, item.Value.Lv);
						GSingletonMono<SAUserManager>.Inst.SetCostumePiece(key, item.Value.Cnt);
					}
				}

				if (null != ackHandle.Account.IWeapon)
				{
					foreach (KeyValuePair<string, NetBase.Inven> item in ackHandle.Account.IWeapon)
					{
						int			key		= GValueParse.IntParse(item.Key);
						GSingletonMono<SAUserManager>.Inst.SetWeaponLevelUp(key, item.Value.Lv);
						GSingletonMono<SAUserManager>.Inst.SetWeaponPiece(key, item.Value.Cnt);
					}
				}

				if (null != ackHandle.Account.Boxs)
				{
					for (int i = 0, max = ackHandle.Account.Boxs.Count; i < max; ++i)
					{
						// Boxes are added by their position in the reply, and IsUse counts as used
						// for any non-zero value.
						GSingletonMono<SAUserManager>.Inst.AddBox(i, ackHandle.Account.Boxs[i].Arena, ackHandle.Account.Boxs[i].Grade, (0 == ackHandle.Account.Boxs[i].IsUse)? false : true, GValueParse.DateParse(ackHandle.Account.Boxs[i].Tm), false);
					}
				}

				GSingletonMono<SAUserManager>.Inst.dailyBox.tmOpenBox	= GValueParse.DateParse(ackHandle.Account.DayBoxTm);
				GSingletonMono<SAUserManager>.Inst.SetDailyBox(ackHandle.Account.DayBoxCnt);

				if (null != ackHandle.Account.TutorialStep)
				{
					for (int i = 0, max = ackHandle.Account.TutorialStep.Count; i < max; ++i)
					{
						GSingletonMono<SATutorialManager>.Inst.AddComplete(ackHandle.Account.TutorialStep[i]);
					}
				}

				// With tutorial mode off, every tutorial term is marked complete, whatever steps
				// the server reported.
				if (false == SAConfig.TUTORIAL_MODE)
				{
					foreach (KeyValuePair<int, SACSVTutorialTerms.S_Data> it in GSingleton<SACSVManager>.Inst.tutorialTerms.hashList)
					{
						GSingletonMono<SATutorialManager>.Inst.AddComplete(it.Key);
					}
				}
				
				GSingletonMono<SATutorialManager>.Inst.Init();

				// Flags are ORed into any already set, and UpdateNoticeCount is then called with
				// E_FLAG.Total.
				GSingletonMono<SAItemCountManager>.Inst.updateFlags		|= (SAItemCountManager.E_FLAG.Friend | SAItemCountManager.E_FLAG.CompShop | SAItemCountManager.E_FLAG.CompTutorial | SAItemCountManager.E_FLAG.CompShopBG);
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);

				SAWeb.Request<NetBase.FriendList.Req>(OnWebResponseFriendListCB, new NetBase.FriendList.Req());
			}
			break;

		// Local fills fixed placeholder values: 9999999 gold and cash, 9999 pieces for every
		// character, costume and weapon in the CSV tables, and three used boxes, then continues
		// the chain as a success would.
		case SAWeb.E_RESPONSE.Local:
			{
				GSingletonMono<SAUserManager>.Inst.dtCreateAccount = GDateTime.Now;
				GSingletonMono<SAUserManager>.Inst.exp = 1;
				GSingletonMono<SAUserManager>.Inst.gold = 9999999;
				GSingletonMono<SAUserManager>.Inst.cash = 9999999;
				GSingletonMono<SAUserManager>.Inst.winPoint = 0;
                GSingletonMono<SAUserManager>.Inst.winCount = 12345;

                GSingletonMono<SAFriendManager>.Inst.deleteCount = 0;

				GSingletonMono<SAUserManager>.Inst.dailyBox.tmOpenBox = new System.DateTime(2018, 7, 19, 18, 0, 0);
				GSingletonMono<SAUserManager>.Inst.dailyBox.progress = 300;

				foreach (KeyValuePair<int, SACSVCharacter.S_Data> it in GSingleton<SACSVManager>.Inst.character.hashList)
				{
					GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(it.Key, 9999);
				}

				foreach (KeyValuePair<int, SACSVCostume.S_Data> it in GSingleton<SACSVManager>.Inst.costume.hashList)
				{
					GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(it.Key, 9999);
				}

				foreach (KeyValuePair<int, SACSVWeapon.S_Data> it in GSingleton<SACSVManager>.Inst.weapon.hashList)
				{
					GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(it.Key, 9999);
				}

				GSingletonMono<SAUserManager>.Inst.AddBox(0, 1, 1, true, GDateTime.Now, false);
				GSingletonMono<SAUserManager>.Inst.AddBox(1, 1, 2, true, GDateTime.Now, false);
				GSingletonMono<SAUserManager>.Inst.AddBox(2, 1, 3, true, GDateTime.Now, false);

				if (false == SAConfig.TUTORIAL_MODE)
				{
					foreach (KeyValuePair<int, SACSVTutorialTerms.S_Data> it in GSingleton<SACSVManager>.Inst.tutorialTerms.hashList)
					{
						GSingletonMono<SATutorialManager>.Inst.AddComplete(it.Key);
					}
				}

				GSingletonMono<SATutorialManager>.Inst.Init();

				GSingletonMono<SAItemCountManager>.Inst.updateFlags		|= (SAItemCountManager.E_FLAG.Friend | SAItemCountManager.E_FLAG.CompShop | SAItemCountManager.E_FLAG.CompTutorial | SAItemCountManager.E_FLAG.CompShopBG);
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Total);

				SAWeb.Request<NetBase.FriendList.Req>(OnWebResponseFriendListCB, new NetBase.FriendList.Req());
			}
			break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}

	/// <summary>
	/// On success it clears the existing mails before adding those in the reply, and then connects
	/// to Photon. Local adds ten sample mails that expire two days from now, without clearing
	/// first, and also connects.
	/// </summary>
	private	void					OnWebResponseMailListCB(HTTPRequest req, HTTPResponse resp)
	{
		NetBase.MailList.Ack						ackHandle	= null;
		SAWeb.E_RESPONSE							eResponse	= SAWeb.Response<NetBase.MailList.Ack>(req, resp, ref ackHandle);
		switch(eResponse)
		{
		case SAWeb.E_RESPONSE.Success:
			{
				GSingletonMono<SAMailManager>.Inst.Destroy();

				if (null != ackHandle.Mails)
				{
					foreach (KeyValuePair<string, NetBase.Mail> item in ackHandle.Mails)
					{
						GSingletonMono<SAMailManager>.Inst.Add(item.Key, item.Value.Id, (NetBase.E_ITEM)item.Value.Item.Type, 1, 1, item.Value.Item.Id, item.Value.Item.Amount, GValueParse.DateParse(item.Value.Tm));
					}
				}

				_ConnectPhotonServer(OnPhotonConnectCB);
			}
			break;

		case SAWeb.E_RESPONSE.Local:
			{
				GSingletonMono<SAMailManager>.Inst.Add("1", 1, NetBase.E_ITEM.Box,		1, 1, 0, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("2", 1, NetBase.E_ITEM.Box,		2, 2, 0, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("3", 1, NetBase.E_ITEM.Cash,		0, 0, 0, 1000, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("4", 1, NetBase.E_ITEM.Gold,		0, 0, 0, 1000, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("5", 1, NetBase.E_ITEM.Char,		0, 0, 1, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("6", 1, NetBase.E_ITEM.Char,		0, 0, 2, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("7", 1, NetBase.E_ITEM.Costume,	0, 0, 1011, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("8", 1, NetBase.E_ITEM.Costume,	0, 0, 1021, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("9", 1, NetBase.E_ITEM.Weapon,	0, 0, 1001, 1, GDateTime.Now.AddDays(2));
				GSingletonMono<SAMailManager>.Inst.Add("10", 1, NetBase.E_ITEM.Weapon,	0, 0, 1002, 1, GDateTime.Now.AddDays(2));

				_ConnectPhotonServer(OnPhotonConnectCB);
			}
			break;

		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		}
	}
}

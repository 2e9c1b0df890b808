/*
 * Runs the login scene. Start shows the login UI and runs OnLogin, which fetches a JSON client
 * config over HTTP and waits until its callback fills m_stS3Config. That callback copies chat and
 * CCU limits into SAConfig. When the client must be blocked, it sets m_eState to NewVersion, CBT
 * or ServerDown and shows a native dialog, and OnLogin waits while m_eState is not None. OnLogin
 * then waits for Photon, SDK sign-in and Facebook data before switching the UI to a login state.
 * Static members reach the one instance registered in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VoxelBusters.Utility;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine.SocialPlatforms;
using GameCenterWrapper;
using System;
using System.Linq;

public class SASceneLogin : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. The static methods dereference it, so they expect a live login scene.
	/// </summary>
	private static SASceneLogin	g_instance = null;

	private const string S3_CONFIG_URL = "https://config.example/client/config.json";

	private SAUISceneLogin m_uiLogin = null;

	/// <summary>
	/// Completion counters polled by OnLogin: login proceeds once both equal 2.
	/// </summary>
	private int m_nGameCenterCnt = 0;
	private int m_nFaceBookCnt = 0;

	/// <summary>
	/// Filled by Newtonsoft from the fetched config text. String fields stay empty and numbers stay
	/// zero when their keys are absent.
	/// </summary>
	[System.Serializable]
	private class S_S3Config
	{
		public string ClientVer = string.Empty;
		public string Domain = string.Empty;
		public string CBTTime = string.Empty;
		public string ServerDownBeginTime = string.Empty;
		public string ServerDownEndTime = string.Empty;
		public string CCU_Domain = string.Empty;
		public string Reserve = string.Empty;

		public int CHAT_SAME_CONV_COUNT;		//같은 문장 전송 제한
		public int CHAT_SAME_USER_COUNT;		//같은 사람 전송제한
		public float CHAT_RESTRIC_TIME;			//채팅 제한 시간
		public float CHAT_FREEZE_TIME;			//채팅 도배 시간
		public float ANNOUNCEMENT_SPEED;		//도배 지연 시간
		public int MAX_CCU;						//CCU
	}
	/// <summary>
	/// Stays null until a successful response is parsed. OnLogin polls it to know the fetch is
	/// done.
	/// </summary>
	private S_S3Config			m_stS3Config = null;

	public enum E_STATE
	{
		None = 0,
		NewVersion,
		ServerDown,
		CBT,
		Total,
	}
	private DateTime m_dtServerDownBegin;
	private DateTime m_dtServerDownEnd;

	/// <summary>
	/// Any value other than None blocks OnLogin and makes OnApplicationPause re-show the matching
	/// dialog on resume.
	/// </summary>
	private E_STATE				m_eState = E_STATE.None;

	DateTime m_dtCBTOpen;
	DateTime m_dtCBTClose;

	/// <summary>
	/// Clears the user and config and returns the UI to Wait. It stops every coroutine before
	/// starting OnLogin again, so only one login sequence runs.
	/// </summary>
	public static void Reset()
	{
		UICamera.ResetCheckPressed();
		GSingletonMono<SAUserManager>.Inst.Destroy();
		g_instance.m_eState = E_STATE.None;
		g_instance.m_stS3Config = null;
		g_instance.m_uiLogin.state = SAUISceneLogin.E_STATE.Wait;
		g_instance.StopAllCoroutines();
		g_instance.StartCoroutine(g_instance.OnLogin());
	}
	public static void ReconnectPhoton()
	{
		if (null == g_instance)
			return;
		if (null == g_instance.m_uiLogin)
			return;
		g_instance.m_uiLogin.ReconnectPhoton();
	}
	/// <summary>
	/// Hands out OnLCSdkLoginCB bound to the current instance, so the callback updates this scene's
	/// UI.
	/// </summary>
	public static System.Action<bool, string> callbackLogin
	{
		get { return (g_instance.OnLCSdkLoginCB); }
	}

	private void Awake()
	{
		Application.runInBackground = false;
		g_instance = this;
	}

	private IEnumerator Start()
	{
		PhotonNetwork.BackgroundTimeout = 60;
		Time.timeScale = 1f;
		// GetLoad can return null, which would skip Show, but the next line still dereferences
		// m_uiLogin.
		if (null != (m_uiLogin = GSingletonMono<GUIManager>.Inst.GetLoad<SAUISceneLogin>("UI/Prefabs"))) m_uiLogin.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Destroy);
		m_uiLogin.state = SAUISceneLogin.E_STATE.Wait;
		GSingletonMono<SAUserManager>.Inst.Destroy();
		GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/title", true);

		yield return StartCoroutine(OnLogin());
	}
	/// <summary>
	/// Removing the UI and stopping coroutines ends any pending wait in OnLogin.
	/// </summary>
	private void OnDisable()
	{
		if (null != m_uiLogin)
		{
			GSingletonMono<GUIManager>.Inst.Remove(m_uiLogin);
			m_uiLogin = null;
		}
		StopAllCoroutines();
	}
	private void Update()
	{
		// The login press is taken only when no blocking state is set and the UI is waiting for a
		// touch. Either mouse button moves it to Login.
		if (E_STATE.None == m_eState && null != m_uiLogin && SAUISceneLogin.E_STATE.LoginTouch == m_uiLogin.state)
		{
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
			{
				m_uiLogin.state = SAUISceneLogin.E_STATE.Login;
			}
		}
	}
	private void OnApplicationPause(bool pause)
	{
		// On resume, the blocking dialog is shown again, so leaving the app for the store or
		// community page does not clear the block.
		if (pause == false)
		{
			switch(m_eState)
			{
				case E_STATE.NewVersion: ShowNewVersion(); break;
				case E_STATE.CBT: _ShowCBT(); break;
				case E_STATE.ServerDown: _ShowServerDown(); break;
			}
		}
	}
	private IEnumerator OnLogin()
	{
		// Short delay before the config request; a null config URL string would skip the fetch and
		// wait.
		yield return new WaitForSeconds(0.1f);

		if (string.IsNullOrEmpty(S3_CONFIG_URL) == false)
		{
			HTTPRequest request = new HTTPRequest(new System.Uri(S3_CONFIG_URL), HTTPMethods.Get, OnWebResponseS3CondfigCB);
			request.Send();
			request = null;

			while (m_stS3Config == null)
			{
				yield return null;
			}
		}

		// A blocking state from the config callback holds login here until Reset sets it back to
		// None.
		while (m_eState != E_STATE.None)
		{
			yield return null;
		}

		GSingletonPun<GPhotonManager>.Inst.isReConnect = false;
		// The Photon wait applies only while a connection attempt is in progress.
		if (GSingletonPun<GPhotonManager>.Inst.connectingState == true)
		{
			while (GSingletonPun<GPhotonManager>.Inst.connected == false)
			{
				yield return null;
			}
		}

		while (GSingletonMono<LCSdkManager>.Inst.isInit == false)
		{
			yield return null;
		}

		if (GSingletonMono<LCSdkManager>.Inst.isGuestLogin == true)
		{
			GSingletonMono<LCSdkManager>.Inst.SignInGuest(OnLCSdkLoginCB);
		}
		else
		{
			GSingletonMono<LCSdkManager>.Inst.SignIn(OnLCSdkLoginCB);
		}

		// A failed sign-in only changes the UI state, so this loop keeps waiting until
		// authentication succeeds through another path.
		while (GSingletonMono<LCSdkManager>.Inst.authenticated == false)
		{
			yield return null;
		}

		// Set directly to 2, so the loop below waits only on Facebook.
		m_nGameCenterCnt = 2;

		if (GSingletonMono<GFaceBookManager>.Inst.connected == true)
		{
			m_nFaceBookCnt = 0;
			GSingletonMono<GFaceBookManager>.Inst.GetMyInfo(OnFacebookCB);
			GSingletonMono<GFaceBookManager>.Inst.LoadFriend(OnFacebookCB);
		}
		else
		{
			// Skipping Facebook marks both of its requests as done.
			m_nFaceBookCnt = 2;	//실패할경우 건너뛰기
		}
		yield return null;
		// With Facebook connected, each of the two requests calls OnFacebookCB once and adds 1,
		// bringing the count from 0 to 2.
		while (m_nGameCenterCnt != 2 || m_nFaceBookCnt != 2)
		{
			yield return null;
		}
		// Debug builds get the input login state; other builds wait for a touch handled in Update.
		if (SAConfig.DEBUG == true)
		{
			m_uiLogin.state = SAUISceneLogin.E_STATE.LoginInput;
		}
		else
		{
			m_uiLogin.state = SAUISceneLogin.E_STATE.LoginTouch;
		}
	}

	/// <summary>
	/// Failure sends the UI to PlatformLogin. Success shows the player's pid as the user ID when
	/// the SDK returns a player.
	/// </summary>
	public void OnLCSdkLoginCB(bool success, string error)
	{
		if (success == false)
		{
			m_uiLogin.state = SAUISceneLogin.E_STATE.PlatformLogin;
		}
		else
		{
			LCSdkManager.S_Player player = GSingletonMono<LCSdkManager>.Inst.GetPlayer();
			if (player != null)
			{
				m_uiLogin.userID = player.pid.ToString();
			}
		}
	}
	private void OnFacebookCB(string error, bool IsCancelled)
	{
		// Counts completions whether or not the request failed or was cancelled.
		++m_nFaceBookCnt;
	}

	private void OnWebResponseS3CondfigCB(HTTPRequest req, HTTPResponse resp)
	{
		// Retries a failed fetch, counting retries on the request's redirect count up to its redirect limit.
		if (req.State != HTTPRequestStates.Finished || resp.IsSuccess == false)
		{
			if (req.RedirectCount < req.MaxRedirects)
			{
				req.RedirectCount++;
				req.Send();
			}
			return;
		}

		List<string> overrideRedirectUri;
		// The response's Date header sets GDateTime.ServerTime before the version and time-window
		// checks run.
		if (resp.Headers.TryGetValue("date", out overrideRedirectUri) && 0 < overrideRedirectUri.Count)
		{
			GDateTime.ServerTime = GValueParse.DateParse(overrideRedirectUri[0]);
		}

		// The parsed values overwrite the SAConfig settings in both debug and release builds.
		m_stS3Config = JsonConvert.DeserializeObject<S_S3Config>(resp.DataAsText);
		SAConfig.CHAT_SAME_CONV_COUNT = m_stS3Config.CHAT_SAME_CONV_COUNT;
		SAConfig.CHAT_SAME_USER_COUNT = m_stS3Config.CHAT_SAME_USER_COUNT;
		SAConfig.CHAT_RESTRIC_TIME = m_stS3Config.CHAT_RESTRIC_TIME;
		SAConfig.CHAT_FREEZE_TIME = m_stS3Config.CHAT_FREEZE_TIME;
		SAConfig.ANNOUNCEMENT_SPEED = m_stS3Config.ANNOUNCEMENT_SPEED;
		SAConfig.MAX_CCU = m_stS3Config.MAX_CCU;
		SAConfig.CUU_SERVER_URL = m_stS3Config.CCU_Domain;

		// A -1 result from comparing the running version with ClientVer blocks login. The time
		// windows below are checked only when it is not -1.
		if (SAConfig.ComparerVersion(Application.version, m_stS3Config.ClientVer) == -1)
		{
			m_eState = E_STATE.NewVersion;
			_ShowNewVersion();
		}
		else
		{
			// Current time converted to UTC and shifted by nine hours. Both windows below are
			// compared against this value.
			DateTime serverTime = TimeZoneInfo.ConvertTimeToUtc(GDateTime.Now).AddHours(9.0);

			if (string.IsNullOrEmpty(m_stS3Config.CBTTime) == false)
			{
				// CBTTime holds start and end hours separated by '~', so it needs both parts. For
				// example, "10~24": start 10, end 24 becomes hour 0 of the next day, giving a
				// window from 10:00 today to 00:00 tomorrow.
				string[] strCBTTimes = m_stS3Config.CBTTime.Split('~');
				int iStartHour = GValueParse.IntParse(strCBTTimes[0]);
				int iEndHour = GValueParse.IntParse(strCBTTimes[1]);
				int addEndDay = 0;
				if (24 <= iEndHour)
				{
					iEndHour = 0;
					addEndDay = 1;
				}
				m_dtCBTOpen = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, iStartHour, 0, 0);
				m_dtCBTClose = new DateTime(serverTime.Year, serverTime.Month, serverTime.Day, iEndHour, 0, 0).AddDays(addEndDay);
				// The CBT state is set when the current time falls outside the open window, not
				// inside it.
				if (GDateTime.IsDateTimeIn(serverTime, m_dtCBTOpen, m_dtCBTClose) == false)
				{
					m_eState = E_STATE.CBT;
					_ShowCBT();
				}
				else
				{
					m_eState = E_STATE.None;
				}
			}
			else if (string.IsNullOrEmpty(m_stS3Config.ServerDownBeginTime) == false && string.IsNullOrEmpty(m_stS3Config.ServerDownEndTime) == false)
			{
				// Used only when CBTTime is empty and both downtime fields are present. Both are
				// parsed as full dates, not hours.
				m_dtServerDownBegin = GValueParse.DateParse(m_stS3Config.ServerDownBeginTime);
				m_dtServerDownEnd = GValueParse.DateParse(m_stS3Config.ServerDownEndTime);

				// The ServerDown state is set when the current time falls inside the downtime
				// window.
				if (GDateTime.IsDateTimeIn(serverTime, m_dtServerDownBegin, m_dtServerDownEnd))
				{
					m_eState = E_STATE.ServerDown;
					_ShowServerDown();
				}
				else
				{
					m_eState = E_STATE.None;
				}
			}
		}

		if (SAConfig.DEBUG == false)
		{
			// The three known development and QA domains map to their enum values. Any other
			// value, including an empty one, selects Service.
			switch (m_stS3Config.Domain)
			{
				case "http://dev.example:3301/": m_uiLogin.serverURL = SAUISceneLogin.E_SERVER_URL.Dev; break;
				case "http://203.0.113.10:3301/": m_uiLogin.serverURL = SAUISceneLogin.E_SERVER_URL.TaltevikQA; break;
				case "http://203.0.113.11:3301/": m_uiLogin.serverURL = SAUISceneLogin.E_SERVER_URL.LoadQA; break;
				default: m_uiLogin.serverURL = SAUISceneLogin.E_SERVER_URL.Service; break;
			}

			SAConfig.WEB_SERVER_URL = m_stS3Config.Domain;
		}
	}

	/// <summary>
	/// Public entry that sets the blocking state first, so OnLogin stays held and the dialog
	/// returns on resume.
	/// </summary>
	public static void ShowNewVersion()
	{
		g_instance.m_eState = E_STATE.NewVersion;
		g_instance._ShowNewVersion();
	}
	private void _ShowNewVersion()
	{
		GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox("샌드박스 대격돌", "클라이언트 버전이 낮습니다. 최신 버전으로 업데이트 해주세요.", "다운로드", OnAlertDialogNewVersionCB);
	}
	private void OnAlertDialogNewVersionCB(string _buttonPressed)
	{
		// The button text is compared exactly with the label passed in _ShowNewVersion. The app
		// quits after opening the store page.
		if (_buttonPressed.Equals("다운로드"))
		{
			// 플레이스토어인경우
			NPBinding.Utility.OpenStoreLink(VoxelBusters.NativePlugins.NPSettings.Application.StoreIdentifier);
			Application.Quit();
		}
	}

	private void _ShowServerDown()
	{
		// Formats times as two-digit hour and minute; 9:05 becomes "09:05".
		string strServerDownBegin = string.Format("{0:D2}:{1:D2}", m_dtServerDownBegin.Hour, m_dtServerDownBegin.Minute);
		string strServerDownEnd = string.Format("{0:D2}:{1:D2}", m_dtServerDownEnd.Hour, m_dtServerDownEnd.Minute);
		GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox("샌드박스 대격돌", string.Format(Localization.Get("TEXT_CBT_SERVER_OPEN_TIME_DESC"), strServerDownBegin, strServerDownEnd), "커뮤니티 가기", OnAlertDialogServerDownCB);
	}
	private void OnAlertDialogServerDownCB(string _buttonPressed)
	{
		// After opening the page, the dialog is shown again so the block stays on screen.
		if (_buttonPressed.Equals("커뮤니티 가기"))
		{
			Application.OpenURL("https://community.example/game");
			_ShowServerDown();
		}
	}

	private void _ShowCBT()
	{
		// A close hour of 0 is shown as 24, matching the config value that was turned into
		// midnight. For example, "10~24" is shown as 10 and 24.
		GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox("샌드박스 대격돌", string.Format(Localization.Get("TEXT_CBT_SERVER_OPEN_TIME_DESC"), m_dtCBTOpen.Hour, (0 == m_dtCBTClose.Hour ? 24 : m_dtCBTClose.Hour)), "커뮤니티 가기", OnAlertDialogCBTCB);
	}
	private void OnAlertDialogCBTCB(string _buttonPressed)
	{
		if (_buttonPressed.Equals("커뮤니티 가기"))
		{
			Application.OpenURL("https://community.example/game");
			_ShowCBT();
		}
	}
}

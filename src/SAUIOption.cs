/*
 * Option popup for sound, auto-target and social login toggles, language display, version, support
 * mail and community link. Awake wires the uiFaceBook callbacks, fills the language names and
 * redirects the social widget's click. Show copies current settings from the managers into the
 * toggles and picks a lobby or in-game layout; each toggle handler writes its value straight back
 * to the matching manager. Hiding also closes the SAUIOptionLanguage popup.
 */
using BestHTTP;
using System.Collections.Generic;
using UnityEngine;

public class SAUIOption : GUIBase
{
	/// <summary>
	/// Member names must match Localization.language strings, since both popups parse them with
	/// EnumParse and SAUIOptionLanguage writes them back with ToString; Total serves as the
	/// no-choice value.
	/// </summary>
	public enum E_LANGUAGE : int
	{
		Korean,
		English,
		Japanese,
		Chinese1,
		Chinese2,
		German,
		French,
		Spanish,
		Indonesia,
		Thai,
		Vietnam,
		Total,
	};

	// Inspector
	public UIToggle uiToggleBGM;
	public UIToggle uiToggleSFX;
	public UIToggle uiToggleAutoTarget;
	public UIToggle uiToggleFaceBook;
	public UILabel uiLabelVersion;
	public GUIFacebook uiFaceBook;
	public UILabel uiLabelSelectLanguage;
	public GameObject goInGame;
	public GameObject goLobby;
	public UISprite uiSpriteBG;
	public UIWidget uiWidgetFacebook;
	public UIWidget uiWidgetDeviceCode;
	public UIWidget uiWidgetLanguage;
	// local
	private int m_nInitBGHeight;
	/// <summary>
	/// Filled in Awake in E_LANGUAGE order and indexed by the language setter, so only values below
	/// Total are valid there.
	/// </summary>
	private List<string> m_listLocalLanguage = new List<string>();
	
	///////////////////////////////////////////////////////////////////////////
	// gs

	// ps
	public E_LANGUAGE language { set { uiLabelSelectLanguage.text = m_listLocalLanguage[(int)value]; } }

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override void Awake()
	{
		base.Awake();
		uiLabelVersion.text = string.Format("v{0}", UnityEngine.Application.version);
		uiFaceBook.uiWait = GSingletonMono<GUIManager>.Inst.Get<SAUIWait>();
		uiFaceBook.OnConnectCB = OnFBConnectCB;
		uiFaceBook.OnLoginCB = OnFBLoginCB;
		uiFaceBook.OnLogoutCB = OnFBLogoutCB;
		uiFaceBook.OnAuthCB = OnFBAuthCB;
		m_listLocalLanguage.Add("한국어");
		m_listLocalLanguage.Add("English");
		m_listLocalLanguage.Add("日本語");
		m_listLocalLanguage.Add("简体中文");
		m_listLocalLanguage.Add("繁體中文");
		m_listLocalLanguage.Add("Deutsch");
		m_listLocalLanguage.Add("Français");
		m_listLocalLanguage.Add("Español");
		m_listLocalLanguage.Add("Indonesia");
		m_listLocalLanguage.Add("Thai");
		m_listLocalLanguage.Add("tiếng Việt");
		// Saved so the lobby layout can restore full height after the shorter in-game one.
		m_nInitBGHeight = uiSpriteBG.height;
		uiWidgetFacebook.grayscale = 1f;
		uiWidgetDeviceCode.grayscale = 1f;
		uiWidgetLanguage.grayscale = 1f;
		UIEventTrigger uiEvent = uiWidgetFacebook.GetComponent<UIEventTrigger>();
		// Replaces the first click handler set in the Inspector so this widget runs OnClickCode.
		uiEvent.onClick.RemoveAt(0);
		uiEvent.onClick.Add(new EventDelegate(this, "OnClickCode"));
	}

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		// The screen fade and SAUIManager follow this popup's visibility.
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show(this, IsShow, ePopup, true);
		if (IsShow)
		{
			// Toggles read on for unmuted sound, hence the negation; OnClickBGM and OnClickSFX
			// invert it back.
			uiToggleBGM.Set(!GSingletonMono<GSoundManager>.Inst.bgmMute);
			uiToggleSFX.Set(!GSingletonMono<GSoundManager>.Inst.sfxMute);
			uiToggleAutoTarget.Set(GSingletonMono<SAUserManager>.Inst.autoTarget);
			uiToggleFaceBook.Set(GSingletonMono<GFaceBookManager>.Inst.connected);
			language = GValueParse.EnumParse<E_LANGUAGE>(Localization.language);
			// While the lobby state screen is up both sections show at full height; otherwise only
			// goInGame shows, moved down 183 units over a 296-high background.
			if (GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>().isShow)
			{
				goInGame.transform.localPosition = Vector3.zero;
				goInGame.SetActive(true);
				goLobby.SetActive(true);
				uiSpriteBG.height = m_nInitBGHeight;
			}
			else
			{
				goInGame.transform.localPosition = new Vector3(0f, -183f, 0f);
				goInGame.SetActive(true);
				goLobby.SetActive(false);
				uiSpriteBG.height = 296;
			}
		}
		else
			GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	// link UI callback

	// method UIButton	// event.Inspector
	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE),
			false,
			null,
			true);
	}

	// method UIToggle	// event.Inspector
	public void OnClickBGM()
	{
		GSingletonMono<GSoundManager>.Inst.bgmMute = !uiToggleBGM.value;
	}

	// method UIToggle	// event.Inspector
	public void OnClickSFX()
	{
		GSingletonMono<GSoundManager>.Inst.sfxMute = !uiToggleSFX.value;
	}

	// method UIToggle	// event.Inspector
	public void OnClickAutoTarget()
    {
		GSingletonMono<SAUserManager>.Inst.autoTarget = uiToggleAutoTarget.value;
    }

	// method UIToggle	// event.Inspector
	public void OnClickCode()
    {
		// Shows a fixed toast message and opens nothing.
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
    }

	// method UIToggle	// event.Inspector
	public void OnClickLanguage()
    {
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
	}

	// method UIButton	// event.Inspector
	public void OnClickEmail()
    {
		string recipient = "help@support.example";
		string subject = _EscapeURL("버그 리포트 / 기타 문의사항");
		// The body carries the nickname, device model and OS between separator lines.
		string body = _EscapeURL("이 곳에 내용을 작성해주세요.\n\n\n\n________\nNickname : " + GSingletonMono<SAUserManager>.Inst.nickName + "\n\nDevice Model : " + UnityEngine.SystemInfo.deviceModel + "\n\nDevice OS : " + UnityEngine.SystemInfo.operatingSystem + "\n\n________");
		UnityEngine.Application.OpenURL("mailto:" + recipient + "?subject=" + subject + "&body=" + body);
	}

	// method UIButton	// event.Inspector
	public void OnClickCafe()
	{
		UnityEngine.Application.OpenURL("https://community.example/forum");
	}

	///////////////////////////////////////////////////////////////////////////
	// local

	private string _EscapeURL(string url)
    {
		return WWW.EscapeURL(url).Replace("+", "%20");
    }

	private void OnFBConnectCB(GFaceBookManager.func callback)
    {
		// Connecting goes straight to a login with the callback uiFaceBook supplies.
		GSingletonMono<GFaceBookManager>.Inst.Login(callback);
    }

	private void OnFBLoginCB(bool error)
    {
		// The toggle ends on only after a successful login.
		if (true == error)
			uiToggleFaceBook.value = false;
		else
			uiToggleFaceBook.value = true;
    }

	private void OnFBLogoutCB(bool error)
    {
		// A failed logout leaves the toggle on.
		if (true == error)
			uiToggleFaceBook.value = true;
		else
			uiToggleFaceBook.value = false;
	}

	private void OnFBAuthCB(string fid)
    {
		// The id goes to the web API, and the reply is handled by the shared
		// SAWeb.OnWebResponseCB.
		SAWeb.Request<NetBase.FaceBookAuth.Req>(SAWeb.OnWebResponseCB, new NetBase.FaceBookAuth.Req(fid));
	}
}

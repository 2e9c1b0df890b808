/*
 * The lobby chat window: a scrolling text list with shrunk and extended layouts, separate normal
 * and whisper inputs, and nickname links that start a whisper. Normal messages pass a spam check
 * that counts each text within a window of `CHAT_RESTRIC_TIME` seconds. Reaching the distinct-text
 * or same-text limit starts a freeze of `CHAT_FREEZE_TIME` seconds, whose start is kept in
 * PlayerPrefs under "ChatLock". Messages are word-filtered and echoed locally with NGUI colour and
 * url markup. They go out over the web socket only when a web server URL is set. `Start` loads the
 * freeze time and opens the first counting window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

public class SAUILobbyChat : GUIBase
{
	public enum E_LINK
	{
		/// <summary>
		/// The link type is the first @-separated field of the link strings built in `AddMessage`
		/// and parsed in `OnLinkOnClick`.
		/// </summary>
		User = 1,												//! 유저
		Item,													//! 아이템

		Total,
	}


	//! 채팅창
	public UITextList uiTextList;
	
	//! 채팅창 안에 다른 UI들이 강조되는 오브젝트
	public UILabel uiLabelText;

	//! 채팅 입력
	public GameObject goInput;
	public UIInput uiInput;
	public GUILinkLabelOnClick uiLinkLabelOnClick;

	//! 귓속말
	public UIInput uiInputWhisper;
	public UILabel uiLabelWhisperNick;

	//! 토글
	public UISprite uiSpriteShowList;						//! 리스트 보이기 감추기 화살표 스프라이트

	//! 확장
	public GameObject goListExtend;
	public GameObject goListShrink;
	public GameObject goChannelButton;
	public UISprite uiSpriteScrollBar;

	public bool useChatNotice = false;

	public Transform tmPivot;



	[Header("Highlight Chat Color")]
	public Color colorFriend = new Color();					//! 친구 채팅 색

	//! 스크롤 바
	private BoxCollider m_bcScrollBox;
	
	//! 친구
	private string m_strColorFriend;
	
	private bool m_bExtend = false;
	
	//! 귓속말 상대 uid
	private string m_strWhisperUID;

	//! 차단
	private Dictionary<string, int> m_hashChatHistory = new Dictionary<string, int>();
	/// <summary>
	/// `m_dtBeginChat` marks the start of the current counting window, whose per-text send counts
	/// are kept in `m_hashChatHistory`.
	/// </summary>
	private DateTime m_dtBeginChat = new DateTime();
	private DateTime m_dtBeginBan = new DateTime();

	//! 귓속말 닉네임
	public string whisperNickname { get; set; }

	//! 리스트 확장
	public bool extend
	{
		get { return m_bExtend; }
		set
		{
			m_bExtend = value;
			// The collider is fetched on first use because `Awake` sets `extend` before any other
			// access.
			if(null == m_bcScrollBox)
			{
				m_bcScrollBox = uiTextList.GetComponent<BoxCollider>();
			}

			if(value)
			{
				uiSpriteShowList.flip = UIBasicSprite.Flip.Vertically;
				uiSpriteScrollBar.enabled = true;
				goListExtend.SetActive(true);
				goListShrink.SetActive(false);
				// Extended layout: a 186-high label and a 222-high centred collider. The shrunk
				// branch uses 44 and a 77-high collider shifted down 70.
				uiLabelText.height = 186;
				goChannelButton.transform.localPosition = new Vector3(0.0f, 279.0f, 0.0f);
				m_bcScrollBox.center = Vector3.zero;
				m_bcScrollBox.size = new Vector3(506.0f, 222.0f, 0.0f);
			}
			else
			{
				uiSpriteShowList.flip = UIBasicSprite.Flip.Nothing;
				uiSpriteScrollBar.enabled = false;
				goListExtend.SetActive(false);
				goListShrink.SetActive(true);
				uiLabelText.height = 44;
				goChannelButton.transform.localPosition = new Vector3(0.0f, 137.0f, 0.0f);
				m_bcScrollBox.center = new Vector3(0.0f, -70.0f, 0.0f);
				m_bcScrollBox.size = new Vector3(506.0f, 77.0f, 0.0f);
			}
		}
	}

	//! 귓속말 UID
	public string whisperUID
	{
		set
		{
			m_strWhisperUID = value;
			
			// Exactly one input is active: the whisper field when a target uid is set, otherwise
			// the normal field.
			if(!string.IsNullOrEmpty(m_strWhisperUID))
			{
				uiInputWhisper.gameObject.SetActive(true);
				uiInput.gameObject.SetActive(false);
			}
			else
			{
				uiInputWhisper.gameObject.SetActive(false);
				uiInput.gameObject.SetActive(true);
			}
		}
	}

	//! 차단 시간
	private DateTime banTime
	{
		get
		{
			// The freeze ends `CHAT_FREEZE_TIME` seconds after it began; for example, a start at T
			// with a value of 300 gives T plus 300 s.
			return m_dtBeginBan.AddSeconds(SAConfig.CHAT_FREEZE_TIME);
		}
	}

	private float elapsedChatSeconds
	{
		get { return (float)(GDateTime.Now - m_dtBeginChat).TotalSeconds; }
	}
	
	//! 현재 시간이 차단 종료 시간 이전인지
	private bool isBanned
	{
		get { return GDateTime.Now < banTime; }
	}

	//! 시작
	public override void Awake()
	{
		base.Awake();
		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
		uiLinkLabelOnClick.callback = OnLinkOnClick;
		whisperUID = string.Empty;
		whisperNickname = string.Empty;
        
        goListExtend.SetActive(false);
        goListShrink.SetActive(true);
		uiSpriteShowList.flip = UIBasicSprite.Flip.Nothing;
		extend = false;
		// The friend colour is turned into an RGBA hex string once, for use in chat markup.
		m_strColorFriend = ColorUtility.ToHtmlStringRGBA(colorFriend);
	}

	//! 시작
	private void Start()
	{
		// With no saved value, the default is now minus the freeze time, so `banTime` is already
		// past and chat starts unfrozen.
		string strTime = PlayerPrefs.GetString("ChatLock", GDateTime.Now.AddSeconds(-Mathf.Abs(SAConfig.CHAT_FREEZE_TIME)).ToString());
		m_dtBeginBan = DateTime.Parse(strTime);
		
		m_dtBeginChat = GDateTime.Now;
	}

	//! 게임 끝
	void OnApplicationQuit()
	{
		// The freeze start is also written when a freeze begins, but `PlayerPrefs.Save` is called
		// only here.
		PlayerPrefs.SetString("ChatLock", m_dtBeginBan.ToString());
		PlayerPrefs.Save();
	}

	//! 갱신
	private void Update()
	{
		// Enter focuses an input only while `goInput` is inactive.
		if(!goInput.activeSelf)
		{
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				OnClickInput();
			}
		}
	}

	//! 리셋
	public void Reset()
	{
		uiTextList.Clear();
	}

	private void _FitPosition()
	{
		switch(SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._IPhoneX:
			tmPivot.localPosition = new Vector3(36.0f, 9.0f, 0.0f);
			break;
		
		case SAUIFitManager.E_RATIO._18x9:
		case SAUIFitManager.E_RATIO._16x9:
		case SAUIFitManager.E_RATIO._16x10:
		case SAUIFitManager.E_RATIO._4x3:
		default:
			tmPivot.localPosition = Vector3.zero;
			break;
		}
	}

	//! 창 클릭 이벤트
	public void OnClickChatWindow()
	{
		if(!extend)
		{
			extend = true;
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
				, false, null);
		}
	}
	
	//! 입력창 클릭
	public void OnClickInput()
	{
		if(!string.IsNullOrEmpty(m_strWhisperUID))
		{
			uiInputWhisper.isSelected = true;
		}
		else
		{
			uiInput.isSelected = true;
		}
	}
	
	//! 채널변경 클릭
	public void OnClickChannelChange()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIChatChangeChannel>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP)
			, false, null);
	}
	
	//! 닫기 클릭
	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}
	
	//! 닫기 클릭
	public void OnClickCloseWhisper()
	{
		whisperUID =string.Empty;
		whisperNickname = string.Empty;
	}
	
	//! 리스트 보이기/감추기 클릭
	public void OnClickShowList()
	{
		// An unflipped arrow means the list is shrunk, so the click extends it; a flipped arrow
		// shrinks it.
		extend = UIBasicSprite.Flip.Nothing == uiSpriteShowList.flip;
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
			, false, null);
	}
	
	//! submit 이벤트
	public void OnSubmitNormal()
	{
		string strInput = NGUIText.StripSymbols(uiInput.value);
		if(!string.IsNullOrEmpty(strInput))
		{
			uiInput.value = string.Empty;
			// The input is cleared before the check, so text that hits the freeze is discarded.
			if(_IsBanned(strInput))
			{
				// The remaining time uses integer division: 150 s shows "2" minutes and 45 s shows
				// "45" seconds.
				int second = (int)(banTime - GDateTime.Now).TotalSeconds;
				string strUnit = null;
				string strValue = null;
				if(60 <= second)
				{
					strUnit = Localization.Get("TEXT_MIN");		//"분"
					strValue = (second / 60).ToString();
				}
				else
				{
					strUnit = Localization.Get("TEXT_SEC");		//"초"
					strValue = (second).ToString();
				}
                
                uiTextList.Add(string.Format(Localization.Get("TEXT_BAN_CHAT_MESSGE"), strValue, strUnit));
				return;
			}
			
			// 검열 걸림
			SAWordFilter.TryGetFilter(ref strInput);
			// The local echo happens even when no web server URL is configured.
			AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, strInput, "FFFFFF", useChatNotice);

            if(!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<SAWebSocketManager>.Inst.SendChatMessage(GSingletonMono<SAUserManager>.Inst.nickName, strInput);
            }
		}
		uiInput.isSelected = false;
	}
	
	//! submit 이벤트 ( 귓속말 )
	public void OnSubmitWhisper()
	{
		string strInput = NGUIText.StripSymbols(uiInputWhisper.value);
		if(!string.IsNullOrEmpty(strInput))
		{
			uiInputWhisper.value = string.Empty;
			// 검열 걸림
			SAWordFilter.TryGetFilter(ref strInput);

            if(!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                // With a server, the user's own whisper is echoed in magenta after sending.
                // Without one, it is echoed in white and nothing is sent.
                GSingletonMono<SAWebSocketManager>.Inst.SendWhisperMessage(m_strWhisperUID, whisperNickname, strInput);
                AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, strInput, "FF00FFFF", useChatNotice);
            }
            else
            {
                AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, strInput, "FFFFFF", useChatNotice);
            }
		}
        uiInputWhisper.isSelected = false;
	}
	
	//! 메세지 추가
	public void AddMessage(string message, bool addNotice)
	{
		uiTextList.Add(message);
		if (addNotice) {
			GSingletonMono<GUIManager>.Inst.Get<SAUIChatNotice>().SetText(message);
		}
	}
	
	//! 메세지 추가
	public void AddMessage(string uid, string nickName, string message, string color, bool addNotice)
	{
		// Friends' nicknames get `colorFriend` and an underline; the message body always uses the
		// given `color`.
		bool bFriend = GSingletonMono<SAFriendManager>.Inst.listFriend.Contains(uid);
		string strColor = bFriend ? m_strColorFriend : color;
		// For example, uid "abc" with nickname "Nick" gives the link "1@abc@Nick", which
		// `OnLinkOnClick` splits on '@'.
		string strLink = string.Format("{0}@{1}@{2}", (int)E_LINK.User, uid, nickName);
		string strChat = null;
		if(bFriend)
		{
			string strNickname = string.Format("[url={0}][u][{1}]{2}[-][/u][/url]", strLink, strColor, nickName);
			strChat = string.Format("{0}[{1}]: {2}[-]", strNickname, color, message);
			uiTextList.Add(strChat);
		}
		else
		{
			string strNickname = string.Format("[url={0}][{1}]{2}[-][/url]", strLink, strColor, nickName);
			strChat = string.Format("{0}[{1}]: {2}[-]", strNickname, color, message);
			uiTextList.Add(strChat);
		}
		
		if (addNotice) {
			GSingletonMono<GUIManager>.Inst.Get<SAUIChatNotice>().SetText(strChat);
		}
	}
	
	//! 차단 여부
	private bool _IsBanned(string chat)
	{
		// 차단 중임
		if(isBanned)
		{
			return true;
		}

		// 자유 시간 지남
		if(SAConfig.CHAT_RESTRIC_TIME < elapsedChatSeconds)
		{
			m_hashChatHistory.Clear();
			m_dtBeginChat = GDateTime.Now;
		}

		// 첫 시도
		if(!m_hashChatHistory.ContainsKey(chat))
		{
			m_hashChatHistory.Add(chat, 0);
		}

		// 시도 올림
		m_hashChatHistory[chat]++;

		// 차단 시작
		if((SAConfig.CHAT_SAME_USER_COUNT <= m_hashChatHistory.Count) || 
			(SAConfig.CHAT_SAME_CONV_COUNT <= m_hashChatHistory[chat]))
		{
			// The freeze begins when the number of distinct texts reaches `CHAT_SAME_USER_COUNT`
			// or one text's count reaches `CHAT_SAME_CONV_COUNT`. With 3, the third identical
			// message triggers it.
			m_dtBeginBan = GDateTime.Now;
			m_hashChatHistory.Clear();
			PlayerPrefs.SetString("ChatLock", m_dtBeginBan.ToString());
            
			// The message that starts the freeze is still filtered, echoed and sent here, and the
			// caller then prints the freeze notice.
			SAWordFilter.TryGetFilter(ref chat);
			AddMessage(SAWeb.UID, GSingletonMono<SAUserManager>.Inst.nickName, chat, "FFFFFF", useChatNotice);
            
            if(!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                GSingletonMono<SAWebSocketManager>.Inst.SendChatMessage(GSingletonMono<SAUserManager>.Inst.nickName, chat);
            }
			return true;
		}
		
		return false;
	}
	
	//! 링크 클릭
	public static void OnLinkOnClick(GUILinkLabelOnClick uiLinkLabel, string data)
	{
		// The method is static, so it reaches the window through `GUIManager`. Clicking one's own
		// nickname does nothing, and Item links are ignored.
		string[] astrData = data.Split('@');
		switch((E_LINK)GValueParse.IntParse(astrData[0]))
		{
		case E_LINK.User:
			if(!SAWeb.UID.Equals(astrData[1]))
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().whisperUID = astrData[1];
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().whisperNickname = astrData[2];
				GSingletonMono<GUIManager>.Inst.Get<SAUILobbyChat>().uiLabelWhisperNick.text = astrData[2];
			}
			break;
		case E_LINK.Item:
			break;
		}
	}
}

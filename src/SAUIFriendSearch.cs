/*
 * A nickname search popup that shows one pooled friend row whose type and callbacks follow the
 * found player's relation to the user. `Awake` takes the row from the pool once and wires its
 * request and block callbacks. A search uses the friend manager's cached entry when the nickname
 * is known; otherwise it sends a `UserSearch` request behind a wait popup. Both paths end in
 * `_UpdateButtonState`, which picks the row type and plays a sliding message for non-plain states.
 * Row callbacks update the main friend window's lists and close this popup.
 */
using UnityEngine;
using BestHTTP;
using NetBase;

public class SAUIFriendSearch : GUIBase
{
	public UIInput uiInputNick;					//! 닉네임 입력박스
	public Transform tmItem;					//! 아이템 입력
	public UILocalize uiLocalizeNobody;			//! 아무것도 없음

	// 메세지
	public GameObject goMsg;
	public TweenPosition tpMsg;
	public UILocalize uiLocalizeMsg;

	private SAUIFriendItem m_uiItem;

	/// <summary>
	/// True while the sliding message is shown; `Show(false)` uses it to reverse and hide the
	/// message.
	/// </summary>
	private bool m_IsPlaying = false;

	//! 보이기/감추기
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// When the base refuses the show or hide, the fade, manager, reset and sound steps are all
		// skipped.
		if(false == base.Show (IsShow, ePopup, eType))
		{
			return false;
		}
		
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIFriendSearch>(this, IsShow, ePopup,true);


		if(IsShow)
		{
			// On open, the row is hidden and its agree callback cleared, so the previous result
			// doesn't reappear.
			m_uiItem.visible = false;
			m_uiItem.callbackAgree = null;
			uiInputNick.value = string.Empty;
			uiLocalizeNobody.gameObject.SetActive(false);
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP)
				, false, null);
		}
		else
		{
			if(m_IsPlaying)
			{
				m_IsPlaying = false;
				tpMsg.PlayReverse();
				goMsg.SetActive(false);
			}
		}

		return true;
	}

	//! 초기화
	public override void Awake ()
	{
		base.Awake ();

		// One row serves every search; only its uid, data, type and callbacks change between
		// searches.
		m_uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>();
		m_uiItem.parent = tmItem;
		m_uiItem.type = SAUIFriendItem.E_TYPE.Search;
		m_uiItem.callbackRequest = OnRequestItemCB;
		m_uiItem.callbackBlock = OnBlockItemCB;
		m_uiItem.visible = true;
		m_uiItem.goStatus.SetActive(false);
		goMsg.SetActive(false);
	}

	//! 버튼 상태 갱신
	private void _UpdateButtonState()
	{
		// 수긍대기 상태
		if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listResponse, m_uiItem.data.uid))
		{
			// The lists are tested in this order and the first match wins: received, friend, sent,
			// blocked. For example, a uid in both `listFriend` and `listBlock` shows as Friend.
			// `m_uiItem.data` must already be set.
			m_uiItem.type = SAUIFriendItem.E_TYPE.Response;
			m_uiItem.callbackAgree = OnClickButtonCB;
			m_uiItem.callbackRefuse = OnClickButtonCB;
			
			_ShowToastMessage("TEXT_FRIEND_ALREADY_RECV");
		}
		// 친구 상태
		else if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listFriend, m_uiItem.data.uid))
		{
			m_uiItem.type = SAUIFriendItem.E_TYPE.Friend;
			m_uiItem.callbackDelete = OnClickButtonCB;

            _ShowToastMessage("TEXT_FRIEND_ALREADY");
		}
		// 신청 한 상태
		else if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listRequest, m_uiItem.data.uid))
		{
			m_uiItem.type = SAUIFriendItem.E_TYPE.Request;
			// A sent-request row gets no extra callback here.
			_ShowToastMessage("TEXT_FRIEND_ALREADY_SEND");
		}
		// 차단 상태
		else if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, m_uiItem.data.uid))
		{
			m_uiItem.type = SAUIFriendItem.E_TYPE.Block;
			m_uiItem.callbackBlockRelease = OnClickButtonCB;

			_ShowToastMessage("TEXT_FRIEND_ALREADY_BLOCK");
		}
		// 평범한 상태
		else
		{
			// A plain row keeps the request and block callbacks wired in `Awake`.
			m_uiItem.type = SAUIFriendItem.E_TYPE.Search;
		}
	}

	//! 토스트 보여주기
	private void _ShowToastMessage(string message)
	{
		goMsg.SetActive(true);
		uiLocalizeMsg.setKey = message;
		m_IsPlaying = true;
		// Resetting before playing forward restarts the slide even if it is mid-play.
		tpMsg.ResetToBeginning();
		tpMsg.PlayForward();
	}

	//! 닫기 버튼 클릭 이벤트
	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE)
			, false, null);
	}

	//! 검색버튼 클릭 이벤트
	public void OnClickSearch()
	{
		// Only an exact match with the user's own nickname is refused; empty input goes on to the
		// search.
		if (!string.IsNullOrEmpty(uiInputNick.value) && string.Equals(uiInputNick.value, GSingletonMono<SAUserManager>.Inst.nickName))
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_CANT_SEARCH_SELF");
			return;
		}
		
		string strNickname = uiInputNick.value;
		
		// 예전에 검색 했던 닉네임 인지 알아옴
		SAFriendManager.S_Data data = GSingletonMono<SAFriendManager>.Inst.FindDataNickName(strNickname);
		uiLocalizeNobody.gameObject.SetActive(false);

		// 캐쉬의 값을 사용
		if(null != data)
		{
			// Cache hit: the row is filled from the stored entry without a server call, and
			// `_UpdateButtonState` may then replace the agree callback.
			m_uiItem.visible = true;
            m_uiItem.uid = data.uid;
			m_uiItem.data = data;
			m_uiItem.callbackAgree = OnClickButtonCB;
			_UpdateButtonState();
		}
		// 서버에서 검색
		else
		{
			// Server path: the row stays hidden until `OnWebResponseFriendSearchCB` handles the
			// result.
			m_uiItem.visible = false;
			m_uiItem.callbackAgree = null;
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			SAWeb.Request<NetBase.UserSearch.Req>(OnWebResponseFriendSearchCB, new NetBase.UserSearch.Req(strNickname));
		}

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
			, false, null);
	}

	//! 친구 검색 응답
	public void OnWebResponseFriendSearchCB(HTTPRequest req, HTTPResponse resp)
	{
		// The wait popup closes before the switch, so it is dismissed for every result.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		NetBase.UserSearch.Ack ack;
		switch(SAWeb.Response<NetBase.UserSearch.Ack>(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
            // 검색해서 나온 데이터를 보이게 한다.
			m_uiItem.visible = true;
			m_uiItem.uid = ack.Summary.Uid;
			// The found player is stored in the friend manager, and the stored entry becomes the
			// row's data before its state is worked out.
			m_uiItem.data = GSingletonMono<SAFriendManager>.Inst.AddData(ack.Summary.Uid, ack.Summary.Nick, ack.Summary.Exp, ack.Summary.WP, null);
			_UpdateButtonState();
			break;

		case SAWeb.E_RESPONSE.Local:
			// On a local error the existing row is kept, hidden since the request went out.
			break;

		case SAWeb.E_RESPONSE.Server:
            // A Server result is shown as no matching player.
            uiLocalizeNobody.setKey = "TEXT_FRIEND_SEARCH_NOBODY";
            uiLocalizeNobody.gameObject.SetActive(true);
			break;

		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect(req.Uri.ToString());
			break;

		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}
	
	//! 친구요청 아이템 콜백
	private void OnRequestItemCB(SAUIFriendItem uiFriendItem)
	{
		// The new row is added to the main window only when its Request tab is showing; the popup
		// closes either way.
		if(GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().tab == SAUIFriendItem.E_TYPE.Request)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Request, uiFriendItem.uid);
		}
		
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
			, false, null);
	}

	//! 수락/거절/삭제/차단해제
	private void OnClickButtonCB(SAUIFriendItem uiFriendItem)
	{
		// The row hides and the message slides back. Then the main window reloads the list that
		// the action changed; accepting a received request reloads the Friend list.
		uiFriendItem.visible = false;
		tpMsg.PlayReverse();
		switch(uiFriendItem.type)
		{
		// 친구 삭제
		case SAUIFriendItem.E_TYPE.Friend:
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Friend);
			break;

		// 차단 해제
		case SAUIFriendItem.E_TYPE.Block:
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Block);
			break;
        
        // 친구 수락
        case SAUIFriendItem.E_TYPE.Response:
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Friend);
			break;
        
        // 친구 거절
        case SAUIFriendItem.E_TYPE.Request:
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().UpdateList(SAUIFriendItem.E_TYPE.Request);
            break;
		}
	}

	//! 차단 완료 
	private void OnBlockItemCB(SAUIFriendItem uiFriendItem)
	{
		// Works like `OnRequestItemCB`, but for the Block tab.
		if(GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().tab == SAUIFriendItem.E_TYPE.Block)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().AddItem(SAUIFriendItem.E_TYPE.Block, uiFriendItem.uid);
		}
		
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
			, false, null);
	}
}

/*
 * A friend-list row for one Facebook user. Assigning `user` works out a profile picture URL and
 * asks the Facebook manager to load it. It then resolves the game uid, first from the friend
 * manager's Facebook map and, failing that, by a `UserSearchByFB` request. The request button is
 * greyed while the uid sits in any friend, sent, received or block list. A click re-checks that
 * state and the configured limits before it sends a friend request. On success the uid goes into
 * the sent list, so the button greys. Picture callbacks for any URL other than the latest one are
 * dropped.
 */
using UnityEngine;
using BestHTTP;
using NetBase;

public class SAUIFriendItemFaceBook : SAUIFriendItemBase
{
	public UITexture uiTextureProfile;		// 프로필 텍스쳐
	public UISprite uiSpriteButtonRequest;	// 요청버튼 스프라이트

	private GFaceBookManager.User m_stUser;
	/// <summary>
	/// The URL of the most recent picture request, which `OnGetPictureCB` uses to reject pictures
	/// that arrive late.
	/// </summary>
	private string m_strURL = string.Empty;
	public GFaceBookManager.User user
	{
		get { return m_stUser; }
		set
		{
			m_stUser = value;

			if(string.IsNullOrEmpty(m_stUser.url))
			{
				m_strURL = string.Format("https://graph.facebook.com/{0}/picture", m_stUser.id);
			}
			else
			{
				m_strURL = m_stUser.url;
			}
			
			GSingletonMono<GFaceBookManager>.Inst.GetPicture(m_strURL, OnGetPictureCB);
			uid = GSingletonMono<SAFriendManager>.Inst.FindFaceBookList(m_stUser.id);

			// 아직 게임에 로그인 안했을 수도 있으니 SAWeb.Request 사용하자.
			if(string.IsNullOrEmpty(uid))
			{
				// The id is copied into a local so the callback gets this user's id even if `user`
				// is set again before the response arrives.
				string strID = m_stUser.id;
				SAWeb.Request<NetBase.UserSearchByFB.Req>((req, resp) => OnWebResponseUserSearchFBCB(req, resp, strID), new NetBase.UserSearchByFB.Req(strID));
			}

			// Does nothing until the base `data` is set.
			_UpdateButtonState();
		}
	}

	//! 요청버튼 클릭 이벤트
	public void OnClickRequest()
	{
		// The state is refreshed first, so lists changed elsewhere are seen before the grey check
		// returns early.
		_UpdateButtonState();
		if(Mathf.Approximately(uiSpriteButtonRequest.grayscale, 1.0f))
		{
			return;
		}

        // The limits come from the CSV config; for example, a FRIEND_MAX of 50 with 50 friends
        // shows a toast and sends nothing.
        if((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_MAX) <= GSingletonMono<SAFriendManager>.Inst.listFriend.Count)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_LIST_MAX");
            return;
        }

        if((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_SEND_MAX) <= GSingletonMono<SAFriendManager>.Inst.listRequest.Count)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_SEND_MAX");
            return;
        }
		
		// This wait popup is hidden again at the top of `OnWebResponseFriendRequestCB`, whatever
		// the result.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		SAWeb.Request<NetBase.FriendRequest.Req>(OnWebResponseFriendRequestCB, new NetBase.FriendRequest.Req(data.uid));
	}

	//! 버튼 상태 갱신
	private void _UpdateButtonState()
	{
		if(null != data)
		{
			// Membership in any one of the four lists is enough to grey the button; only a uid
			// found in none of them enables it.
			if (GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listFriend, data.uid) ||
				GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listRequest, data.uid) ||
				GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listResponse, data.uid) ||
				GSingletonMono<SAFriendManager>.Inst.ContainsList(GSingletonMono<SAFriendManager>.Inst.listBlock, data.uid))
			{
				uiSpriteButtonRequest.grayscale = 1.0f;
			}
			else
			{
				uiSpriteButtonRequest.grayscale = 0.0f;
			}
		}
	}

	//! 페이스북 유저검색 응답		( FB -> UID )
	private void OnWebResponseUserSearchFBCB(HTTPRequest req, HTTPResponse resp, string strID)
	{
		NetBase.UserSearchByFB.Ack ack;
		switch(SAWeb.Response<NetBase.UserSearchByFB.Ack>(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
			// The row may already show another user, so `uid` is set only when the ids still
			// match. The mapping and data are stored either way.
			if(strID == m_stUser.id)
			{
				uid = ack.Summary.Uid;
			}
			GSingletonMono<SAFriendManager>.Inst.AddFaceBookList(strID, ack.Summary.Uid);
			GSingletonMono<SAFriendManager>.Inst.AddData(ack.Summary.Uid, ack.Summary.Nick, ack.Summary.Exp, ack.Summary.WP, ack.Summary.TmAcc);
			break;

		case SAWeb.E_RESPONSE.Local:
			break;
		
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			// Server, Web and Json failures all disconnect here, whereas the friend-request
			// callback ignores Server failures.
			SAWeb.Disconnect(req.Uri.ToString());
			break;

		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}
	
	//! 친구 신청 응답
	public void OnWebResponseFriendRequestCB(HTTPRequest req, HTTPResponse resp)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		NetBase.FriendRequest.Ack ack;
		switch(SAWeb.Response<NetBase.FriendRequest.Ack>(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
			// 친구 요청을 보낸 리스트에 추가
			GSingletonMono<SAFriendManager>.Inst.AddList(GSingletonMono<SAFriendManager>.Inst.listRequest, data.uid);
			_UpdateButtonState();
            break;

		case SAWeb.E_RESPONSE.Local:
			break;

		case SAWeb.E_RESPONSE.Server:
			break;

		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			SAWeb.Disconnect(req.Uri.ToString());
			break;

		case SAWeb.E_RESPONSE.Redirects:
			break;
		}
	}

	//! 이미지 얻어오기 응답
	void OnGetPictureCB(string url, Texture2D texture)
	{
		// A late picture from an earlier URL for this reused row is ignored.
		if(false == m_strURL.Equals(url))
		{
			return;
		}
		uiTextureProfile.mainTexture = texture;
	}
}

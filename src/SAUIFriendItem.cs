/*
 * UpdateButtonState decides which buttons show from type, and which are grey from the lists in
 * SAFriendManager and the caps in the config table. It runs whenever type is set, and when data
 * changes once a type exists. Each click handler first checks caps locally, then gives a request
 * and a success action to _Send, which picks the outcome from the response. List changes happen
 * only inside that success action, before the row's callback runs.
 */
using System;
using UnityEngine;
using BestHTTP;

/// <summary>
/// Row of the friend lists and of the search result. Its buttons depend on the list it is in;
/// each answer is sent to the server, the friend lists in SAFriendManager are updated on success,
/// and then the matching callback tells the owner of the row.
/// </summary>
public class SAUIFriendItem : SAUIFriendItemBase
{
	/// <summary>
	/// Total is not a list; it marks a row that has no type yet.
	/// </summary>
	public enum E_TYPE
	{
		Friend,
		Response,
		Request,
		Block,
		FaceBook,
		Search,

		Total
	}

	public GameObject goStatus;
	public GameObject goButtonRequest;
	public GameObject goButtonDelete;
	public GameObject goButtonAgree;
	public GameObject goButtonRefuse;
	public GameObject goButtonCancel;
	public GameObject goButtonBlock;
	public GameObject goButtonBlockRelease;
	public UISprite uiSpriteButtonRequest;
	public UISprite uiSpriteButtonAgree;
	public UISprite uiSpriteButtonBlock;

	/// <summary>
	/// Starting at Total makes the data setter skip the refresh until a type is known.
	/// </summary>
	private E_TYPE m_eType = E_TYPE.Total;

	public E_TYPE type
	{
		get { return m_eType; }
		set
		{
			m_eType = value;
			UpdateButtonState();
		}
	}

	public override SAFriendManager.S_Data data
	{
		get { return base.data; }
		set
		{
			base.data = value;
			if (E_TYPE.Total != m_eType)
				UpdateButtonState();
		}
	}

	public Action<SAUIFriendItem> callbackRequest { get; set; }
	public Action<SAUIFriendItem> callbackDelete { get; set; }
	public Action<SAUIFriendItem> callbackAgree { get; set; }
	public Action<SAUIFriendItem> callbackRefuse { get; set; }
	public Action<SAUIFriendItem> callbackCancel { get; set; }
	public Action<SAUIFriendItem> callbackBlock { get; set; }
	public Action<SAUIFriendItem> callbackBlockRelease { get; set; }

	/// <summary>
	/// Shows the buttons of the row's list; a button is grey when its answer is not possible (a
	/// relation already exists, or the list it would add to is full).
	/// </summary>
	public void UpdateButtonState()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;

		goStatus.SetActive(E_TYPE.Friend == m_eType);
		goButtonRequest.SetActive(E_TYPE.Search == m_eType || E_TYPE.FaceBook == m_eType);
		goButtonDelete.SetActive(E_TYPE.Friend == m_eType);
		goButtonAgree.SetActive(E_TYPE.Response == m_eType);
		goButtonRefuse.SetActive(E_TYPE.Response == m_eType);
		goButtonCancel.SetActive(E_TYPE.Request == m_eType);
		goButtonBlock.SetActive(E_TYPE.Search == m_eType);
		goButtonBlockRelease.SetActive(E_TYPE.Block == m_eType);

		// A user already in any of the four lists cannot be sent a new request.
		bool IsRelation = friend.ContainsList(friend.listFriend, uid) || friend.ContainsList(friend.listRequest, uid) ||
			friend.ContainsList(friend.listResponse, uid) || friend.ContainsList(friend.listBlock, uid);
		// Request turns grey if any relation exists, if the friend list is full, or if the
		// sent-request list is full.
		uiSpriteButtonRequest.grayscale = (IsRelation || _IsFull(SACSVConfig.E_TYPE.FRIEND_MAX, friend.listFriend) ||
			_IsFull(SACSVConfig.E_TYPE.FRIEND_SEND_MAX, friend.listRequest)) ? 1f : 0f;
		// Agree only depends on the friend list, because agreeing adds a friend.
		uiSpriteButtonAgree.grayscale = _IsFull(SACSVConfig.E_TYPE.FRIEND_MAX, friend.listFriend) ? 1f : 0f;
		// Block turns grey when the user is already blocked or the block list is full.
		uiSpriteButtonBlock.grayscale = (friend.ContainsList(friend.listBlock, uid) ||
			_IsFull(SACSVConfig.E_TYPE.FRIEND_BLOCK_MAX, friend.listBlock)) ? 1f : 0f;
	}

	//=============================================
	// Buttons
	//=============================================
	public void OnClickRequest()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		// Cap checks come before the grey check, so a full list shows a toast, while a button
		// greyed by an existing relation does nothing.
		if (_IsFull(SACSVConfig.E_TYPE.FRIEND_MAX, friend.listFriend))
		{
			_Toast("TEXT_FRIEND_LIST_MAX");
			return;
		}
		if (_IsFull(SACSVConfig.E_TYPE.FRIEND_SEND_MAX, friend.listRequest))
		{
			_Toast("TEXT_FRIEND_SEND_MAX");
			return;
		}
		if (Mathf.Approximately(uiSpriteButtonRequest.grayscale, 1f))
			return;

		_Send(new NetBase.FriendRequest.Req(uid), () =>
		{
			// The user is added to listRequest only after the server accepts the request.
			friend.AddList(friend.listRequest, uid);
			_Callback(callbackRequest);
		});
	}

	public void OnClickAgree()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		if (_IsFull(SACSVConfig.E_TYPE.FRIEND_MAX, friend.listFriend))
		{
			_Toast("TEXT_FRIEND_LIST_MAX");
			return;
		}

		_Send(new NetBase.FriendAllow.Req(uid), () =>
		{
			// Agreeing moves the user from received requests to friends.
			friend.RemoveList(friend.listResponse, uid);
			friend.AddList(friend.listFriend, uid);
			_Callback(callbackAgree);
		});
	}

	public void OnClickRefuse()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		_Send(new NetBase.FriendReject.Req(uid), () =>
		{
			friend.RemoveList(friend.listResponse, uid);
			_Callback(callbackRefuse);
		});
	}

	public void OnClickDelete()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		_Send(new NetBase.FriendDelete.Req(uid), () =>
		{
			friend.RemoveList(friend.listFriend, uid);
			// deleteCount goes up by one for each confirmed delete.
			friend.deleteCount++;
			_Callback(callbackDelete);
		});
	}

	public void OnClickCancel()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		_Send(new NetBase.FriendCancel.Req(uid), () =>
		{
			friend.RemoveList(friend.listRequest, uid);
			_Callback(callbackCancel);
		});
	}

	public void OnClickBlock()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		// A full block list returns without a toast.
		if (_IsFull(SACSVConfig.E_TYPE.FRIEND_BLOCK_MAX, friend.listBlock))
			return;

		_Send(new NetBase.FriendBlock.Req(uid), () =>
		{
			// A blocked user leaves every other list.
			friend.RemoveList(friend.listFriend, uid);
			friend.RemoveList(friend.listRequest, uid);
			friend.RemoveList(friend.listResponse, uid);
			friend.AddList(friend.listBlock, uid);
			_Callback(callbackBlock);
		});
	}

	public void OnClickBlockRelease()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		_Send(new NetBase.FriendBlockRelease.Req(uid), () =>
		{
			friend.RemoveList(friend.listBlock, uid);
			_Callback(callbackBlockRelease);
		});
	}

	//=============================================
	// Internal
	//=============================================
	private bool _IsFull(SACSVConfig.E_TYPE eConfig, System.Collections.Generic.List<string> list)
	{
		// A list is full once its count reaches the config value cast to int, so a cap of 50 with
		// 50 entries counts as full.
		return (int)GSingleton<SACSVManager>.Inst.config.GetData(eConfig) <= list.Count;
	}

	private void _Toast(string key)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(key);
	}

	private void _Callback(Action<SAUIFriendItem> callback)
	{
		if (null != callback)
			callback(this);
	}

	/// <summary>
	/// Sends the answer behind the wait spinner. Success, or Local when there is no server, applies
	/// it; a refusal only refreshes the buttons; a broken connection disconnects.
	/// </summary>
	private void _Send<T>(T req, Action onSuccess) where T : NetBase.ReqBase
	{
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false);
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		SAWeb.Request<T>((HTTPRequest httpReq, HTTPResponse resp) =>
		{
			NetBase.AckBase ack;
			SAWeb.E_RESPONSE eResponse = SAWeb.Response<NetBase.AckBase>(httpReq, resp, out ack);
			// A redirect returns before the wait popup is hidden, so the popup stays shown.
			if (SAWeb.E_RESPONSE.Redirects == eResponse)
				return;

			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			// Any response not listed below only hides the wait popup.
			switch (eResponse)
			{
				case SAWeb.E_RESPONSE.Success:
				case SAWeb.E_RESPONSE.Local:
					onSuccess();
					break;
				// A server refusal leaves the lists unchanged and only redraws the buttons.
				case SAWeb.E_RESPONSE.Server:
					UpdateButtonState();
					break;
				case SAWeb.E_RESPONSE.Web:
				case SAWeb.E_RESPONSE.Json:
					// Transport or parsing failures disconnect, passing the request's URI.
					SAWeb.Disconnect(httpReq.Uri.ToString());
					break;
			}
		}, req);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Friend list of the team screen, beside the team slots (SAUITeamWait). Invites go out from its
/// rows; the answers that come back over the websocket move the slot and the row on.
/// </summary>
public class SAUITeamMake : GUIBase
{
	public UIGrid uiGrid;

	private List<SAUITeamMakeItem> m_listItem = new List<SAUITeamMakeItem>();

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		_ReleaseItem();
		if (IsShow)
		{
			SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
			for (int i = 0; i < friend.listFriend.Count; ++i)
			{
				SAUITeamMakeItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUITeamMakeItem>();
				uiItem.uid = friend.listFriend[i];
				uiItem.uiChildItem = null;
				uiItem.state = SAUITeamMakeItem.E_STATE.Friend;
				uiItem.data = friend.FindData(uiItem.uid);
				uiItem.parent = uiGrid.transform;
				uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
				m_listItem.Add(uiItem);
			}
			uiGrid.Reposition();
		}
		return true;
	}

	/// <summary> The invited friend joined: the slot and the row show a member. </summary>
	public void SetTeamInviteAccept(string uid)
	{
		SAUITeamMakeItem uiSlot = _GetSlot(uid);
		if (null != uiSlot)
			uiSlot.state = SAUITeamMakeItem.E_STATE.Join;

		SAUITeamMakeItem uiItem = _Find(uid);
		if (null != uiItem)
			uiItem.state = SAUITeamMakeItem.E_STATE.Join;
	}

	/// <summary> The invite was refused: the slot is free again and the friend can be invited. </summary>
	public void SetTeamInviteReject(string uid)
	{
		_FreeSlot(uid);
	}

	/// <summary> A member left or was put out. </summary>
	public void SetTeamOut(string uid)
	{
		_FreeSlot(uid);
	}

	/// <summary> The leader leaves the team screen: the members are told and the team ends. </summary>
	public void LeaveTeam()
	{
		SAFriendManager friend = GSingletonMono<SAFriendManager>.Inst;
		if (1 < friend.teamCount)
			GSingletonMono<SAWebSocketManager>.Inst.SendPartyOut(friend.GetTeamList().ToArray());
		friend.DestroyTeam();
	}

	private void _FreeSlot(string uid)
	{
		SAUITeamMakeItem uiSlot = _GetSlot(uid);
		if (null != uiSlot)
		{
			uiSlot.uid = string.Empty;
			uiSlot.data = null;
			uiSlot.state = SAUITeamMakeItem.E_STATE.Empty;
		}

		SAUITeamMakeItem uiItem = _Find(uid);
		if (null != uiItem)
		{
			uiItem.uiChildItem = null;
			uiItem.state = SAUITeamMakeItem.E_STATE.Friend;
		}
	}

	private SAUITeamMakeItem _GetSlot(string uid)
	{
		SAUITeamMakeItem uiItem = _Find(uid);
		if (null != uiItem && null != uiItem.uiChildItem)
			return uiItem.uiChildItem;
		return GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().GetInvitingUid(uid);
	}

	private SAUITeamMakeItem _Find(string uid)
	{
		for (int i = 0; i < m_listItem.Count; ++i)
		{
			if (m_listItem[i].uid == uid)
				return m_listItem[i];
		}
		return null;
	}

	private void _ReleaseItem()
	{
		for (int i = 0; i < m_listItem.Count; ++i)
			m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		m_listItem.Clear();
	}
}

using UnityEngine;

/// <summary>
/// A row of the team screens: a slot of the team (empty, me, invited, joined) or a friend who can
/// be invited. A friend row points to the slot its invite took (uiChildItem).
/// </summary>
public class SAUITeamMakeItem : GUIBase
{
	public enum E_STATE
	{
		Empty,		// 빈 슬롯
		My,			// 나
		Inviting,	// 초대 중
		Join,		// 팀원
		Friend,		// 초대할 수 있는 친구

		Total
	}

	public UILabel uiLabelName;
	public UILabel uiLabelLevel;
	public GameObject goEmpty;
	public GameObject goMy;
	public GameObject goInviting;
	public GameObject goJoin;
	public GameObject goFriend;

	private E_STATE m_eState = E_STATE.Total;
	private SAFriendManager.S_Data m_stData;

	public string uid { get; set; }
	public SAUITeamMakeItem uiChildItem { get; set; }

	public E_STATE state
	{
		get { return m_eState; }
		set
		{
			m_eState = value;
			goEmpty.SetActive(E_STATE.Empty == value);
			goMy.SetActive(E_STATE.My == value);
			goInviting.SetActive(E_STATE.Inviting == value);
			goJoin.SetActive(E_STATE.Join == value);
			goFriend.SetActive(E_STATE.Friend == value);

			switch (value)
			{
				case E_STATE.Empty:
					uiLabelName.text = string.Empty;
					uiLabelLevel.text = string.Empty;
					break;
				case E_STATE.My:
					uiLabelName.text = GSingletonMono<SAUserManager>.Inst.nickName;
					uiLabelLevel.text = string.Format("Lv.{0}", GSingleton<SACSVManager>.Inst.userLevel.GetLevel(GSingletonMono<SAUserManager>.Inst.exp));
					break;
			}
		}
	}

	public SAFriendManager.S_Data data
	{
		get { return m_stData; }
		set
		{
			m_stData = value;
			if (null == m_stData)
				return;

			uiLabelName.text = m_stData.nickName;
			uiLabelLevel.text = string.Format("Lv.{0}", GSingleton<SACSVManager>.Inst.userLevel.GetLevel(m_stData.exp));
		}
	}

	/// <summary> Friend row: takes a free slot and sends the invite for the chosen map. </summary>
	public void OnClickInvite()
	{
		if (E_STATE.Friend != m_eState)
			return;

		if (false == GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().SetTeamInviteRequest(this))
			return;

		GSingletonMono<SAWebSocketManager>.Inst.SendPartyInvite(uid, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}

	/// <summary> Joined slot: puts the member out of the team. </summary>
	public void OnClickKick()
	{
		if (E_STATE.Join != m_eState)
			return;

		string strUID = uid;
		GSingletonMono<SAWebSocketManager>.Inst.SendPartyKickOut(strUID);
		GSingletonMono<SAFriendManager>.Inst.RemoveTeam(strUID);
		GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().SetTeamOut(strUID);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}
}

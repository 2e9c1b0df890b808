/// <summary>
/// Invite to a friend's team. Accepting joins the team and opens the team popup for its map;
/// cancelling refuses.
/// </summary>
public class SAUITeamMakeInvite : GUIBase
{
	public UILabel uiLabelDesc;

	public string ownerID { get; set; }
	public int mapID { get; set; }

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			SAFriendManager.S_Data data = GSingletonMono<SAFriendManager>.Inst.FindData(ownerID);
			// The map's text is a format that takes the inviter as {0}. That is the friend's
			// nickname when ownerID is in the friend list, or the raw uid otherwise.
			uiLabelDesc.text = string.Format(Localization.Get(SACSVMap.GetMapNameID(mapID)), null != data ? data.nickName : ownerID);
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP));
		}
		return true;
	}

	public void OnClickOk()
	{
		// The popup hides before the send, so it closes even when the accept cannot be sent and
		// nothing else follows.
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		if (false == GSingletonMono<SAWebSocketManager>.Inst.SendPartyInviteAccept(ownerID))
			return;

		// The team owner and player properties change only after the accept went out, so a failed
		// send leaves the team state as it was.
		GSingletonMono<SAFriendManager>.Inst.teamOwnerID = ownerID;
		GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();

		SAUITeamMakePopup uiPopup = GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>();
		uiPopup.mapID = mapID;
		uiPopup.type = SAUITeamMakePopup.E_TYPE.Team;
		uiPopup.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
	}

	public void OnClickCancel()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<SAWebSocketManager>.Inst.SendPartyInviteReject(ownerID);
	}
}

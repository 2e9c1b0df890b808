/*
 * Shows the team slots a player fills before matching, and starts the team match. Awake builds the
 * slot items once from the item pool; Show resets them, marking slot 0 as the player's own and the
 * rest as empty. An invite takes the first empty slot, and while any slot is inviting, Update
 * grays the match button, which OnClickMatch treats as disabled. OnClickMatch opens the team make
 * popup in search view and asks the websocket for a match, falling back to a Photon join when that
 * request is not sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SAUITeamWait : GUIBase
{
    public UIGrid uiGridTeam;
    public UISprite uiSpriteButton;
    public Transform tmAnchor;
    public Transform tmButton;

    /// <summary>
    /// Slot items in grid order; index 0 is the player's own slot after Show.
    /// </summary>
    private List<SAUITeamMakeItem> m_listTeam = new List<SAUITeamMakeItem>();

    public override void Awake()
    {
        base.Awake();

        _FitPosition();
        // Positions are set once now and again on each resize callback.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

        // Creates maxUser / 2 slots from the largest map of the table (no map is chosen yet at
        // Awake); for example a 6-user map gives 3 slots.
        for (int i = 0, count = GSingleton<SACSVManager>.Inst.map.maxUser / 2; i < count; ++i)
        {
            SAUITeamMakeItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUITeamMakeItem>();
            uiItem.state = SAUITeamMakeItem.E_STATE.Empty;
            uiItem.data = null;
            // Each slot is placed under the grid with an identity local transform, so the grid
            // alone decides its position.
            uiItem.tmCache.parent = uiGridTeam.transform;
            uiItem.tmCache.localPosition = Vector3.zero;
            uiItem.tmCache.localRotation = Quaternion.identity;
            uiItem.tmCache.localScale = Vector3.one;

            uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

            m_listTeam.Add(uiItem);
        }

        // Asks the grid to lay out the new children.
        uiGridTeam.repositionNow = true;
    }

    private void Update()
    {
        // Runs every frame, so it overrides the grayscale that Show sets.
        uiSpriteButton.grayscale = IsInvitingState() ? 1f : 0f;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // Opening the panel makes the local user the team owner.
            GSingletonMono<SAFriendManager>.Inst.teamOwnerID = SAWeb.UID;

            for (int i = 0, count = m_listTeam.Count; i < count; ++i)
            {
                if (i == 0)
                {
                    m_listTeam[i].state = SAUITeamMakeItem.E_STATE.My;
                }
                else
                {
                    m_listTeam[i].state = SAUITeamMakeItem.E_STATE.Empty;
                }

                m_listTeam[i].data = null;
            }

            uiSpriteButton.grayscale = 0f;
        }

        return true;
    }

    /// <summary>
    /// Links uiItem to the first empty slot, copying its uid and data, and marks both as inviting;
    /// returns false when no slot is empty. Because slot 0 is My after Show, invites fill from
    /// index 1.
    /// </summary>
    public bool SetTeamInviteRequest(SAUITeamMakeItem uiItem)
    {
        for (int i = 0, count = m_listTeam.Count; i < count; ++i)
        {
            if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Empty)
            {
                uiItem.uiChildItem = m_listTeam[i];
                uiItem.uiChildItem.uid = uiItem.uid;
                uiItem.uiChildItem.data = uiItem.data;

                uiItem.state = SAUITeamMakeItem.E_STATE.Inviting;
                uiItem.uiChildItem.state = SAUITeamMakeItem.E_STATE.Inviting;
                return true;
            }
        }

        return false;
    }

    public SAUITeamMakeItem GetInvitingUid(string uid)
    {
        for (int i = 0, count = m_listTeam.Count; i < count; ++i)
        {
            // Returns the inviting slot whose uid matches the argument.
            if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Inviting && m_listTeam[i].uid == uid)
            {
                return m_listTeam[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True when any slot is inviting; Update uses it for the match button's grayscale.
    /// </summary>
    public bool IsInvitingState()
    {
        for (int i = 0, count = m_listTeam.Count; i < count; ++i)
        {
            if (m_listTeam[i].state == SAUITeamMakeItem.E_STATE.Inviting)
            {
                return true;
            }
        }

        return false;
    }

    private void _FitPosition()
    {
        // Ratios not listed fall through to the 16:9 positions via default.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x9:
            default:
                tmAnchor.localPosition = new Vector3(640f, 0f, 0f);
                tmButton.localPosition = new Vector3(-199f, -287f, 0f);
                break;
            case SAUIFitManager.E_RATIO._16x10:
                tmAnchor.localPosition = new Vector3(640f, 50f, 0f);
                tmButton.localPosition = new Vector3(-199f, -313f, 0f);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmAnchor.localPosition = new Vector3(640f, 64f, 0f);
                tmButton.localPosition = new Vector3(-199f, -320f, 0f);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmAnchor.localPosition = new Vector3(550f, 0f, 0f);
                tmButton.localPosition = new Vector3(-199f, -287f, 0f);
                break;
        }
    }

    public void OnClickMatch()
    {
        // A grayed button blocks the click only while the panel is shown.
        if (isShow)
        {
            if (Mathf.Approximately(uiSpriteButton.grayscale, 1f))
                return;
        }

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_TEAM_MATCH));

        // The sound plays even when the team make popup is already open and the click stops here.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
        {
            return;
        }

        // The type is set before Show, whose Update may then pick the view again from the map
        // mode.
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().type = SAUITeamMakePopup.E_TYPE.Search;
        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;

        // 팀 정보를 Hashtable 값으로 변경하여 서버에 보냄
        List<string> teamList = GSingletonMono<SAFriendManager>.Inst.GetTeamList();

        // 팀장만 있을 경우 개인 게임
        if (teamList.Count == 1)
            GSingletonMono<SAFriendManager>.Inst.teamOwnerID = string.Empty;

        // 이미 메칭이 진행 중이라면 포톤에 메칭 진행 중이라 요청하여 매칭대기 후 메칭이 완료되면 웹 소켓의 GAME_MATCH가 발생함
        // 팀만 생성 되어있을 경우는 포톤의 GAME_MATCH가 발생함
        uiSpriteButton.grayscale = 1f;

        // When the websocket match request is not sent, shows the wait popup and joins a Photon
        // room with an empty name, the map's maxUser, and the popup's join callback and room
        // properties.
        if (!GSingletonMono<SAWebSocketManager>.Inst.SendGameMatch(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID, teamList.ToArray()))
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

            GSingletonPun<GPhotonManager>.Inst.JoinRoom(string.Empty,
                GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
                GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().OnPhotonJoinCB,
                GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
        }
    }
}

/*
 * Runs the countdown popup shown while a match enters its setting phase, and fades the screen
 * behind it. Each frame it computes the seconds left from the room's enter time and the Photon
 * server timestamp and displays them. Once under one second, it sends the lobby to the
 * room-setting menu. For Antenna maps it first waits until the room's players fit the team count,
 * and leaves the room after ten seconds of overflow. Showing registers OnPhotonJoinCB, which on a
 * successful join starts OnRejoinRoom to wait for room timing and possibly load the loading scene.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;

public class SAUIPopupMatchSettingEnter : GUIBase
{
    public UILabel uiLabelText;

    private float m_fLeftTime;
    private float m_fTimeout;
    private Coroutine m_coroutineReJoin;

    /// <summary>
    /// Both times are treated as milliseconds, so a difference of 4500 gives 4.5 seconds. While
    /// serverTimestamp is 0 the previous value is kept, which right after Show is float.MinValue.
    /// </summary>
    public float leftTime
    {
        get
        {
            int serverTimestamp = GSingletonPun<GPhotonManager>.Inst.serverTimestamp;
            int matchSettingEnterTime = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;

			if (0 != serverTimestamp)
			{
                int dif = matchSettingEnterTime - serverTimestamp;
				m_fLeftTime = dif / 1000.0f;
			}

            return m_fLeftTime;
        }
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

        GSingletonMono<SAUIManager>.Inst.Show<SAUIPopupMatchSettingEnter>(this, IsShow, ePopup, false);

		if (IsShow)
		{
            GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;

			// float.MinValue marks that no server time has been seen yet; _UpdateTime does nothing
			// until leftTime replaces it.
			m_fTimeout = 0.0f;
			m_fLeftTime = float.MinValue;
			
            _UpdateTime();
		}
        else
        {
            _StopCoroutineReJoin();
        }

        return true;
    }

    private void _StopCoroutineReJoin()
    {
        if (null != m_coroutineReJoin)
        {
            StopCoroutine(m_coroutineReJoin);
            m_coroutineReJoin = null;
        }
    }

	private void _UpdateTime()
	{
        // Nothing updates until the local Photon player object exists and its connectting flag is
        // set.
        if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer
        || false == GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connectting)
            return;

		float lefTime = leftTime;
		if (Mathf.Approximately(m_fLeftTime, float.MinValue))
			return;

		// At one second or more the label shows the rounded count; for example, 2.6 seconds shows
		// 3.
		if (1.0f <= lefTime)
        {
            uiLabelText.text = string.Format("{0} {1}", Localization.Get("TEXT_MATCH_SETTING_ENTER"), Mathf.RoundToInt(lefTime));
        }
        else
        {
			uiLabelText.text = string.Format("{0}", Localization.Get("TEXT_MATCH_SETTING_ENTER"));

            // The lobby switch runs only while no rejoin coroutine is active, so a pending rejoin
            // keeps the popup open.
            if (null == m_coroutineReJoin)
            {
                // Without a web server URL, the popup closes and the lobby goes straight to room
                // setting, skipping the map checks.
                if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
                {
                    Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
                    return;
                }

                GSingletonMono<SAPlayManager>.Inst.UpdateTeamIndex();
                SACSVMap.S_Data data = GSingletonMono<SAPlayManager>.Inst.csvMap;

                // Map types other than Blackout and Antenna take no action here, so the popup
                // stays open.
                switch (data.type.value)
                {
                    case SACSVMap.E_TYPE.Blackout:
                        Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
                        break;

                    case SACSVMap.E_TYPE.Antenna:
                        // While the room holds more players than teamCount, frame time accumulates
                        // and team indices are recomputed. Past 10 seconds the client leaves the
                        // room.
                        if (GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length > GSingletonMono<SAPlayManager>.Inst.teamCount)
                        {
                            m_fTimeout += Time.deltaTime;

                            GSingletonMono<SAPlayManager>.Inst.UpdateTeamIndex();
                            if (10.0f < m_fTimeout)
                                GSingletonPun<GPhotonManager>.Inst.LeaveRoom();
                        }
                        else
                        {
                            Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
                        }
                        break;
                }
            }
        }
	}

    void Update()
    {
        _UpdateTime();
    }

	/// <summary>
	/// The callback is ignored during a web disconnect. A join error calls callbackLeaveRoom if one
	/// is set. A successful join stops any earlier rejoin coroutine and starts a new one.
	/// </summary>
	public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
        if (SAWeb.DISCONNECT)
            return;

        if (error)
        {
            if (null != GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom)
                GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom();
        }
		else 
        {
            _StopCoroutineReJoin();
            m_coroutineReJoin = StartCoroutine(OnRejoinRoom());
		}
	}

	/// <summary>
	/// Reads the room state property "RS". In MatchSettingEnter it marks room data as received and
	/// waits for the enter time; in RoomUpdateTime it clears that mark and waits for the room
	/// update timestamp; other states skip the wait. Afterwards, if the enter time has already
	/// passed, the loading scene is loaded when all players are ready or the wait room timer has
	/// run out.
	/// </summary>
	IEnumerator OnRejoinRoom()
	{
		SAProperties.E_ROOM_STATE eRoomState = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS");
		switch (eRoomState)
		{
		    case SAProperties.E_ROOM_STATE.MatchSettingEnter:
				GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
				while (0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
					yield return null;
				break;

		    case SAProperties.E_ROOM_STATE.RoomUpdateTime:
			    GSingletonPun<GPhotonManager>.Inst.recvRoomData = false;
				while (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
					yield return null;
				break;
        }

		// 인원 변경 시간으로 가야 하는데 변경 시간이 끝난 경우 
		if (GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime <= GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
			if (SASceneLoading.isAllPlayerReadyComplete || 0.0f >= GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().leftTime)
				GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");		

        // Wait one frame so the caller has stored the handle before it is cleared.
        yield return null;
        m_coroutineReJoin = null;
	}
}

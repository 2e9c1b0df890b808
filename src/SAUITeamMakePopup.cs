/*
 * Drives the popup shown while a team or match room is being formed. It switches between a team
 * view and a search view, and keeps the player toggles and a countdown label in step with the
 * Photon room. It also handles the Photon create, join and leave callbacks. Show and the per-frame
 * Update read shared state from singletons: the current map row, the room join time and the team
 * list. When the map rules allow, _UpdateMatchSettingEnter broadcasts a setting-enter time, after
 * which the popup hides itself; leaving runs through OnPhotonLeaveRoomCB, which tears down the
 * team.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon;
using System.Collections.Generic;

public class SAUITeamMakePopup : GUIBase
{
    public enum E_TYPE
    {
        Team,
        Search,
        Total,
    }

    /// <summary>
    /// Number of players in the Photon room at which a team-mode map switches this popup from the
    /// team view to the search view; see Update.
    /// </summary>
    private const int SEARCH_STATE_PLAYER_COUNT = 3;

    public UILabel uiLabelModeName;
    public UIToggle[] uiTogglePlayer;
    public GameObject goTeam;
    public GameObject goSearch;
    public TweenAlpha tweenAlpha;
    public TweenPosition tweenPos;
    public UISprite uiSpriteExit;
    public UISprite uiSpriteServerExit;
    public UILabel uiLabelLimitTime;
    public UILocalize uiLocalizeModeName;

    private int m_nMapID;
    private ExitGames.Client.Photon.Hashtable m_roomProperties;

    /// <summary>
    /// Starts at Total so that the first assignment of Team or Search differs from it and activates
    /// one of the two views.
    /// </summary>
    private E_TYPE m_eType = E_TYPE.Total;

    public override bool isShowList
    {
        get { return false; }
    }

    public E_TYPE type
    {
        get { return m_eType; }
        set
        {
            // The views change only when the value changes; assigning Total matches no case and
            // leaves both objects as they were, which is why Show(false) resets to Total so that
            // the next Update applies a view again.
            if (m_eType != value)
            {
                m_eType = value;

                switch (m_eType)
                {
                    case E_TYPE.Team: goTeam.SetActive(true); goSearch.SetActive(false); break;
                    case E_TYPE.Search: goTeam.SetActive(false); goSearch.SetActive(true); break;
                }
            }
        }
    }

    public int mapID
    {
        get { return m_nMapID; }
        set
        {
            if (m_nMapID != value)
            {
                m_nMapID = value;

                // A map ID of 0 is stored but updates neither the localized name nor
                // SAPlayManager.csvMap, so the previous map row stays in use.
                if (m_nMapID != 0)
                {
                    uiLocalizeModeName.setKey = SACSVMap.GetMapNameID(value);
                    // Update, SetPlayerCount and the Photon callbacks read the map mode, type,
                    // join rule and user counts from this shared row.
                    GSingletonMono<SAPlayManager>.Inst.csvMap = GSingleton<SACSVManager>.Inst.map.GetData(value);
                }
            }
        }
    }

    public ExitGames.Client.Photon.Hashtable roomProperties
    {
        get
        {
            // The same table is reused on every read; MapId and Team are overwritten each time,
            // and any other key set on it earlier stays.
            if (m_roomProperties == null)
                m_roomProperties = new ExitGames.Client.Photon.Hashtable();

            m_roomProperties["MapId"] = mapID;

            // Team 정보를 프로퍼티에 추가
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                var teamList = GSingletonMono<SAFriendManager>.Inst.GetTeamList();

                // 팀장만 있을 경우는 변조 방지를 위해서 개인 게임으로 처리
                if (teamList.Count == 1)
                    teamList.Clear();

                // Team is the team uid list as JSON; a lone leader was cleared above, so it is
                // sent as an empty array. Without a web server URL this key is not rewritten, so a
                // value from an earlier read remains in the table.
                m_roomProperties["Team"] = Newtonsoft.Json.JsonConvert.SerializeObject(teamList);
            }

            return m_roomProperties;
        }
    }

    public override void Awake()
    {
        base.Awake();

        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // An invite popup that is still open is cancelled through its own OnClickCancel before
            // this popup appears.
            if (GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().isShow)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakeInvite>().OnClickCancel();
            }

            // Each tween is played forward and then reset to its beginning, so the fade and the
            // slide restart from the start on every show.
            tweenAlpha.PlayForward();
            tweenAlpha.ResetToBeginning();

            tweenPos.PlayForward();
            tweenPos.ResetToBeginning();

            // Clearing grayscale re-enables both exit buttons; OnClickExit and
            // OnClickServerReqExit treat grayscale 1 as a leave already in progress.
            uiSpriteExit.grayscale = 0f;
            uiSpriteServerExit.grayscale = 0f;

            // The countdown label stays hidden until Update has a room join begin time to count
            // from.
            uiLabelLimitTime.gameObject.SetActive(false);

            // Registers OnPhotonLeaveRoomCB as the Photon leave callback each time the popup
            // opens.
            GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;
            uiSpriteExit.gameObject.SetActive(true);

            // Runs Update at once so the view, the toggles and the exit button are set before the
            // first frame.
            Update();
        }
        else
        {
            // Hiding plays both tweens in reverse; OnEndTweenAnimation reacts only to the reverse
            // direction.
            tweenAlpha.PlayReverse();
            tweenAlpha.ResetToBeginning();

            tweenPos.PlayReverse();
            tweenPos.ResetToBeginning();

            type = E_TYPE.Total;
        }

        return true;
    }

    private void Update()
    {
        // Once a websocket room name exists, the exit button is visible only while inside a Photon
        // room.
        if (!string.IsNullOrEmpty(GSingletonMono<SAWebSocketManager>.Inst.roomName))
        {
            uiSpriteExit.gameObject.SetActive(GSingletonPun<GPhotonManager>.Inst.inRoom);
        }

        // Team-mode maps show the team view until the room holds SEARCH_STATE_PLAYER_COUNT (3)
        // players, then the search view. Below that count, a rejoin keeps the current view. Every
        // other mode shows the search view.
        if (GSingletonMono<SAPlayManager>.Inst.csvMap.mode.value == SACSVMap.E_MODE.Team)
        {
            if (GSingletonPun<GPhotonManager>.Inst.inRoom &&
                SEARCH_STATE_PLAYER_COUNT <= GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length)
            {
                type = E_TYPE.Search;
            }
            else if (GSingletonPun<GPhotonManager>.Inst.isRejoinRoom == false)
            {
                type = E_TYPE.Team;
            }
        }
        else
        {
            type = E_TYPE.Search;
        }

        if (GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            // With no join begin time recorded yet, broadcasts the current server timestamp as
            // event 1; AddToRoomCacheGlobal keeps it in the room cache, so players who join later
            // also receive it.
            if (GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime == 0)
            {
                GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent(1,
                    GSingletonPun<GPhotonManager>.Inst.serverTimestamp.ToString(),
                    EventCaching.AddToRoomCacheGlobal);
            }
            else
            {
                // Uses the larger of the team size and the room size; for example, a team of 2 in
                // a room of 4 turns on 4 toggles.
                int playerCount = Mathf.Max(GSingletonMono<SAFriendManager>.Inst.teamCount, GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length);
                // Elapsed seconds since the room join began. Both timestamps are in milliseconds,
                // so 72300 - 60000 = 12300 gives 12.3.
                float roomJoinTime = (GSingletonPun<GPhotonManager>.Inst.serverTimestamp - GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime) / 1000f;
                float timeLimit = 0f;

                SetPlayerCount(playerCount);

                // Only Blackout and Antenna maps get a time limit; other types keep 0, so the
                // label ends up showing (0).
                switch (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                {
                    case SACSVMap.E_TYPE.Blackout:
                        // Blackout allows the search time limit plus the extension time.
                        timeLimit = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SEARCH_TIME_LIMIT) +
                                    GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SEARCH_EXTEND_TIME);

                        // After matching completes, a JoinWait map with at least minUser players
                        // in the room starts the match-setting step; the guard in
                        // _UpdateMatchSettingEnter stops repeats on later frames.
                        if (GSingletonMono<SAPlayManager>.Inst.matchingComlete)
                        {
                            if (GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait)
                            {
                                if (GSingletonMono<SAPlayManager>.Inst.csvMap.minUser.value <= GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length)
                                {
                                    _UpdateMatchSettingEnter();
                                }
                            }
                        }
                        break;

                    case SACSVMap.E_TYPE.Antenna:
                        timeLimit = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_SEARCH_TIME_LIMIT);

                        // Same start rule as Blackout, but with the plain match search limit.
                        if (GSingletonMono<SAPlayManager>.Inst.matchingComlete)
                        {
                            if (GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait)
                            {
                                if (GSingletonMono<SAPlayManager>.Inst.csvMap.minUser.value <= GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length)
                                {
                                    _UpdateMatchSettingEnter();
                                }
                            }
                        }
                        break;
                }

                float limitTime = timeLimit - roomJoinTime;

                // Remaining seconds, rounded to the nearest second and clamped at 0. A 60 second
                // limit with 12.3 elapsed gives 47.7, and (int)48.2 shows (48).
                uiLabelLimitTime.text = string.Format("({0})", Mathf.Max(0, (int)(limitTime + 0.5f)));
                uiLabelLimitTime.gameObject.SetActive(true);

                // Once a setting-enter time is known, the popup hides itself.
                if (GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime != 0)
                {
                    Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                }
            }
        }
        else if (GSingletonPun<GPhotonManager>.Inst.isRejoinRoom == false)
        {
            // Outside a room and not rejoining, the toggles reflect only the team size.
            SetPlayerCount(GSingletonMono<SAFriendManager>.Inst.teamCount);
        }
    }

    /// <summary>
    /// Turns on the first count toggles, never fewer than the team size; for example, count 3 with
    /// 5 toggles turns on indexes 0 to 2. Inside a room it may also start the match-setting step.
    /// </summary>
    public void SetPlayerCount(int count)
    {
        count = Mathf.Max(count, GSingletonMono<SAFriendManager>.Inst.teamCount);

        for (int i = 0; i < uiTogglePlayer.Length; ++i)
        {
            if (i < count)
                uiTogglePlayer[i].value = true;
            else
                uiTogglePlayer[i].value = false;
        }

        if (GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            // With a web server, only Join maps, or JoinWait maps whose count has reached maxUser,
            // go on. For example, a JoinWait map with maxUser 6 returns at count 4 and continues
            // at 6. Without a web server every map continues.
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                //정규 맵의 경우는 요청사한에서 이미 검증함
                if (GSingletonMono<SAPlayManager>.Inst.csvMap.join.value != SACSVMap.E_JOIN.Join && 
                    (GSingletonMono<SAPlayManager>.Inst.csvMap.join.value != SACSVMap.E_JOIN.JoinWait ||
                    GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value > count))
                    return;
            }

            _UpdateMatchSettingEnter();
        }
    }

    /// <summary>
    /// Returns when a setting-enter time is already recorded or when the server timestamp is still
    /// 0, so repeated calls from Update send nothing more.
    /// </summary>
    private void _UpdateMatchSettingEnter()
    {
        if ((GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime != 0) ||
            GSingletonPun<GPhotonManager>.Inst.serverTimestamp == 0)
            return;

        // Map types other than Blackout and Antenna send a timestamp of 0.
        int timeStamp = 0;

        switch (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
        {
            case SACSVMap.E_TYPE.Blackout:
                // Deadline in server milliseconds. The cast binds before the multiplication, so a
                // fractional setting is cut to whole seconds: 5.7 with timestamp 100000 gives
                // 105000.
                timeStamp = GSingletonPun<GPhotonManager>.Inst.serverTimestamp +
                    (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_SETTING_ENTER_TIME) * 1000;
                break;

            case SACSVMap.E_TYPE.Antenna:
                timeStamp = GSingletonPun<GPhotonManager>.Inst.serverTimestamp +
                    (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.MATCH_TIME_SETTING_ENTER_WAIT) * 1000;
                break;
        }

        // Broadcasts the deadline as event 2, cached for later joiners, and marks the room state
        // RS as MatchSettingEnter only when the send succeeds.
        if (GSingletonPun<GPhotonManager>.Inst.SendRaiseEvent(2, timeStamp.ToString(),
                EventCaching.AddToRoomCacheGlobal))
        {
            GSingletonPun<GPhotonManager>.Inst.SetRoomProperties("RS", SAProperties.E_ROOM_STATE.MatchSettingEnter, false);
        }
    }

    public void OnClickExit()
    {
        // Ignored when Photon is not connected, or when the exit button was already grayed by an
        // earlier tap.
        if (!GSingletonPun<GPhotonManager>.Inst.connected)
            return;

        if (Mathf.Approximately(uiSpriteExit.grayscale, 1f))
            return;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));

        // If LeaveRoom reports failure, the leave cleanup runs directly; otherwise the button
        // stays grayed until the leave callback arrives.
        if (!GSingletonPun<GPhotonManager>.Inst.LeaveRoom())
        {
            OnPhotonLeaveRoomCB();
        }
        else
        {
            uiSpriteExit.grayscale = 1f;
        }

        GSingletonPun<GPhotonManager>.Inst.StopCoroutineCreateRoom();
        GSingletonPun<GPhotonManager>.Inst.StopCoroutineJoinRoom();
    }

    public void OnClickServerReqExit()
    {
        if (Mathf.Approximately(uiSpriteServerExit.grayscale, 1f))
            return;

        // Graying the server exit button first makes repeated taps return early; the normal exit
        // path then runs with its own button check.
        uiSpriteServerExit.grayscale = 1f;

        OnClickExit();
    }

    public void OnEndTweenAnimation()
    {
        // Only the end of a reverse play, started by hiding or by OnPhotonLeaveRoomCB, hides the
        // popup.
        if (tweenPos.direction == AnimationOrTween.Direction.Reverse)
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }

    /// <summary>
    /// Callback for room creation. With a web server, the one error code checked here falls back to
    /// joining the websocket room by name with this popup's room properties. Other errors show a
    /// toast and run the leave cleanup, and errors without a web server are ignored. On success the
    /// map comes from the room's MapId property, the popup is shown if hidden, the wait popup
    /// closes, and the player's network object is spawned.
    /// </summary>
    public void OnPhotonCreateCB(bool error, object[] codeAndMsg)
    {
        // 에러일 경우...
        if (error)
        {
            // 웹 연동일 경우...
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                // 게임메칭 방 생성이 실패했을 경우...
                if (codeAndMsg != null && (short)codeAndMsg[0] == 32766)
                {
                    GSingletonPun<GPhotonManager>.Inst.JoinRoom(
                        GSingletonMono<SAWebSocketManager>.Inst.roomName,
                        GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
                        OnPhotonJoinCB,
                        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
                }
                else
                {
                    if (SAConfig.DEV && codeAndMsg != null)
                        GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("방 생성에 실패하였습니다. error={0}", codeAndMsg));

                    GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("방 생성에 실패하였습니다.");
                    OnPhotonLeaveRoomCB();
                }
            }
        }
        else
        {
            mapID = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId");

            if (isShow == false)
            {
                Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            }

            SAActon.Log(SAActon.E_TYPE.JoinRoom);

            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/Player/PhotonObject");
        }
    }

    /// <summary>
    /// Callback for joins, and also for the retry join and the fallback create started below, so it
    /// handles their results too. With a web server, the two codes checked retry the same named
    /// join. Without one, the code checked creates a room with an empty name and the map's limit
    /// time. Other errors show a toast and run the leave cleanup; success follows the same steps as
    /// OnPhotonCreateCB.
    /// </summary>
    public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
    {

        // 에러일 경우...
        if (error)
        {
            // 웹 연동일 경우...
            if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            {
                // 비밀번호가 틀렸을 경우....
                if (codeAndMsg != null &&
                    ((short)codeAndMsg[0] == 32758 ||
                    (short)codeAndMsg[0] == 32748)) // 흑백전처럼 이미 누군가가 방을 만들었다면!?
                {
                    GSingletonPun<GPhotonManager>.Inst.JoinRoom(
                        GSingletonMono<SAWebSocketManager>.Inst.roomName,
                        GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
                        OnPhotonJoinCB,
                        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties);
                }
                else
                {
                    if (SAConfig.DEV && codeAndMsg != null)
                        GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("방 생성에 실패하였습니다. error={0}", codeAndMsg));

                    GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("방 생성에 실패하였습니다.");
                    OnPhotonLeaveRoomCB();
                }
            }
            else
            {
                // 소켓 매칭에서 방이 존재하지 않을 경우.... 
                if (codeAndMsg != null &&
                    (short)codeAndMsg[0] == 32760)
                {
                    GSingletonPun<GPhotonManager>.Inst.CreateRoom(
                        string.Empty,
                        GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value,
                        OnPhotonJoinCB,
                        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().roomProperties,
                        true, // 소켓 매칭의 경우도 비밀번호를 사용토록하여 서버에 요청할때 방이 없을 경우 false return 시킴
                        GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value);
                }
                else
                {
                    if (SAConfig.DEV && codeAndMsg != null)
                        GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("방 생성에 실패하였습니다. error={0}", codeAndMsg));

                    GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("방 생성에 실패하였습니다.");
                    OnPhotonLeaveRoomCB();
                }
            }
        }
        else
        {
            mapID = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<int>("MapId");

            if (isShow == false)
            {
                Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            }

            SAActon.Log(SAActon.E_TYPE.JoinRoom);

            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
            GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/Player/PhotonObject");
        }
    }

    public void OnPhotonLeaveRoomCB()
    {
        // Returns without any cleanup while the web is disconnected or while Photon rejoin is
        // enabled, leaving the team and room state untouched.
        if (SAWeb.DISCONNECT)
            return;

        if (GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
            return;

        if (!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            // Only a team of more than one member sends the party-out message with the team list.
            List<string> listUid = GSingletonMono<SAFriendManager>.Inst.GetTeamList();

            // 팀장이 아닌 팀원이어야 파티 탈퇴 한다..
            if (1 < listUid.Count)
            {
                listUid.Remove(SAWeb.UID);
                GSingletonMono<SAWebSocketManager>.Inst.SendPartyOut(GSingletonMono<SAFriendManager>.Inst.GetTeamList().ToArray()); 
            }
        }

        // The team is destroyed only after the team list above has been read for the web message.
        GSingletonMono<SAFriendManager>.Inst.DestroyTeam();

        GSingletonMono<SAPlayManager>.Inst.ResetRoomTime();

        // Reversing the tweens leads OnEndTweenAnimation to hide the popup when they finish.
        tweenAlpha.PlayReverse();
        tweenPos.PlayReverse();

        // A lobby left on the room setting menu returns to the main lobby menu.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu == SAUISceneLobby.E_MENU.SettingRoom)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }
}

/*
 * Runs the team match result screen. On show it fills the red and blue player grids, picks the
 * win, lose or draw banner and the reward box state, and docks the shared star box UI. Reward
 * processing happens in Update only after the result acknowledgement is stored through the
 * recvData setter. On that frame it adds the awarded box and spawns its model, adds win points,
 * updates the daily box, and plays the like animation from the local player's row toward the star
 * box icon. It then clears the data so the processing runs once. sendData and dailyBoxPoint build
 * the outgoing result payload and the daily box score from the same kill and like counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIPlayResultTeam : GUIBase
{
    /// <summary>
    /// Each read builds a new dictionary. When myPlayer is null the counters are read for index 0.
    /// Rank and Gold are always sent as 0, and UserId and TargetUid both carry SAWeb.UID.
    /// </summary>
    public System.Collections.Generic.Dictionary<string, object> sendData
    {
        get
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            int killCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, (null != GSingletonMono<SAPlayManager>.Inst.myPlayer) ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);
            int inputLikeCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, (null != GSingletonMono<SAPlayManager>.Inst.myPlayer) ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);

            data["UserId"] = SAWeb.UID;                                                                     // 사용자 ID
            data["TargetUid"] = SAWeb.UID;                                                                  // 대상 UID
            data["GameId"] = GSingletonPun<GPhotonManager>.Inst.roomName;                                   // 게임 ID
            data["Rank"] = 0;                                                                               // 순위
            data["Victory"] = (int)GSingletonMono<SAPlayManager>.Inst.GetWinResuit();                       // 승/패
            data["Kill"] = killCount;                                                                       // 킬 수
            data["Like"] = inputLikeCount;                                                                  // 입력한 좋아요 수
            data["BlueLike"] = GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.blue);             // 블루팀 좋아요
            data["RedPLijke"] = GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.red);             // 레드팀 좋아요
            data["Gold"] = 0;                                                                               // 획득한 골드             
            
            return data;
        }
    }

    /// <summary>
    /// The base score is kills times the DAILY_BOX_KILL_GAUGE value (truncated to int) plus the
    /// likes entered. On a win or a loss it is multiplied by the matching config value and rounded
    /// half up; any other result keeps the base score. Example: 3 kills, gauge 10 and 4 likes give
    /// 34; with a win value of 1.5 this becomes (int)(51 + 0.5) = 51.
    /// </summary>
    public int dailyBoxPoint
    {
        get
        {
            int killCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, (null != GSingletonMono<SAPlayManager>.Inst.myPlayer) ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);
            int inputLikeCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, (null != GSingletonMono<SAPlayManager>.Inst.myPlayer) ? GSingletonMono<SAPlayManager>.Inst.myPlayer.index : 0);

            int score = (killCount * (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_KILL_GAUGE)) + inputLikeCount;
            switch (GSingletonMono<SAPlayManager>.Inst.GetWinResuit())
            {
                case SAPlayManager.E_RESULT.Win:
                    score = (int)((score * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_WIN_GAUGE_PERCENT)) + 0.5f);
                    break;
                case SAPlayManager.E_RESULT.Lose:
                    score = (int)((score * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_LOSE_GAUGE_PERCENT)) + 0.5f);
                    break;
            }

            return score;
        }
    }

    /// <summary>
    /// Write-only. Storing a value makes the next Update apply the rewards, and Update then sets
    /// the field back to null.
    /// </summary>
    public WS.InGameResult.Ack recvData
    {
        set { m_recvData = value; }
    }

    public GameObject goWin;
    public GameObject goLose;
    public GameObject goDraw;
    public UIGrid uiGridRed;
    public UIGrid uiGridBlue;
    public UILabel uiLabelRestartTime;
    public Transform[] tmRestartPlayer;                                             // 재시작 플레이어 리스트
    public Transform[] tmRestartTeam;                                               // 재시작 팀
    public Transform[] tmRestartReady;                                              // 재시작 준비 유무
    public Transform tmStarBox;                                                     // 일일 보상 상자
    public Transform tmButtonRestart;                                               // 다시하기 버튼 트랜스폼
    public GameObject goRestartButton;                                              // 다시하기 버튼 오브젝트
    public UISprite uiSpriteRestartButton;                                          // 다시하기 버튼 스프라이트    
    public Transform tmRewardBoxAnchor;                                             // 보상 박스 트랜스폼
    public GameObject goRewardBoxEmpty;                                             // 보상 박스 비어있음
    public GameObject goRewardBoxFull;                                              // 보상 박스 가득 참
    public GameObject goRewardBoxBox;                                               // 보상 박스 오픈화면으로 가기전 상자 모형
    public Transform tmRewardBoxPos;                                                // 보상 박스 포지션
    public UILabel uiLabelRewardBoxTime;                                            // 보상 박스 보상 시간

    public GameObject goWinPoint;                                                   // WinPoint의 루트 오브젝트
    public UILabel uiLabelWinPoint;                                                 // WinPoint 텍스트 루트

    /// <summary>
    /// These lists hold the pooled rows currently shown for each team; _UpdateList hides and clears
    /// them before refilling.
    /// </summary>
    private List<SAUIPlayResultTeamItem> m_listItemRed = new List<SAUIPlayResultTeamItem>();
    private List<SAUIPlayResultTeamItem> m_listItemBlue = new List<SAUIPlayResultTeamItem>();
    /// <summary>
    /// Set by _UpdateList to the list GetTeamList returned for the local player's team; Update
    /// walks it every frame.
    /// </summary>
    private List<int> m_listMyTeam;                                                 // 내 팀 리스트

    /// <summary>
    /// Box model taken from SAPlayManager's pool in Update. Hiding the screen returns it to the
    /// pool under SAPlayManager's transform.
    /// </summary>
    private SAObjectBoxUI m_objBoxUI;
    private SAUIPlayResultTeamItem m_uiMyItem;                                      // 좋아요 애니메이션 스폰 위치를 찾기 위함
    private SAUIGetItemFX m_uiGetItemFX;                                            // 좋아요 애니메이션
    private WS.InGameResult.Ack m_recvData;                                         // 웹 서버로 부터 받은 데이터

    /// <summary>
    /// Anchors are placed once here and again each time SAUIFitManager raises callbackResize.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        _FitPosition();

        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }

    public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // Rebuilding both grids also sets m_uiMyItem and m_listMyTeam, which Update relies on
            // when the acknowledgement arrives.
            _UpdateList(PunTeams.Team.red, m_listItemRed, uiGridRed);
            _UpdateList(PunTeams.Team.blue, m_listItemBlue, uiGridBlue);
                       
            // The reward time label and the restart button stay hidden until later code turns them
            // on; Update shows the time label only when a box is granted.
            uiLabelRestartTime.gameObject.SetActive(false);
            uiLabelRewardBoxTime.gameObject.SetActive(false);
            tmButtonRestart.gameObject.SetActive(false);

            goWinPoint.SetActive(false);

            switch (GSingletonMono<SAPlayManager>.Inst.GetWinResuit())
            {
                case SAPlayManager.E_RESULT.Win:
                    goWin.SetActive(true);
                    goLose.SetActive(false);
                    goDraw.SetActive(false);

                    // On a win the box area shows the full state when the box slots are full, the
                    // empty state during a tutorial, and the closed box model otherwise. The
                    // full-slot check comes first, so it takes precedence even in a tutorial.
                    if (GSingletonMono<SAUserManager>.Inst.IsFullBoxSlot())
                    {
                        goRewardBoxEmpty.SetActive(false);
                        goRewardBoxBox.SetActive(false);
                        goRewardBoxFull.SetActive(true);
                    }
                    else if (GSingletonMono<SATutorialManager>.Inst.isPlay)
                    {
                        goRewardBoxEmpty.SetActive(true);
                        goRewardBoxBox.SetActive(false);
                        goRewardBoxFull.SetActive(false);
                    }
                    else
                    {
                        goRewardBoxEmpty.SetActive(false);
                        goRewardBoxBox.SetActive(true);
                        goRewardBoxFull.SetActive(false);
                    }
                   
                    break;

                case SAPlayManager.E_RESULT.Lose:
                    goWin.SetActive(false);
                    goLose.SetActive(true);
                    goDraw.SetActive(false);

                    goRewardBoxEmpty.SetActive(false);
                    goRewardBoxBox.SetActive(false);
                    goRewardBoxFull.SetActive(false);
                    break;

                default:
                    goWin.SetActive(false);
                    goLose.SetActive(false);
                    goDraw.SetActive(true);

                    goRewardBoxEmpty.SetActive(false);
                    goRewardBoxBox.SetActive(false);
                    goRewardBoxFull.SetActive(false);
                    break;
            }

            // The shared star box UI is reparented under tmStarBox, and its button collider is
            // disabled so it cannot be clicked from this screen.
            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().parent = tmStarBox;
            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().colliderButton.enabled = false;
            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }
        else
        {
            // Hiding returns the box model to the pool, hides any running like animation, and
            // resets the restart button's grayscale to 0.
            if (null != m_objBoxUI)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_objBoxUI = null;
            }

            if (null != m_uiGetItemFX)
            {
                m_uiGetItemFX.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiGetItemFX = null;
            }

            uiSpriteRestartButton.grayscale = 0.0f;
        }

        return true;
    }

    void Update()
    {     
        int friendCount = 0;       
        int count = 0;

        // Counts the teammates that have a Photon player object, and among them the ones
        // SAFriendManager reports as team members.
        if (null != m_listMyTeam)
        {
            for (int i = 0, max = m_listMyTeam.Count; i < max; ++i)
            {
                GPhotonObject objPlayer = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(m_listMyTeam[i]);
                if (null != objPlayer)
                {
                    if (GSingletonMono<SAFriendManager>.Inst.IsTeam(objPlayer.player.UserId))
                        ++friendCount;

                    ++count;
                }
            }
        }


        // This block runs only on a frame after recvData was set, and it clears the field at the
        // end, so each acknowledgement is applied once.
        if (null != m_recvData)
        {
            // A box is granted only when the server gave a slot other than -1 and a positive
            // arena. It is then recorded in SAUserManager, the mode-select slot is refreshed, and
            // its leftTime is shown as text.
            if (-1 != m_recvData.Slot && 0 < m_recvData.Box.Arena)
            {
                SACSVBoxInfo.S_Data csvData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_recvData.Box.Grade);
                // IsUse arrives as an int, and only 1 counts as true; Tm is parsed by
                // GValueParse.DateParse.
                SAUserManager.S_Box box = GSingletonMono<SAUserManager>.Inst.AddBox(m_recvData.Slot, m_recvData.Box.Arena, m_recvData.Box.Grade, (1 == m_recvData.Box.IsUse) ? true : false, GValueParse.DateParse(m_recvData.Box.Tm));
                GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(m_recvData.Slot);

                // The pooled model takes the anchor's layer and gets an identity local transform
                // before its Spawn action starts.
                if (null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(csvData.prefab.value, true, tmRewardBoxPos)))
                {
                    GLayer.SetLayer(m_objBoxUI.gameObject, tmRewardBoxPos.gameObject.layer);

                    m_objBoxUI.tmCache.localPosition = Vector3.zero;
                    m_objBoxUI.tmCache.localRotation = Quaternion.identity;
                    m_objBoxUI.tmCache.localScale = Vector3.one;
                    m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
                }

                uiLabelRewardBoxTime.text = SAConfig.TimeToString(box.leftTime);
                uiLabelRewardBoxTime.gameObject.SetActive(true);
            }

            // Win points are added to the stored total. The daily box count is passed directly to
            // UpdateDailyBox and to the star box animation amount.
            GSingletonMono<SAUserManager>.Inst.winPoint += m_recvData.WinPoint;
            GSingletonMono<SAUserManager>.Inst.UpdateDailyBox(m_recvData.DailyBoxCnt);
            GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().aniAmount = m_recvData.DailyBoxCnt;
           
            // The like animation plays only when the daily box reward is not yet taken and the
            // server reported a positive count. It starts from the local player's row highlight,
            // so it needs m_uiMyItem from the last Show. It ends at the star box like icon, and
            // the star box counter takes its delay and duration from the effect's start and end
            // times.
            if (false == GSingletonMono<SAUserManager>.Inst.dailyBox.isReward
            && 0 < m_recvData.DailyBoxCnt)
            {
                m_uiGetItemFX = GSingletonMono<GUIManager>.Inst.GetPool<SAUIGetItemFX>(GUIBase.E_SHOW_TYPE.Default);
                m_uiGetItemFX.prefab = "Prefabs/Item/item_like_ui";
                m_uiGetItemFX.count = m_recvData.DailyBoxCnt;
                m_uiGetItemFX.tmStart = m_uiMyItem.goSelect.transform;
                m_uiGetItemFX.tmTarget = GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiSpriteLikeIcon.cachedTransform;
                GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiValueAniAmount.startDelay = m_uiGetItemFX.startTime;
                GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().uiValueAniAmount.duration = m_uiGetItemFX.endTime;
                m_uiGetItemFX.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            }

            m_recvData = null;
        }
    }

    /// <summary>
    /// Hides any previous rows, then takes one pooled row for each team member that
    /// FindObjectPlayer resolves. IDs that do not resolve are skipped, so the grid can hold fewer
    /// rows than the team list. Each row gets an identity local transform under the grid before
    /// Reposition lays the rows out.
    /// </summary>
    private void _UpdateList(PunTeams.Team team, List<SAUIPlayResultTeamItem> listItem, UIGrid uiGrid)
    {
        if (0 < listItem.Count)
        {
            for (int i = 0, max = listItem.Count; i < max; ++i)
                listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

            listItem.Clear();
        }

        List<int> teamList = GSingletonMono<SAPlayManager>.Inst.GetTeamList(team);
        for (int i = 0, max = teamList.Count; i < max; ++i)
        {
            SAObjectPlayer objData = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(teamList[i]);
            if (null != objData)
            {
                SAUIPlayResultTeamItem ui = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayResultTeamItem>(GUIBase.E_SHOW_TYPE.Default);
                // The local player's row is highlighted and kept in m_uiMyItem as the start point
                // for the like animation.
                if (objData == GSingletonMono<SAPlayManager>.Inst.myPlayer)
                {
                    ui.SetData(objData, true);
                    m_uiMyItem = ui;
                }
                else
                    ui.SetData(objData, false);

                ui.name = objData.nickName;
                ui.tmCache.parent = uiGrid.transform;
                ui.tmCache.localPosition = Vector3.zero;
                ui.tmCache.localRotation = Quaternion.identity;
                ui.tmCache.localScale = Vector3.one;
                ui.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

                listItem.Add(ui);
            }
        }

        uiGrid.Reposition();


        // Only the local player's team list is kept, so Update counts only that team.
        if (team == GSingletonMono<SAPlayManager>.Inst.myPlayer.team)
            m_listMyTeam = teamList;
    }

    /// <summary>
    /// All three anchors share one y value chosen by screen ratio, each with a fixed x. For
    /// example, the _4x3 ratio puts them at y -330, and any ratio not listed uses -273.
    /// </summary>
    private void _FitPosition()
    {
        float y = 0.0f;
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10: y = -290.0f; break;
            case SAUIFitManager.E_RATIO._18x9: y = -278.0f; break;
            case SAUIFitManager.E_RATIO._4x3: y = -330.0f; break;            
            case SAUIFitManager.E_RATIO._IPhoneX: y = -277.0f; break;            
            default: y = -273.0f; break;
        }

        tmStarBox.localPosition = new Vector3(-453.0f, y, 0.0f);
        tmRewardBoxAnchor.localPosition = new Vector3(-265.0f, y, 0.0f);
        tmButtonRestart.localPosition = new Vector3(90.0f, y, 0.0f);
    }

    /// <summary>
    /// Returns early unless the client is in a room, has its own player object, and has received
    /// room data.
    /// </summary>
    public void OnClickRestart()
    {
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
            return;

        if (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
            return;
    }
}

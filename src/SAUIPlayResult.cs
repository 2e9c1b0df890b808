/*
 * Shows the end-of-match screen: when opened, it takes the local player's model from the play
 * manager's pool and places it under tmChar. It plays a win, lose or draw pose with a random voice
 * line and a system sound, then opens the mode panel under this window. Blackout maps get
 * SAUIPlayResultBattleSchool; Antenna and Practice maps get SAUIPlayResultTeam. Each frame, Update
 * ticks the model's animators by hand while time is paused. Once per match it builds the report
 * from the mode panel's sendData and sends it by Photon web RPC, or builds a local acknowledgement
 * (in the tutorial, or when sending fails) and passes it back through recvData. Hiding closes both
 * mode panels and returns the model to the pool.
 */
using System;
using System.Collections.Generic;

public class SAUIPlayResult : GUIBase
{
    // 콤포넌트
    public UnityEngine.Transform tmChar;            //!< 캐릭터 출력 위치
    public UnityEngine.Transform tmButtonExit;

    /// <summary>
    /// Pooled model shown on the result; null when none was spawned or after _ReleaseChar, and
    /// Update skips its manual animation while it is null.
    /// </summary>
    private SAObjectPlayer m_objChar;
    /// <summary>
    /// Sound returned for the voice line most recently started by Show.
    /// </summary>
    private GSound m_soundVoice;

    /// <summary>
    /// Routes to the mode panel's report by map type; any map type other than Blackout, Antenna or
    /// Practice yields null.
    /// </summary>
    private Dictionary<string, object> sendData
    {
        get
        {
            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            switch (csvMap.type.value)
            {
                case SACSVMap.E_TYPE.Blackout:
                    return GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().sendData;
                case SACSVMap.E_TYPE.Antenna:
                case SACSVMap.E_TYPE.Practice:
                    return GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().sendData;
            }
            return null;
        }
    }

    /// <summary>
    /// Closes the wait popup that Update opened before sending, then hands the acknowledgement to
    /// the panel for the current map type; other map types only close the popup.
    /// </summary>
    public WS.InGameResult.Ack recvData
    {
        set
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total);

            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            switch (csvMap.type.value)
            {
                case SACSVMap.E_TYPE.Blackout:
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().recvData = value;
                    break;
                case SACSVMap.E_TYPE.Antenna:
                case SACSVMap.E_TYPE.Practice:
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().recvData = value;
                    break;
            }
        }
    }

    // GUIBase 재정의
    public override void Awake()
    {
        base.Awake();

        // Applied once now and again on every resize callback, so the exit button follows aspect
        // ratio changes.
        _FitPosition();

        SAUIFitManager fit = GSingletonMono<SAUIFitManager>.Inst;
        fit.callbackResize += _FitPosition;
    }

    // GUIBase 재정의
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // If the base class refuses the change, nothing below runs and the caller gets false.
        if (!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        // 이전에 활성화된 UI를 숨긴다.
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().Show(false, E_POPUP_TYPE.Total);
        // The screen fade follows IsShow, so it is raised and lowered together with this window.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

        GSingletonMono<SAUIManager>.Inst.Show(this, IsShow, ePopup, true);

        if (IsShow == true)
        {
            string strPrefab = string.Empty;
            // Costume id 0 means no costume is worn, so the base character prefab is used; any
            // other id uses the costume's prefab.
            if (0 == GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostume.id.value)
            {
                strPrefab = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.prefab.value;
            }
            else
            {
                strPrefab = GSingletonMono<SAPlayManager>.Inst.myPlayer.csvCostume.prefab.value;
            }

            // If the pool returns null, no pose or sound plays, but the mode panel below is still
            // opened.
            if (null != (m_objChar = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>(strPrefab, true, tmChar)))
            {
                // 결과 캐릭터 출력 처리
                m_objChar.enabled = false;
                m_objChar.visible = true;
                m_objChar.visibleRenderer = true;
                // Pooled objects may keep an old transform, so the model is reset to tmChar's
                // origin with unit scale.
                m_objChar.tmCache.localPosition = UnityEngine.Vector3.zero;
                m_objChar.tmCache.localRotation = UnityEngine.Quaternion.identity;
                m_objChar.tmCache.localScale = UnityEngine.Vector3.one;

                m_objChar.LoadWeapon(-1);
                // The model and, in a separate call, its bullet object are moved to tmChar's layer
                // so they draw with this UI.
                GLayer.SetLayer(m_objChar.gameObject, tmChar.gameObject.layer);

                if (null != m_objChar.objWeaponBullet)
                {
                    GLayer.SetLayer(m_objChar.objWeaponBullet.gameObject, tmChar.gameObject.layer);
                }

                // 의상 강화 레벨 처리
                if (null != m_objChar.goCostumeDeco)
                {
                    // The costume decoration is shown only when the costume level is 0 or above.
                    m_objChar.goCostumeDeco.SetActive(0 <= m_objChar.csvCostumeLevel.level.value);
                }

                // 결과에 따른 캐릭터 애니메이션
                switch (GSingletonMono<SAPlayManager>.Inst.GetWinResuit())
                {
                    // Random.Range with int bounds excludes the upper bound: with three win
                    // voices, nRnd is 0, 1 or 2. An empty list skips the voice, but the win sound
                    // still plays.
                    case SAPlayManager.E_RESULT.Win:
                        {
                            m_objChar.animator.SetTrigger("Win");

                            // 음성 파일 설정
                            SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
                            if (0 < csvVoice.win.Length)
                            {
                                int nRnd = UnityEngine.Random.Range(0, csvVoice.win.Length);
                                m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvVoice.win[nRnd].value, false, null);
                            }

                            // 효과음
                            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_WIN), false, null);
                        }
                        break;
                    // Same pattern as Win, using the lose voice list and the lose system sound.
                    case SAPlayManager.E_RESULT.Lose:
                        {
                            m_objChar.animator.SetTrigger("Lose");

                            // 음성 파일 설정
                            SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
                            if (0 < csvVoice.lose.Length)
                            {
                                int nRnd = UnityEngine.Random.Range(0, csvVoice.lose.Length);
                                m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvVoice.lose[nRnd].value, false, null);
                            }

                            // 효과음
                            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_LOSE), false, null);
                        }
                        break;
                    // In Blackout, the draw pose depends on death rank; other map types only play
                    // the draw sound and set no animation trigger.
                    case SAPlayManager.E_RESULT.Draw:
                        {
                            // 무승부
                            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
                            if(csvMap.type.value == SACSVMap.E_TYPE.Blackout)
                            {
                                // 배틀 스쿨
                                SAData.S_DeathTime deathTime = GSingletonMono<SAPlayManager>.Inst.FindDeathTimestamp(GSingletonMono<SAPlayManager>.Inst.myPlayer.index);
                                // A player with no death record never died, so they count as rank
                                // 1.
                                int nDeathRank = deathTime == null ? 1 : deathTime.rank;
                                // Example with 4 players: rank 1 gets the win pose, rank 4 (equal
                                // to the player count) gets the lose pose, and ranks 2 or 3 get
                                // the select pose keyed by the user's character id.
                                if (1 == nDeathRank)
                                {
                                    // 승리
                                    m_objChar.animator.SetTrigger("Win");

                                    // 음성 파일 설정
                                    SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
                                    if (0 < csvVoice.win.Length)
                                    {
                                        int nRnd = UnityEngine.Random.Range(0, csvVoice.win.Length);
                                        m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvVoice.win[nRnd].value, false, null);
                                    }
                                }
                                else if (GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count == nDeathRank)
                                {
                                    // 패배
                                    m_objChar.animator.SetTrigger("Lose");

                                    // 음성 파일 설정
                                    SACSVCharacterVoice.S_Data csvVoice = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
                                    if (0 < csvVoice.lose.Length)
                                    {
                                        int nRnd = UnityEngine.Random.Range(0, csvVoice.lose.Length);
                                        m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(csvVoice.lose[nRnd].value, false, null);
                                    }
                                }
                                else
                                {
                                    // 무승부
                                    m_objChar.animator.SetTrigger("Select");
                                    m_objChar.animator.SetInteger("SelectID", GSingletonMono<SAUserManager>.Inst.charID);
                                }
                            }
                            else
                            {
                                // 효과음
                                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.GAME_DRAW), false, null);
                            }
                        }
                        break;
                }
            }

            // Second pass over the map type, after the model is set up, to open the matching mode
            // panel as a child of this window.
            SACSVMap.S_Data csvMap2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
            switch (csvMap2.type.value)
            {
                case SACSVMap.E_TYPE.Blackout:
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().parent = tmCache;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().Show(true, E_POPUP_TYPE.Fixed);
                    }
                    break;
                case SACSVMap.E_TYPE.Antenna:
                case SACSVMap.E_TYPE.Practice:
                    {
                        // 팀전
                        GSingletonPun<GPhotonManager>.Inst.lockedRoom = true;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().parent = tmCache;
                        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().Show(true, E_POPUP_TYPE.Fixed);
                    }
                    break;
            }
        }
        else
        {
            // Both mode panels are hidden whatever the map type, then the model is returned to the
            // pool.
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultBattleSchool>().Show(false, E_POPUP_TYPE.Fixed);
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().Show(false, E_POPUP_TYPE.Fixed);

            _ReleaseChar();
        }

        return true;
    }

    /// <summary>
    /// Runs every frame; it does two separate jobs: manual animation during pause, and the one-time
    /// result report.
    /// </summary>
    void Update()
    {
        // 일시정지 중에는 업데이트를 수동으로 수행
        if (UnityEngine.Mathf.Approximately(UnityEngine.Time.timeScale, 0.0f) && null != m_objChar)
        {
            // While timeScale is zero, the animator would not advance on its own, so it is stepped
            // with unscaled time to keep the pose moving.
            m_objChar.animator.Update(UnityEngine.Time.unscaledDeltaTime);
            if(null != m_objChar.objWeaponBullet)
            {
                m_objChar.objWeaponBullet.animator.Update(UnityEngine.Time.unscaledDeltaTime);
            }
        }

        // 서버로 전송
        if (GSingletonPun<GPhotonManager>.Inst.inRoom && null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
        {
            // The cast assumes the room's own player object is an SAObjectSync.
            SAObjectSync sync = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
            // The report goes out only while syncing is on and the inGameReward flag is false;
            // SendInGameReward(true) at the end of this block is called on every path through it.
            if (true == sync.enabledSync && false == sync.inGameReward.value)
            {
                // Read before the wait popup opens; it is null for map types other than Blackout,
                // Antenna and Practice.
                Dictionary<string, object> data = sendData;
                GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);
                // The tutorial never contacts the server: a zero reward with Slot -1 goes straight
                // through recvData.
                if (GSingletonMono<SATutorialManager>.Inst.isPlay == true)
                {
                    WS.InGameResult.Ack recvData = new WS.InGameResult.Ack();
                    recvData.Slot = -1;
                    recvData.DailyBoxCnt = 0;
                    recvData.Gold = 0;
                    recvData.WinPoint = 0;
                    this.recvData = recvData;
                }
                else
                {
                    // When SendWebRPC returns false, a local acknowledgement is built from the
                    // report. The callback passed here only handles its error flag.
                    if (false == GSingletonPun<GPhotonManager>.Inst.SendWebRPC("GameUpdate", data, OnPhotonWebRPCGameResultCB))
                    {
                        // WS.InGameResult.Ack 통신 실패 처리 로컬 데이터
                        WS.InGameResult.Ack recvData = new WS.InGameResult.Ack();
                        // Slot -1 stands for no new box unless a win fills a slot below.
                        recvData.Slot = -1;

                        // 미션 적용
                        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
                        switch (csvMap.type.value)
                        {
                            case SACSVMap.E_TYPE.Blackout:
                                {
                                    recvData.DailyBoxCnt = 0;
                                    // The battle-school report stores Gold as an int, so the
                                    // unboxing cast matches. Practice sets neither DailyBoxCnt nor
                                    // Gold here.
                                    recvData.Gold = (int)data["Gold"];
                                }
                                break;
                            case SACSVMap.E_TYPE.Antenna:
                                {
                                    recvData.DailyBoxCnt = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResultTeam>().dailyBoxPoint;
                                    recvData.Gold = 0;
                                }
                                break;
                        }

                        // 승패 점수
                        switch ((SAPlayManager.E_RESULT)data["Victory"])
                        {
                            // A win gives 30 points and a grade 1 box in the first empty slot of 0
                            // to 3. With slots 0 and 1 filled, Slot becomes 2; with all four
                            // filled, Slot stays -1 and no box is added.
                            case SAPlayManager.E_RESULT.Win:
                                {
                                    recvData.WinPoint = 30;
                                    for (int i = 0; i < 4; ++i)
                                    {
                                        if (null == GSingletonMono<SAUserManager>.Inst.GetBoxData(i))
                                        {
                                            recvData.Slot = i;
                                            recvData.Box = new NetBase.BoxInven();
                                            recvData.Box.Arena = 1;
                                            recvData.Box.Grade = 1;
                                            recvData.Box.IsUse = 0;
                                            break;
                                        }
                                    }
                                }
                                break;
                            case SAPlayManager.E_RESULT.Lose:
                                // A loss subtracts 30 points; any other result leaves WinPoint
                                // unset.
                                recvData.WinPoint = -30;
                                break;
                        }

                        // 서버를 통하지 않은 로컬 결과 저장
                        this.recvData = recvData;
                    }
                }

                // Called after the RPC, tutorial or local fallback path alike.
                sync.SendInGameReward(true);
            }

        }
    }

    /// <summary>
    /// Destroys the model, hands it back to the pool under the play manager's transform, and nulls
    /// the field so repeated calls do nothing.
    /// </summary>
    private void _ReleaseChar()
    {
        if (null != m_objChar)
        {
            m_objChar.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objChar.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objChar = null;
        }
    }

    private void _FitPosition()
    {
        // X stays at 410 and only Y changes per aspect ratio; ratios not listed fall back to -273.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                tmButtonExit.localPosition = new UnityEngine.Vector3(410.0f, -290.0f, 0.0f);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                tmButtonExit.localPosition = new UnityEngine.Vector3(410.0f, -278.0f, 0.0f);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmButtonExit.localPosition = new UnityEngine.Vector3(410.0f, -330.0f, 0.0f);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmButtonExit.localPosition = new UnityEngine.Vector3(410.0f, -277.0f, 0.0f);
                break;
            default:
                tmButtonExit.localPosition = new UnityEngine.Vector3(410.0f, -273.0f, 0.0f);
                break;
        }
    }

    public void OnClickExit()
    {
        // Ignored outside a room, so a second press after leaving has no effect.
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(false, E_POPUP_TYPE.Total);

        // The team is disbanded before the room is left.
        GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
        GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
    }

    /// <summary>
    /// An error flag, or any exception while checking it, ends the web session through
    /// SAWeb.Disconnect with the same tag.
    /// </summary>
    void OnPhotonWebRPCGameResultCB(bool error, Dictionary<string, object> data)
    {
        try
        {
            if (error == true)
            {
                SAWeb.Disconnect("Photon Web RPC");
            }
        }
        catch (Exception)
        {
            SAWeb.Disconnect("Photon Web RPC");
        }
    }
}

/*
 * Shows the Blackout (battle school) result: a ranked list of every player, stars for the local
 * rank, a daily gold reward widget, and the gold reward once the acknowledgement arrives. Update
 * is called by Show and also every frame. It rebuilds the list whenever the play manager's death
 * count changes, or every frame on single-user maps. It also shows the watch-mode control while
 * more than one player is alive. GetResultData repeats the same rank rules without UI, to fill
 * sendData. recvData only stores the acknowledgement; the next Update applies it and clears it.
 */
using System.Collections.Generic;
using System.Text;

/*!
 * @brief 배틀 스쿨 결과
 */
public class SAUIPlayResultBattleSchool : GUIBase
{
    // 컴포넌트
    public UnityEngine.GameObject goWatchMode;
    public UnityEngine.GameObject[] goStar;
    public UILabel uiLabelRank;
    public UIGrid uiGrid;
    public UIScrollView uiScrollView;
    public UnityEngine.Transform tmDailyReward;
    public UnityEngine.Transform tmWatch;

    /// <summary>
    /// Local rank kept inside GCryptValue and read or written only through myRank.
    /// </summary>
    private GCryptValue<int> m_cvRank;
    /// <summary>
    /// Death count the list was last built for; reset to 0 on hide so the next show rebuilds.
    /// </summary>
    private int m_nDeathTimeCount = 0;
    /// <summary>
    /// Pooled rows currently shown; hidden and cleared before each rebuild and on hide.
    /// </summary>
    private List<SAUIPlayResultBattleSchoolItem> m_listItem = new List<SAUIPlayResultBattleSchoolItem>();
    /// <summary>
    /// Local player's row, used as the scroll target and as the start point of the gold effect.
    /// </summary>
    private SAUIPlayResultBattleSchoolItem m_uiMyItem;
    private SAUIGetItemFX m_uiGetItemFX;
    /// <summary>
    /// Pending acknowledgement; non-null only between recvData being set and the next Update.
    /// </summary>
    private WS.InGameResult.Ack m_recvData;

    public Dictionary<string, object> sendData
    {
        get
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            int nRank = 0;
            int nGold = 0;
            // Rank and reward gold come from GetResultData; the Victory and DailyBoxCnt values
            // below are fixed for this mode.
            GetResultData(out nRank, out nGold);

            data["UserId"] = SAWeb.UID;
            data["TargetUid"] = SAWeb.UID;
            data["GameId"] = GSingletonPun<GPhotonManager>.Inst.roomName;
            data["Rank"] = nRank;       // 배틀스쿨
            data["Victory"] = 0;        // 배틀스쿨
            data["DailyBoxCnt"] = 0;   // 배틀스쿨
            data["Gold"] = nGold;     // 배틀스쿨

            return data;
        }
    }

    public WS.InGameResult.Ack recvData
    {
        set
        {
            // Only stored here; the effects of the reward run on the next Update.
            m_recvData = value;
        }
    }

    private int myRank
    {
        get { return m_cvRank.value; }
        set { m_cvRank.value = value; }
    }

    // GUIBase 재정의
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (true == IsShow)
        {
            // Called first so the rows are built and myRank is set before the stars use it.
            Update();

            for (int i = 0; i < goStar.Length; ++i)
            {
                // Active stars = Length - (rank - 1). With 3 stars, rank 1 lights 3, rank 2 lights
                // 2, rank 3 lights 1, and rank 4 or worse lights none.
                if (i < (goStar.Length - (myRank - 1)))
                {
                    goStar[i].SetActive(true);
                }
                else
                {
                    goStar[i].SetActive(false);
                }
            }

            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().parent = tmDailyReward;
            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().Show(true, E_POPUP_TYPE.Fixed);
        }
        else
        {
            // 배틀 스쿨 관련 데이터 리셋 (튜토리얼 때문에 초기화 필요)
            if (0 < m_listItem.Count)
            {
                // Rows go back through Show(false) and the list is emptied; with the count reset
                // below, the next show builds from scratch.
                for (int i = 0, cnt = m_listItem.Count; i < cnt; ++i)
                {
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                }
                m_listItem.Clear();
            }
            m_nDeathTimeCount = 0;

            // 추가 획득한 아이템 날림
            if(null != m_uiGetItemFX)
            {
                // Any gold effect still running is hidden and dropped.
                m_uiGetItemFX.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                m_uiGetItemFX = null;
            }
        }

        return true;
    }

    // GUIBase 재정의
    public override void Awake()
    {
        base.Awake();
        // Same fit-then-subscribe pattern as the result window, for the watch control and daily
        // reward positions.
        _FitPosition();

        SAUIFitManager fit = GSingletonMono<SAUIFitManager>.Inst;
        fit.callbackResize += _FitPosition;
    }

    void Update()
    {
        // Outside a Photon room nothing updates, including the handling of a pending reward.
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        // Living players = joined minus deaths. With 4 joined and 3 deaths, 1 is alive, so the
        // watch-mode control is hidden.
        if (1 >= GSingletonMono<SAPlayManager>.Inst.playerJoinCount - GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
        {
            goWatchMode.SetActive(false);
        }
        else
        {
            goWatchMode.SetActive(true);
        }

        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        // Rebuilds only when the death count moved since the last build, except on single-user
        // maps, which rebuild every frame.
        if (csvMap.maxUser.value == 1 || m_nDeathTimeCount != GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
        {
            if (0 < m_listItem.Count)
            {
                for (int i = 0, cnt = m_listItem.Count; i < cnt; ++i)
                {
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                }
                m_listItem.Clear();
            }

            // 플레이어 ID 리스트
            List<int> listPlayerID = new List<int>();
            // Order is the dead players in death-record order, then live players in hash order;
            // Contains keeps each id once, and null player entries are skipped.
            for (int i = 0, cnt = GSingletonMono<SAPlayManager>.Inst.listDeathTime.Count; i < cnt; ++i)
            {
                if (!listPlayerID.Contains(GSingletonMono<SAPlayManager>.Inst.listDeathTime[i].playerID))
                {
                    listPlayerID.Add(GSingletonMono<SAPlayManager>.Inst.listDeathTime[i].playerID);
                }
            }
            foreach (KeyValuePair<int, SAObjectPlayer> kvp in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
            {
                if (null == kvp.Value)
                {
                    continue;
                }

                if (!listPlayerID.Contains(kvp.Key))
                {
                    listPlayerID.Add(kvp.Key);
                }
            }

            for (int i = 0, cnt = listPlayerID.Count; i < cnt; ++i)
            {
                SAUIPlayResultBattleSchoolItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayResultBattleSchoolItem>(E_SHOW_TYPE.Default);

                SAData.S_DeathTime deathTime = GSingletonMono<SAPlayManager>.Inst.FindDeathTimestamp(listPlayerID[i]);
                string strNick = string.Empty;
                int nCharID = 0;
                int nCharLevel = 0;
                int nWeaponID = 0;
                int nWeaponLevel = 0;
                int nRank = 0;
                int nDeathCount = 0;

                // A player with no death record is still alive: details come from the live object,
                // and the count shown comes from hashKillCount. If the object is gone too, the row
                // keeps empty defaults.
                if (null == deathTime)
                {
                    SAObjectPlayer objectPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(listPlayerID[i]);
                    if (null != objectPlayer)
                    {
                        strNick = objectPlayer.nickName;
                        nCharID = objectPlayer.csvChar.id.value;
                        nCharLevel = objectPlayer.csvCharLevel.level.value;
                        nWeaponID = objectPlayer.csvWeapon.id.value;
                        nWeaponLevel = objectPlayer.csvWeaponLevel.level.value;
                        nDeathCount = GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, objectPlayer.index);
                        nRank = 0;
                    }
                }
                else
                {
                    // The nickname is stored as UTF-8 bytes in the death record.
                    strNick = Encoding.UTF8.GetString(deathTime.szNick);
                    nCharID = deathTime.charID;
                    nCharLevel = deathTime.charLevel;
                    nWeaponID = deathTime.weaponID;
                    nWeaponLevel = deathTime.weaponLevel;
                    nRank = deathTime.rank;
                    nDeathCount = deathTime.killCount;
                }

                // Rank 0 means not yet ranked; it becomes 1 only once one or fewer players remain
                // alive.
                if (0 == nRank && 1 >= GSingletonMono<SAPlayManager>.Inst.playerJoinCount - GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
                {
                    nRank = 1;
                }

                item.SetData(strNick, nCharID, nCharLevel, nWeaponID, nWeaponLevel, null == GSingletonMono<SAPlayManager>.Inst.myPlayer ? false : listPlayerID[i] == GSingletonMono<SAPlayManager>.Inst.myPlayer.index, nRank, nDeathCount);
                // Row names are zero-padded ranks, such as rank 2 to "002" and unranked to "000",
                // so the names sort like the ranks.
                item.name = nRank.ToString("D3");
                // The row is reparented under the grid with a reset transform so Reposition lays
                // it out.
                item.tmCache.parent = uiGrid.transform;
                item.tmCache.localPosition = UnityEngine.Vector3.zero;
                item.tmCache.localRotation = UnityEngine.Quaternion.identity;
                item.tmCache.localScale = UnityEngine.Vector3.one;
                item.Show(true, E_POPUP_TYPE.Fixed);
                m_listItem.Add(item);

                // Only the local player's row sets the rank label, myRank and m_uiMyItem.
                if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && listPlayerID[i] == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
                {
                    int nBlackoutRewardIndex = nRank + GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value - GSingletonMono<SAPlayManager>.Inst.playerJoinCount;
                    SACSVBlackoutReward.S_Data csvBlackoutReward = GSingleton<SACSVManager>.Inst.blockoutReward.GetData(nBlackoutRewardIndex);

                    m_uiMyItem = item;
                    uiLabelRank.text = string.Format(Localization.Get("TEXT_RANK"), nRank);
                    myRank = nRank;
                }
            }

            // The grid is laid out after all rows are added; the view then scrolls to the local
            // row if there is one.
            uiGrid.Reposition();

            if (null != m_uiMyItem)
            {
                GUIManager.SetScrollViewPosRect(uiScrollView, m_uiMyItem.tmCache, m_uiMyItem.bounds, 10000.0f);
            }

            // Recorded after the rebuild so the next frame skips it until another death arrives.
            m_nDeathTimeCount = GSingletonMono<SAPlayManager>.Inst.deathTimeCount;
        }

        // 서버 관련
        if(null != m_recvData)
        {
            // 일일 골드
            int nOldDailyGold = GSingletonMono<SAUserManager>.Inst.dailyGoldReward;

            // 서버 재화 연동
            GSingletonMono<SAUserManager>.Inst.dailyGoldReward += m_recvData.Gold;

            // 골드 처리
            GSingletonMono<SAUserManager>.Inst.gold += m_recvData.Gold;

            // 일일 골드 보상 획득량
            GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().aniAmount = GSingletonMono<SAUserManager>.Inst.dailyGoldReward - nOldDailyGold;

            // By this point dailyGoldReward and gold have both grown by Gold, so aniAmount equals
            // Gold. The fly-in effect runs only for positive gold when the local row exists,
            // moving from that row to the daily reward's gold icon.
            if (0 < m_recvData.Gold && null != m_uiMyItem)
            {
                m_uiGetItemFX = GSingletonMono<GUIManager>.Inst.GetPool<SAUIGetItemFX>(E_SHOW_TYPE.Default);
                m_uiGetItemFX.prefab = "Prefabs/Item/item_gold";
                m_uiGetItemFX.count = m_recvData.Gold;
                m_uiGetItemFX.tmStart = m_uiMyItem.goSelect.transform;
                m_uiGetItemFX.tmTarget = GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiSpriteGoldIcon.cachedTransform;
                // The counter's delay and duration are taken from the effect's timing so the
                // number rises as the gold lands.
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiValueAniAmount.startDelay = m_uiGetItemFX.startTime;
                GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().uiValueAniAmount.duration = m_uiGetItemFX.endTime;

                m_uiGetItemFX.Show(true, E_POPUP_TYPE.Fixed);
            }

            // Cleared so the gold is added only once.
            m_recvData = null;
        }
    }

    /// <summary>
    /// Uses the same id list and rank rules as Update. Both outputs stay 0 if the local player is
    /// not in the list.
    /// </summary>
    public void GetResultData(out int rank, out int gold)
    {
        // 플레이어 ID 리스트
        List<int> listPlayerID = new List<int>();
        for (int i = 0, cnt = GSingletonMono<SAPlayManager>.Inst.listDeathTime.Count; i < cnt; ++i)
        {
            if (!listPlayerID.Contains(GSingletonMono<SAPlayManager>.Inst.listDeathTime[i].playerID))
            {
                listPlayerID.Add(GSingletonMono<SAPlayManager>.Inst.listDeathTime[i].playerID);
            }
        }
        foreach (KeyValuePair<int, SAObjectPlayer> kvp in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
        {
            if (null == kvp.Value)
            {
                continue;
            }

            if (!listPlayerID.Contains(kvp.Key))
            {
                listPlayerID.Add(kvp.Key);
            }
        }

        gold = 0;
        rank = 0;
        for (int i = 0, cnt = listPlayerID.Count; i < cnt; ++i)
        {
            SAData.S_DeathTime deathTime = GSingletonMono<SAPlayManager>.Inst.FindDeathTimestamp(listPlayerID[i]);
            int nRank = 0;

            if (null == deathTime)
            {
                SAObjectPlayer objectPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(listPlayerID[i]);
                if (null != objectPlayer)
                {
                    nRank = 0;
                }
            }
            else
            {
                nRank = deathTime.rank;
            }

            if (0 == nRank && 1 >= GSingletonMono<SAPlayManager>.Inst.playerJoinCount - GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
            {
                nRank = 1;
            }

            if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && listPlayerID[i] == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
            {
                // Reward row = rank + map max users - joined players. With 8 max users, 6 joined
                // and rank 2, row 4 is read and its gold is returned.
                int nBlackoutRewardIndex = nRank + GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value - GSingletonMono<SAPlayManager>.Inst.playerJoinCount;
                SACSVBlackoutReward.S_Data csvBlackoutReward = GSingleton<SACSVManager>.Inst.blockoutReward.GetData(nBlackoutRewardIndex);

                gold = csvBlackoutReward.gold.value;
                rank = nRank;
            }
        }
    }

    /*!
     * @brief 위치 재설정
     */
    private void _FitPosition()
    {
        // Only Y changes per aspect ratio; X and Z keep their current values.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                tmWatch.localPosition = new UnityEngine.Vector3(tmWatch.localPosition.x, -290.0f, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new UnityEngine.Vector3(tmDailyReward.localPosition.x, -294.0f, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                tmWatch.localPosition = new UnityEngine.Vector3(tmWatch.localPosition.x, -278.0f, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new UnityEngine.Vector3(tmDailyReward.localPosition.x, -273.0f, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmWatch.localPosition = new UnityEngine.Vector3(tmWatch.localPosition.x, -330.0f, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new UnityEngine.Vector3(tmDailyReward.localPosition.x, -334.0f, tmDailyReward.localPosition.z);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmWatch.localPosition = new UnityEngine.Vector3(tmWatch.localPosition.x, -277.0f, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new UnityEngine.Vector3(tmDailyReward.localPosition.x, -277.0f, tmDailyReward.localPosition.z);
                break;
            default:
                tmWatch.localPosition = new UnityEngine.Vector3(tmWatch.localPosition.x, -269.0f, tmWatch.localPosition.z);
                tmDailyReward.localPosition = new UnityEngine.Vector3(tmDailyReward.localPosition.x, -273.0f, tmDailyReward.localPosition.z);
                break;
        }
    }

    public void OnClickWatchMode()
    {
        // 결과창 내림
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(true, E_POPUP_TYPE.Fixed);
    }
}

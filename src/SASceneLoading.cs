/*
 * Prepares a networked match by preloading assets, syncing with the Photon room, and then loading
 * the map's scene. Start hooks the Photon callbacks and runs two coroutines side by side.
 * OnDataLoading walks the CSV tables, preloads every referenced prefab and sound, and reports data
 * loading to the room. OnNetworkLoading waits on room state, ready flags, player spawning and
 * every player's loading before it calls LoadLevel. The two coroutines share m_coroutineData as a
 * completion flag, and m_fNetworkLoading records the progress added by the network coroutine so a
 * rejoin can subtract it before restarting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SASceneLoading : MonoBehaviour
{
    Coroutine					m_coroutineData;
    Coroutine					m_coroutineNetwrk;

    float						m_fNetworkLoading;

    /// <summary>
    /// Keyed by resource path, these maps hold what this scene added to the pool and the sound
    /// manager, so each path is added once and removed once.
    /// </summary>
    Dictionary<string, GameObject>	m_hashPrefab	= new Dictionary<string, GameObject>();
    Dictionary<string, GSound>		m_hashSound		= new Dictionary<string, GSound>();

    /// <summary>
    /// Returns false while disconnected. Otherwise it is true once every player object that is
    /// connecting has a loadingState of at least 1. Players with no object are skipped. Reading it
    /// also pushes the loading UI to 1 while the local player's own state is not yet 1.
    /// </summary>
    public	bool	isAllPlayerLoadingComplete
    {
        get
        {
            if (false == connected)
                return false;

            if (null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer && false == Mathf.Approximately(GSingletonPun<GPhotonManager>.Inst.objMyPlayer.loadingState, 1f))
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().SetLoadingState(1f);

            for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
            {
                var object2 = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

                if (null != object2 && object2.connectting == true && 1f > object2.loadingState)
                    return false;
            }

            return true;
        }
    }

    static public bool isAllPlayerReadyComplete
    {
        get
        {
            if (false == connected)
                return false;

            for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
            {
                var object2 = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

                if (null != object2 && object2.connectting == true && false == (object2 as SAObjectSync).settingRoomReadyComplete.value)
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Same check as isAllPlayerReadyComplete, but the local player's object is skipped, so only
    /// the other players' ready flags count.
    /// </summary>
    static public bool isOtherPlayerReadyComplete
    {
        get
        {
            if (false == connected)
                return false;

            for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
            {
                var object2 = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);

                if (GSingletonPun<GPhotonManager>.Inst.objMyPlayer == object2)
                    continue;

                if (null != object2 && object2.connectting == true && false == (object2 as SAObjectSync).settingRoomReadyComplete.value)
                    return false;
            }

            return  true;
        }
    }

    /// <summary>
    /// Both the local player object and the manager's connected flag are required. The coroutines
    /// wait on this before touching objMyPlayer, which they cast and dereference.
    /// </summary>
    static bool connected
    {
        get
        {
            if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || false == GSingletonPun<GPhotonManager>.Inst.connected)
                return false;

            return true;
        }
    }

    void	Start()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().	Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().		Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        GSingletonMono<GSoundManager>.Inst.StopBGM();

        // Assigning these callbacks replaces any earlier handlers, so Photon connect, join and
        // leave events are routed to this scene while it is alive.
        GSingletonPun<GPhotonManager>.Inst.callbackConnect		= OnPhotonConnectCB;
        GSingletonPun<GPhotonManager>.Inst.callbackJoin			= OnPhotonJoinCB;
        GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom	= OnPhotonLeaveRoomCB;
        
        m_coroutineData		= StartCoroutine(OnDataLoading());
        m_coroutineNetwrk	= StartCoroutine(OnNetworkLoading());
    }

    /// <summary>
    /// Stops both coroutines and returns any assets still held if the scene goes away mid-load. The
    /// release methods do nothing once OnDataLoading has already emptied the maps.
    /// </summary>
    void	OnDisable()
    {
        m_coroutineData		= null;
        m_coroutineNetwrk	= null;

        StopAllCoroutines();

        _ReleasePrefab();
        _ReleaseSound();
    }

    /// <summary>
    /// Null or empty paths are ignored, and a repeated path returns early, so pool.Add runs at most
    /// once per path for the whole load.
    /// </summary>
    void	_LoadPrefab(string res)
    {
        if (false == string.IsNullOrEmpty(res) )
        {
            if (m_hashPrefab.ContainsKey(res) == true)
                return;

            m_hashPrefab.Add(res, GSingletonMono<SAPlayManager>.Inst.pool.Add(res, true, GSingletonMono<SAPlayManager>.Inst.tmCache));
        }
    }

    void	_LoadSound(string res)
    {
        if (false == string.IsNullOrEmpty(res) )
        {
            if (m_hashSound.ContainsKey(res) == true)
                return;

            m_hashSound.Add(res, GSingletonMono<GSoundManager>.Inst.Add(res));
        }
    }

    /// <summary>
    /// The UpdateLoadingState calls here add 0.6 in total: 0.05 + 0.1 + 0.05 + 0.05 + 0.1 + 0.1 +
    /// 0.1 + 0.05.
    /// </summary>
    IEnumerator OnDataLoading()
    {
        GSingletonMono<SAPlayManager>.Inst.LoadMap();
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
        yield return null;

        // 스킬 CSV
        foreach (var it in GSingleton<SACSVManager>.Inst.skill.hashList)
        {
            // 데미지
            for (int i = 0; i < it.Value.damageEffect.Length; ++i)
                _LoadPrefab(it.Value.damageEffect[i].value);
            for (int i = 0; i < it.Value.damageSound.Length; ++i)
                _LoadSound(it.Value.damageSound[i].value);

            // 사용
            for (int i = 0; i < it.Value.useEffect.Length; ++i)
                _LoadPrefab(it.Value.useEffect[i].value);
            for (int i = 0; i < it.Value.useSound.Length; ++i)
                _LoadSound(it.Value.useSound[i].value);

            _LoadPrefab(it.Value.pullHitEffect.value);
            _LoadPrefab(it.Value.pushHitEffect.value);
            _LoadPrefab(it.Value.beamPrefab.value);
            _LoadPrefab(it.Value.prefabIndicator.value);
            // Yielding after each skill spreads the skill preloading over several frames instead
            // of one long frame.
            yield return null;
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // 인게임 아이템
        foreach (var it in GSingleton<SACSVManager>.Inst.inGameItem.hashList)
        {
            _LoadPrefab(it.Value.prefab.value);
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
        yield return null;

        foreach (var it in GSingleton<SACSVManager>.Inst.buff.hashList)
        {
            _LoadPrefab(it.Value.prefabEffect.value);
            _LoadSound(it.Value.sound.value);
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
        yield return null;

        foreach (var it in GSingleton<SACSVManager>.Inst.summon.hashList)
            _LoadPrefab(it.Value.prefab.value);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // 총류 CSV
        foreach (var it in GSingleton<SACSVManager>.Inst.bullet.hashList)
        {
            _LoadPrefab(it.Value.prefab.value);
            _LoadSound(it.Value.pushHitEffect.value);
            _LoadSound(it.Value.pullHitEffect.value);
            _LoadSound(it.Value.wallEffect.value);
            _LoadSound(it.Value.destinationEffect.value);
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // SendDataLoadingComplete goes through objMyPlayer, which connected guarantees is
        // non-null.
        while (false == connected)
            yield return null;

        (GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).SendDataLoadingComplete();
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // Releasing here empties both maps, so the later OnDisable release finds nothing left to
        // remove.
        _ReleasePrefab();
        yield return null;
        _ReleaseSound();
        yield return null;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.05f);
        yield return null;

        // Clearing this handle tells OnNetworkLoading, which polls it before its final steps, that
        // data loading is done.
        m_coroutineData = null;
    }

    void	_ReleasePrefab()
    {
        if (0 < m_hashPrefab.Count)
        {
            foreach (var it in m_hashPrefab)
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(it.Value, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_hashPrefab.Clear();
        }
    }

    void	_ReleaseSound()
    {
        if (0 < m_hashSound.Count)
        {
            foreach (var it in m_hashSound)
                GSingletonMono<GSoundManager>.Inst.Remove(it.Value);
            m_hashSound.Clear();

        }
    }

    IEnumerator OnNetworkLoading()
    {
        // 정보 수신
        if (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
        {
            // 솔로 (튜토리얼)
            int pkCount		= 1;
            // pkCount of 1 marks solo play. For example, with maxUser 1, 1 >= 1 holds, so room
            // data is treated as received without reading room properties.
            if (pkCount >= GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)
            {
                GSingletonPun<GPhotonManager>.Inst.recvRoomData	= true;
            }
            else
            {
                // 시간차
                SAProperties.E_ROOM_STATE	eRoomState	= GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS");
                // The "RS" room property decides the wait. MatchSettingStart proceeds at once.
                // MatchSettingEnter also waits for a nonzero matchSettingEnterTime. RoomUpdateTime
                // clears recvRoomData and waits for a start timestamp. Any other state leaves the
                // flag unchanged, and the loop below keeps waiting until something else sets it.
                switch (eRoomState)
                {
                    case SAProperties.E_ROOM_STATE.MatchSettingStart:
                        GSingletonPun<GPhotonManager>.Inst.recvRoomData	= true;
                        break;

                    // 매칭 시간 지남
                    case SAProperties.E_ROOM_STATE.MatchSettingEnter:
                        GSingletonPun<GPhotonManager>.Inst.recvRoomData	= true;
                        while (0 == GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime)
                            yield return null;
                        break;

                    // 룸 시작 시간
                    case SAProperties.E_ROOM_STATE.RoomUpdateTime:
                        GSingletonPun<GPhotonManager>.Inst.recvRoomData	= false;
                        while (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
                            yield return null;
                        break;
                }
            }

            while (false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
                yield return null;
        }

        while (false == connected)
            yield return null;

        // The ready flag is checked first, so a restarted coroutine after a rejoin does not send
        // Ready again.
        if (false == (GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).settingRoomReadyComplete.value)
            GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomPlayerList>().SendReady();

        // 모두 다른 유저 완료되기까지 대기 중
        if (GSingletonMono<SAPlayManager>.Inst.csvMap.join.value == SACSVMap.E_JOIN.JoinWait)
        {
            while (false == isAllPlayerReadyComplete)
                yield return null;
        }
        // Each progress step this coroutine adds is also added to m_fNetworkLoading, so
        // OnPhotonJoinCB can roll it back when it restarts the coroutine.
        m_fNetworkLoading += 0.1f;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // 유저 캐릭터 생성
        while (false == connected)
            yield return null;

        // Players are spawned only while no room start timestamp exists. Each room player with a
        // player object is added using that object's synced character, weapon and costume
        // settings. Players without an object are skipped.
        if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
        {
            for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
            {
                var object2	= GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);
                if (null != object2)
                {
                    var t	= object2 as SAObjectSync;
                    GSingletonMono<SAPlayManager>.Inst.AddObjectPlayer(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID,
                                                                       t.settingRoomCharID.value,		t.settingRoomCharLevel.value,
                                                                       t.settingRoomWeaponID.value,		t.settingRoomWeaponLevel.value,
                                                                       t.settingRoomCostumeID.value,	t.settingRoomCostumeLevel.value, t);
                }
            }
        }
        m_fNetworkLoading += 0.1f;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // Waits until OnDataLoading clears m_coroutineData, so players are spawned before this
        // point but the scene never loads before the assets are preloaded.
        while (false == connected || null != m_coroutineData)
            yield return null;

        m_fNetworkLoading += 0.1f;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().SetLoadingState(1f);
        yield return null;

        while (false == isAllPlayerLoadingComplete)
            yield return null;
        m_fNetworkLoading += 0.1f;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(0.1f);
        yield return null;

        // 씬 이동할 수 있도록
        while (false == connected)
            yield return null;

        // With no start timestamp yet, this client sets RS to RoomUpdateTime and requests a start
        // timestamp, then waits until one arrives. A rejoining client that already has a timestamp
        // waits for room data instead. Any other case goes straight on.
        if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
        {
            while (false == connected)
                yield return null;

            GSingletonPun<GPhotonManager>.Inst.SetRoomProperties("RS",			(object)SAProperties.E_ROOM_STATE.RoomUpdateTime);
            GSingletonPun<GPhotonManager>.Inst.UpdateRoomStartTimestamp();

            // One frame passes after the request before the timestamp is polled.
            yield return null;
            while (false == connected || 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
                yield return null;
        }
        else if (GSingletonPun<GPhotonManager>.Inst.isRejoinRoom)
        {
            while (false == connected || false == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
                yield return null;
        }

        // The scene change also waits for the loading UI to report completeLoading.
        while (false == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().completeLoading)
            yield return null;

        // Sync is turned on for the local player before it moves into the map's scene.
        GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync = true;
        GSingletonPun<GPhotonManager>.Inst.LoadLevel(GSingletonMono<SAPlayManager>.Inst.csvMap.scene.value);
    }

    /// <summary>
    /// On error, a full-server cause shows the max-CCU popup in its in-game form, a client timeout
    /// is ignored, and every other cause disconnects with the cause text. A successful connect
    /// hides that popup.
    /// </summary>
    void OnPhotonConnectCB(bool error, DisconnectCause cause)
    {
        if (error)
        {
            switch (cause)
            {
                case DisconnectCause.MaxCcuReached :
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                    break;
                case DisconnectCause.AuthenticationTicketExpired :
                    SAWeb.Disconnect("Photon connection error=" + cause.ToString());
                    break;
                case DisconnectCause.DisconnectByClientTimeout :
                    break;
                default :
                    SAWeb.Disconnect("Photon connection error=" + cause.ToString());
                    break;
            }
        }
        else
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }
    }

    /// <summary>
    /// Ignored once SAWeb.DISCONNECT is set. On error, a solo map (maxUser at most 1) disconnects,
    /// and any other map is handled as leaving the room. On success the network coroutine restarts
    /// from the top. Its earlier progress is subtracted first: if it had added 0.2, -0.2 is passed
    /// and the counter resets to 0.
    /// </summary>
    public void	OnPhotonJoinCB(bool error, object[] codeAndMsg)
    {
        if (SAWeb.DISCONNECT)
            return;

        if (error)
        {
            int 	pkCount		= 1;
            if (pkCount >= GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value)
                SAWeb.Disconnect("tutorial timeout");
            else
                OnPhotonLeaveRoomCB();
        }
        else
        {
            if (null != m_coroutineNetwrk)
            {
                StopCoroutine(m_coroutineNetwrk);
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLoading>().UpdateLoadingState(-m_fNetworkLoading);
                m_fNetworkLoading	= 0f;
            }

            m_coroutineNetwrk	= StartCoroutine(OnNetworkLoading());
        }
    }

    /// <summary>
    /// Does nothing when rejoin is enabled. Otherwise it stops both coroutines, sets the lobby menu
    /// to Weapon for practice maps, destroys the play manager, and returns to the lobby.
    /// </summary>
    void OnPhotonLeaveRoomCB()
    {
        if (SAWeb.DISCONNECT)
            return;

        if (false == GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
        {
            StopAllCoroutines();

            // 연습모드일 때 weapon 으로
            if (SACSVMap.E_TYPE.Practice == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.Weapon;

            GSingletonMono<SAPlayManager>.Inst.Destroy();
            GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
        }
    }
}

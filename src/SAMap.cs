/*
 * Holds a map's spawn points and item boxes, and hands out positions for players and items. The
 * positions come from Unity's shared random generator, which most pickers reseed from a seed they
 * are given, so the same seed over the same data gives the same pick on every client. Awake
 * indexes the item boxes. MakePlayerRespawnShuffle must run before GetInitPlayerPos, which reads
 * the shuffled group orders it stores. On Blackout maps, m_hasUseRespawnPos records the taken
 * points of each group so later picks avoid them. m_listBlackOutPlayer keeps group and point pairs
 * so that Init can release them. Update sets each player's target alpha from forest colliders and
 * the Hiding buff.
 */
using System.Collections.Generic;

using UnityEngine;

public class SAMap : MonoBehaviour
{
    /// <summary>오브젝트 리스폰 위치 데이터.</summary>
    [System.Serializable]
    public class S_Respawn
    {
        /// <summary>인덱스.</summary>
        public S_RespawnIndex[] index = null;
    }
    /// <summary>오브젝트 리스폰 위치 인덱스 데이터.</summary>
        [System.Serializable]
        public class S_RespawnIndex
        {
            /// <summary>리스폰 포인트.</summary>
            public Transform[] tmPos = null;

            /// <summary>랜덤 리스폰 포인트 프로퍼티.</summary>
            public Transform randomPos
            {
                get
                {
                    // This draws from the shared random state without reseeding, so the result
                    // follows whatever seed the last InitState call set. Integer Range excludes
                    // the upper bound, so sel runs from 0 to tmPos.Length - 1. An empty tmPos
                    // makes the read below throw.
                    int sel = UnityEngine.Random.Range(0, this.tmPos.Length);
                    return this.tmPos[sel];
                }
            }
        }

    /// <summary>월드 아이템박스 리스트.</summary>
    public SAMapObjectItemBox[] itemBox = null;

    /// <summary>레드팀 리스폰 리스트.</summary>
    public S_Respawn respawnRed = null;
    /// <summary>블루팀 리스폰 리스트.</summary>
    public S_Respawn respawnBlue = null;
    /// <summary>FFA 리스폰 리스트.</summary>
    public S_Respawn respawnNone = null;
    /// <summary>아이템박스 리스폰 리스트.</summary>
    public S_Respawn respawnItemBox = null;

    /// <summary>캐싱 트랜스폼.</summary>
    private Transform m_tmCache = null;
    /// <summary>아이템박스 해시.</summary>
    private Dictionary<int, SAMapObjectItemBox> m_hashItemBox = null;
    /// <summary>블랙아웃맵에 쓴 리스폰포인트.</summary>
    private Dictionary<int, List<int>> m_hasUseRespawnPos = new Dictionary<int, List<int>>();
    /// <summary>리스폰 위치 테이블.</summary>
    private GList<int> m_listRespawnTable = new GList<int>();
    /// <summary>배틀 로열 맵에서 출발시 꺼지는 플레이어.</summary>
    private List<int> m_listBlackOutPlayer = new List<int>();
    /// <summary>검색 아이템 리스트.</summary>
    private GList<SAMapObjectItemBox> m_listSearchItem = new GList<SAMapObjectItemBox>();

    /// <summary>레드 팀 섞인 번호 리스트.</summary>
    private List<int> m_listRedShuffle = new List<int>();
    /// <summary>블루 팀 섞인 번호 리스트.</summary>
    private List<int> m_listBlueShuffle = new List<int>();
    /// <summary>FFA 팀 섞인 번호 리스트.</summary>
    private List<int> m_listNoneShuffle = new List<int>();

    /// <summary>캐싱 트랜스폼 프로퍼티.</summary>
    public Transform tmCache
    {
        get
        {
            // The transform is fetched once, on first access, and reused afterwards.
            if (null == this.m_tmCache)
            {
                this.m_tmCache = this.transform;
            }
            return this.m_tmCache;
        }
    }
    /// <summary>아이템박스 해시 프로퍼티.</summary>
    public Dictionary<int, SAMapObjectItemBox> hashItemBox
    {
        get { return this.m_hashItemBox; }
    }

    /// <summary>깨우기.</summary>
    public virtual void Awake()
    {
        // The table is created here, so FindItemBox and hashItemBox are usable only after Awake.
        // Boxes are keyed by their slot in itemBox and get that slot as index, so FindItemBox(i)
        // returns itemBox[i]. Null slots are skipped but still use up their number, so the keys
        // can have gaps.
        this.m_hashItemBox = new Dictionary<int, SAMapObjectItemBox>();
        if (null != this.itemBox)
        {
            for (int i = 0; i < this.itemBox.Length; ++i)
            {
                if (null == this.itemBox[i])
                {
                    continue;
                }
                this.itemBox[i].map = this;
                this.itemBox[i].index = i;
                this.m_hashItemBox.Add(i, this.itemBox[i]);
            }
        }
    }
    /// <summary>플레이어 리스폰 맵의 순번을 만든다.</summary>
    public void MakePlayerRespawnShuffle(int seed)
    {
        // Each call replaces all three orders. Every shuffle uses the same per-step seeds, so
        // teams with the same number of groups get identical orders.
        this.m_listRedShuffle = this._GetListShuffle(seed, this.respawnRed);
        this.m_listBlueShuffle = this._GetListShuffle(seed, this.respawnBlue);
        this.m_listNoneShuffle = this._GetListShuffle(seed, this.respawnNone);
    }
    /// <summary>플레이어 리스폰 맵의 순번을 만든다.</summary>
    private List<int> _GetListShuffle(int seed, S_Respawn stRespawn)
    {
        List<int> listTemp = new List<int>();
        List<int> list = new List<int>();
        // Builds a permutation of the group numbers 0 to n-1 by repeatedly moving one of the
        // remaining numbers to the output.
        for (int i = 0; i < stRespawn.index.Length; ++i)
        {
            listTemp.Add(i);
        }
        for (int i = 0, max = listTemp.Count; i < max; ++i)
        {
            // Reseeding with seed + i before each draw makes step i depend only on the seed and on
            // how many numbers remain. Example with 3 groups: a first draw of 1 gives [1] and
            // leaves [0,2]; a second draw of 1 gives [1,2] and leaves [0]; the last step gives
            // [1,2,0].
            UnityEngine.Random.InitState(seed + i);
            int sel = UnityEngine.Random.Range(0, listTemp.Count);
            list.Add(listTemp[sel]);
            listTemp.RemoveAt(sel);
        }
        return list;
    }
    /// <summary>업데이트.</summary>
    public virtual void Update() 
    {
        // Nothing is adjusted until the local player exists.
        if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
            return;
        }
        foreach (KeyValuePair<int, SAObjectPlayer> pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
        {
            if (null == pair.Value)
            {
                continue;
            }
            // A player with the Hiding buff keeps whatever alphaTarget it already had. Everyone
            // else is fully visible (1.0) when outside any forest collider.
            if (false == pair.Value.buff.Has(SACSVBuff.E_TYPE.Hiding))
            {
                if (null == pair.Value.colliderForest)
                {
                    pair.Value.alphaTarget = 1.0f;
                }
                else
                {
                    // Inside a forest, players that IsSameTeam accepts by key show at 0.5. Other
                    // players are hidden (0.0) unless _IsMyTeamInForest finds a qualifying player
                    // in the same collider, which raises them to 0.5.
                    if (true == SAPlayManager.IsSameTeam(pair.Key))
                    {
                        // 같은 팀원
                        pair.Value.alphaTarget = 0.5f;
                    }
                    else
                    {
                        // 다른 팀원
                        pair.Value.alphaTarget = (this._IsMyTeamInForest(pair.Value))? 0.5f : 0.0f;
                    }
                }
            }
        }
    }
    /// <summary>활성화.</summary>
    public virtual void OnEnable()
    {
        // Item boxes follow the map's enabled state, so disabling the map also stops their
        // component updates.
        if (null != this.itemBox)
        {
            for (int i = 0; i < this.itemBox.Length; ++i)
            {
                this.itemBox[i].enabled = true;
            }
        }
    }
    /// <summary>비활성화.</summary>
    public virtual void OnDisable()
    {
        if (null != this.itemBox)
        {
            for (int i = 0; i < this.itemBox.Length; ++i)
            {
                this.itemBox[i].enabled = false;
            }
        }
    }
    /// <summary>초기화.</summary>
    public virtual void Init()
    {
        // Setting enabled runs OnEnable if the map was disabled, so the item boxes are re-enabled
        // before CheckCreate is called on them.
        this.enabled = true;
        if (null != this.itemBox)
        {
            for (int i = 0; i < this.itemBox.Length; ++i)
            {
                this.itemBox[i].CheckCreate();
            }
        }
        if (0 < this.m_listBlackOutPlayer.Count)
        {
            // The condition i + 1 < max steps in pairs and never reads past the end. Example: with
            // 5 entries, (e0,e1) and (e2,e3) are released, and Clear then drops e4.
            for (int i = 0, max = this.m_listBlackOutPlayer.Count; i + 1 < max; i += 2)
            {
                // Each stored pair gives the respawn group and the used point, releasing the
                // points taken in each group before the round starts.
                this.RemoveUseRespawnPos(this.m_listBlackOutPlayer[i], this.m_listBlackOutPlayer[i + 1]);
            }
            // Clearing after the release stops the same pairs from being released again on the
            // next Init.
            this.m_listBlackOutPlayer.Clear();
        }
    }
    /// <summary>파괴.</summary>
    public virtual void Destroy()
    {
        // This is a plain virtual method, not a Unity message, so it runs only when it is called.
        if (null != this.itemBox)
        {
            for (int i = 0; i < this.itemBox.Length; ++i)
            {
                this.itemBox[i].Destroy();
            }
        }
    }
    /// <summary>은신(포리스트)안에 있는 팀원이 있는가.</summary>
    private bool _IsMyTeamInForest(SAObjectPlayer objTarget)
    {
        // Looks for any other player, not the target itself, who sits in the target's forest
        // collider and is either on a different team or, like the target, on team none. The first
        // match returns true. Example: a red target in forest F with a blue player in F gives
        // true, while a red player in F does not count.
        int myIndex = objTarget.index;
        foreach (KeyValuePair<int, SAObjectPlayer> pair in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
        {
            if (null == pair.Value)
            {
                continue;
            }
            if (pair.Key == myIndex)
            {
                continue;
            }
            if (objTarget.team != pair.Value.team || (PunTeams.Team.none == objTarget.team && PunTeams.Team.none == pair.Value.team))
            {
                if (null != pair.Value.colliderForest)
                {
                    if (objTarget.colliderForest == pair.Value.colliderForest)
                    {
                        return true;
                    }
                }
            }

        }
        return false;
    }
    /// <summary>아이템박스 검색.</summary>
    public SAMapObjectItemBox FindItemBox(int index)
    {
        // Returns null for unknown keys, including slots that Awake skipped because they were
        // null.
        SAMapObjectItemBox obj = null;
        if (this.m_hashItemBox.TryGetValue(index, out obj))
        {
            return obj;
        }
        return null;
    }
    /// <summary>아이템 리스폰 위치 반환.</summary>
    public Vector3 GetWeaponRespawnPos(int seed, int index, out int sel)
    {
        // Reseeding first means the same seed and group always choose the same point. sel reports
        // that point so the two-argument overload can rebuild the position later without the seed.
        UnityEngine.Random.InitState(seed);
        sel = UnityEngine.Random.Range(0, this.respawnItemBox.index[index].tmPos.Length);
        return this.respawnItemBox.index[index].tmPos[sel].position;
    }
    /// <summary>아이템 리스폰 위치 반환.</summary>
    public Vector3 GetWeaponRespawnPos(int index, int sel)
    {
        // index and sel must be in range, or the array reads throw. This overload replays a sel
        // from the seeded overload.
        return this.respawnItemBox.index[index].tmPos[sel].position;
    }
    /// <summary>팀별 플레이어 리스폰 위치 반환.</summary>
    public Transform GetInitPlayerPos(PunTeams.Team team, int index, int seed)
    {
        S_Respawn stRespawn = null;
        List<int> list = null;
        // Each team uses its own group set and the group order that MakePlayerRespawnShuffle
        // stored for it. index selects a position in that order.
        switch(team)
        {
            case PunTeams.Team.none : // 일반
                stRespawn = this.respawnNone;
                list = this.m_listNoneShuffle;
                break;
            case PunTeams.Team.red : // 레드팀
                stRespawn = this.respawnRed;
                list = this.m_listRedShuffle;
                break;
            case PunTeams.Team.blue : // 블루팀
                stRespawn = this.respawnBlue;
                list = this.m_listBlueShuffle;
                break;
        }
        // Before MakePlayerRespawnShuffle runs the lists are empty, so every index returns null.
        if (0 > index || list.Count <= index)
        {
            return null;
        }
        // subIndex is the group: with the order [2,0,1], index 0 uses group 2.
        int subIndex = list[index];
        // The point depends only on seed and on the group's point count. This draw ignores the
        // used list and only adds to it, so a point already listed is returned again without a
        // second record.
        UnityEngine.Random.InitState(seed);
        int sel = UnityEngine.Random.Range(0, stRespawn.index[subIndex].tmPos.Length);
        List<int> listUsePos = null;
        // The group's used list is created on first use, so later Blackout picks and
        // RemoveUseRespawnPos find it.
        if (false == this.m_hasUseRespawnPos.TryGetValue(subIndex, out listUsePos))
        {
            listUsePos = new List<int>();
            this.m_hasUseRespawnPos.Add(subIndex, listUsePos);
        }
        if (false == listUsePos.Contains(sel))
        {
            listUsePos.Add(sel);
            // This records the group and the point index as a pair, in the same list that the
            // Blackout branch of GetPlayerRespawnPos fills.
            this.m_listBlackOutPlayer.Add(subIndex);
            this.m_listBlackOutPlayer.Add(sel);
        }
        return stRespawn.index[subIndex].tmPos[sel];
    }
    /// <summary>팀별 플레이어 리스폰 위치 설정.</summary>
    public void SetPlayerRespawnPos(SAObjectPlayer objPlayer, int seed)
    {
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        this.GetPlayerRespawnPos(objPlayer.team, out pos, out rot, seed);
        if (null != objPlayer.objSync)
        {
            objPlayer.objSync.position = pos;
            objPlayer.objSync.rotation = rot;
            objPlayer.objSync.ResetPos();
            objPlayer.objSync.ResetTargetPos();
        }
        else
        {
            objPlayer.tmCache.position = pos;
            objPlayer.tmCache.rotation = rot;
        }
    }
    /// <summary>팀별 플레이어 리스폰 위치 반환.</summary>
    public void GetPlayerRespawnPos(PunTeams.Team team, out Vector3 pos, out Quaternion rot, int seed)
    {
        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;

        // 자유 전투면
        if (SACSVMap.E_MODE.FreeForAll == csvMap.mode.value)
        {
            // 팀이 다시 없음
            team = PunTeams.Team.none;
        }

        // An unknown team, or a group set that is not assigned, yields the origin with identity
        // rotation.
        S_Respawn stRespawn = null;
        switch(team)
        {
            case PunTeams.Team.none : // 일반
                stRespawn = this.respawnNone;
                break;
            case PunTeams.Team.red : // 레드팀
                stRespawn = this.respawnRed;
                break;
            case PunTeams.Team.blue : // 블루팀
                stRespawn = this.respawnBlue;
                break;
            default : // 오류
                pos = Vector3.zero;
                rot = Quaternion.identity;
                return;
        }
        if (null == stRespawn)
        {
            pos = Vector3.zero;
            rot = Quaternion.identity;
            return;
        }
        // 시드값이 0 아니면
        if (0 != seed)
        {
            // 시드 적용
            UnityEngine.Random.InitState(seed);
        }
        // 팀 랜덤
        int sel = UnityEngine.Random.Range(0, stRespawn.index.Length);
        // 팀내 랜덤
        int subSel = 0;
        // sel picks from all groups, not from the shuffled order. With seed 0 nothing was reseeded
        // above, so these picks continue from the current shared random state.
        switch (csvMap.type.value)
        {
            case SACSVMap.E_TYPE.Blackout : // 배틀로얄
            {
                // The point comes from GetItemRespawnPos, seeded with the room's update timestamp;
                // this replaces any seed applied above. That picker excludes the used points of
                // group sel and marks the new one used. It counts points in respawnNone, so
                // stRespawn's group sel needs at least as many points.
                this.GetItemRespawnPos(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp, sel, out subSel);
                pos = stRespawn.index[sel].tmPos[subSel].position;
                rot = stRespawn.index[sel].tmPos[subSel].rotation;
                
                // Each chosen point is recorded as a group and point pair, so every pick is kept.
                this.m_listBlackOutPlayer.Add(sel);
                this.m_listBlackOutPlayer.Add(subSel);
            }
                break;
            case SACSVMap.E_TYPE.Antenna : // 안테나
            case SACSVMap.E_TYPE.Practice : // 연습맵
            {
                // Antenna and Practice maps pick a point inside the group from the same random
                // stream and record no used points.
                subSel = UnityEngine.Random.Range(0, stRespawn.index[sel].tmPos.Length);
                pos = stRespawn.index[sel].tmPos[subSel].position;
                rot = stRespawn.index[sel].tmPos[subSel].rotation;
            }
                break;
            default : // 오류
            {
                pos = Vector3.zero;
                rot = Quaternion.identity;
            }
                break;
        }
    }
    /// <summary>타입별 아이템 리스폰 위치 반환.</summary>
    public Vector3 GetItemRespawnPos(int seed, int index, out int sel)
    {
        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        switch (csvMap.type.value)
        {
            case SACSVMap.E_TYPE.Blackout : // 배틀로얄
                {
                    List<int> listUse = null;
                    // Rebuilds the candidates as every point number of group index in respawnNone,
                    // then removes the used ones. Example: 5 points with 1 and 3 used leave
                    // [0,2,4], and a draw of 1 returns point 2.
                    this.m_listRespawnTable.Clear();
                    for (int i = 0; i < this.respawnNone.index[index].tmPos.Length; ++i)
                    {
                        this.m_listRespawnTable.Add(i);
                    }
                    if (this.m_hasUseRespawnPos.TryGetValue(index, out listUse))
                    {
                        for (int i = 0, max = listUse.Count; i < max; ++i)
                        {
                            this.m_listRespawnTable.Remove(listUse[i]);
                        }
                    }
                    else
                    {
                        // A group seen for the first time gets an empty used list registered,
                        // which the pick below fills.
                        listUse = new List<int>();
                        this.m_hasUseRespawnPos.Add(index, listUse);
                    }
                    // When every point of the group is used, the table is empty and the read below
                    // throws.
                    UnityEngine.Random.InitState(seed);
                    int sel2 = UnityEngine.Random.Range(0, this.m_listRespawnTable.Count);
                    // The chosen point is recorded as used and returned through sel, so
                    // RemoveUseRespawnPos(index, sel) can free it later.
                    listUse.Add(this.m_listRespawnTable[sel2]);
                    sel = this.m_listRespawnTable[sel2];
                    return this.respawnNone.index[index].tmPos[this.m_listRespawnTable[sel2]].position;
                }
            case SACSVMap.E_TYPE.Antenna : // 안테나
            case SACSVMap.E_TYPE.Practice : // 연습맵
                // These map types use the seeded weapon picker over respawnItemBox, which records
                // no used points.
                return this.GetWeaponRespawnPos(seed, index, out sel);
            default : // 그외
                // Other map types return the origin with sel 0.
                sel = 0;
                return Vector3.zero;
        }
    }
    /// <summary>타입별 아이템 리스폰 위치 반환.</summary>
    public Vector3 GetItemRespawnPos(int index, int sel)
    {
        // Replays a stored sel against the table that the seeded overload uses for the current map
        // type, without touching the used lists.
        SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        switch (csvMap.type.value)
        {
            case SACSVMap.E_TYPE.Blackout : // 배틀로얄
                return this.respawnNone.index[index].tmPos[sel].position;
            case SACSVMap.E_TYPE.Antenna : // 안테나
            case SACSVMap.E_TYPE.Practice : // 연습맵
                return this.GetWeaponRespawnPos(index, sel);
        }
        return Vector3.zero;
    }
    /// <summary>리스폰 게이트 제거.</summary>
    public void RemoveUseRespawnPos(int index, int sel)
    {
        // Frees one point of a group. Unknown groups and points not in the list are ignored, and
        // List.Remove drops only the first match.
        List<int> listUse = null;
        if (this.m_hasUseRespawnPos.TryGetValue(index, out listUse))
        {
            listUse.Remove(sel);
        }
    }
}

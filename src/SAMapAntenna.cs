/*
 * Extends the base map for antenna maps. Besides item boxes, it links heal boxes, one antenna per
 * team, and per-team defences and rockets to this map, and builds lookup tables for the antennas
 * and defences. The lifecycle overrides call the base first and then enable, disable, initialise
 * or destroy the extra objects that each step covers, skipping null slots. The query methods find
 * a same-team antenna or defence within reach of a player, split by whether its repairEndTimestamp
 * is zero. They also convert between a defence object and its encoded number.
 */
using System.Collections.Generic;

using UnityEngine;

public class SAMapAntenna : SAMap
{
    /// <summary>
    /// The like box is only enabled and disabled together with the map in this class.
    /// </summary>
    public SAMapObjectLikeBox likeBox = null;
    public SAMapObjectHealBox[] healBox = null;
    /// <summary>
    /// Awake registers the antennas under key 1 (red) and key 2 (blue).
    /// </summary>
    public SAMapObjectAntenna antennaRed = null;
    public SAMapObjectAntenna antennaBlue = null;
    /// <summary>
    /// Defences are keyed by their own index field, not by their array slot, so those values have
    /// to be unique across both teams for every defence to be findable.
    /// </summary>
    public SAMapObjectDefence[] defenceRed = null;
    public SAMapObjectDefence[] defenceBlue = null;
    /// <summary>
    /// Awake numbers rockets from 1 within each team, and FindRocket subtracts 1 to reach the slot.
    /// </summary>
    public SAMapObjectRocket[] rocketRed = null;
    public SAMapObjectRocket[] rocketBlue = null;

    //.안테나 해시
    private Dictionary<int, SAMapObjectAntenna> m_hashAntenna = null;
    private Dictionary<int, SAMapObjectDefence> m_hashDefence = null;

    /// <summary>안테나 해시 프로퍼티.</summary>
    public Dictionary<int, SAMapObjectAntenna> hashAntenna
    {
        get { return this.m_hashAntenna; }
    }
    public Dictionary<int, SAMapObjectDefence> hashDefence
    {
        get { return this.m_hashDefence; }
    }

    /// <summary>깨우기.</summary>
    public override void Awake()
    {
        base.Awake();

        // Heal boxes get their array slot as index, like item boxes, but are not entered into any
        // lookup table.
        if (null != this.healBox)
        {
            for (int i = 0; i < this.healBox.Length; ++i)
            {
                if (null == this.healBox[i])
                {
                    continue;
                }
                this.healBox[i].map = this;
                this.healBox[i].index = i;
            }
        }

        // On a fresh table each antenna key is added at most once; the ContainsKey checks only
        // guard the Add calls.
        this.m_hashAntenna = new Dictionary<int, SAMapObjectAntenna>();
        if (null != this.antennaRed)
        {
            this.antennaRed.map = this;
            this.antennaRed.team = PunTeams.Team.red;
            if (false == this.m_hashAntenna.ContainsKey(1))
            {
                this.m_hashAntenna.Add(1, this.antennaRed);
            }
        }
        if (null != this.antennaBlue)
        {
            this.antennaBlue.map = this;
            this.antennaBlue.team = PunTeams.Team.blue;
            if (false == this.m_hashAntenna.ContainsKey(2))
            {
                this.m_hashAntenna.Add(2, this.antennaBlue);
            }
        }

        // Red defences are added first, so when a red and a blue defence share an index value, the
        // red one is kept.
        this.m_hashDefence = new Dictionary<int, SAMapObjectDefence>();
        if (null != this.defenceRed)
        {
            for (int i = 0; i < this.defenceRed.Length; ++i)
            {
                if (null == this.defenceRed[i])
                {
                    continue;
                }
                this.defenceRed[i].map = this;
                this.defenceRed[i].team = PunTeams.Team.red;
                if (false == this.m_hashDefence.ContainsKey(this.defenceRed[i].index))
                {
                    this.m_hashDefence.Add(this.defenceRed[i].index, this.defenceRed[i]);
                }
            }
        }
        if (null != this.defenceBlue)
        {
            for (int i = 0; i < this.defenceBlue.Length; ++i)
            {
                if (null == this.defenceBlue[i])
                {
                    continue;
                }
                this.defenceBlue[i].map = this;
                this.defenceBlue[i].team = PunTeams.Team.blue;
                if (false == this.m_hashDefence.ContainsKey(this.defenceBlue[i].index))
                {
                    this.m_hashDefence.Add(this.defenceBlue[i].index, this.defenceBlue[i]);
                }
            }
        }
        if (null != this.rocketRed)
        {
            for (int i = 0; i < this.rocketRed.Length; ++i)
            {
                if (null == this.rocketRed[i])
                {
                    continue;
                }
                this.rocketRed[i].map = this;
                this.rocketRed[i].index = i + 1;
                this.rocketRed[i].team = PunTeams.Team.red;
            }
        }
        if (null != this.rocketBlue)
        {
            for (int i = 0; i < this.rocketBlue.Length; ++i)
            {
                if (null == this.rocketBlue[i])
                {
                    continue;
                }
                this.rocketBlue[i].map = this;
                this.rocketBlue[i].index = i + 1;
                this.rocketBlue[i].team = PunTeams.Team.blue;
            }
        }
    }
    /// <summary>활성화.</summary>
    public override void OnEnable()
    {
        // Antennas are not toggled here. Only the like box, heal boxes, defences and rockets
        // follow the map's enabled state.
        base.OnEnable();

        if (null != this.likeBox)
        {
            this.likeBox.enabled = true;
        }
        if (null != this.healBox)
        {
            for (int i = 0; i < this.healBox.Length; ++i)
            {
                if (null != this.healBox[i])
                {
                    this.healBox[i].enabled = true;
                }
            }
        }
        if (null != this.defenceRed)
        {
            for (int i = 0; i < this.defenceRed.Length; ++i)
            {
                if (null != this.defenceRed[i])
                {
                    this.defenceRed[i].enabled = true;
                }
            }
        }
        if (null != this.defenceBlue)
        {
            for (int i = 0; i < this.defenceBlue.Length; ++i)
            {
                if (null != this.defenceBlue[i])
                {
                    this.defenceBlue[i].enabled = true;
                }
            }
        }
        if (null != this.rocketRed)
        {
            for (int i = 0; i < this.rocketRed.Length; ++i)
            {
                if (null != this.rocketRed[i])
                {
                    this.rocketRed[i].enabled = true;
                }
            }
        }
        if (null != this.rocketBlue)
        {
            for (int i = 0; i < this.rocketBlue.Length; ++i)
            {
                if (null != this.rocketBlue[i])
                {
                    this.rocketBlue[i].enabled = true;
                }
            }
        }
    }
    /// <summary>비활성화.</summary>
    public override void OnDisable()
    {
        // The same objects that OnEnable turns on are turned off here, again leaving out the
        // antennas.
        base.OnDisable();

        if (null != this.likeBox)
        {
            this.likeBox.enabled = false;
        }
        if (null != this.healBox)
        {
            for (int i = 0; i < this.healBox.Length; ++i)
            {
                if (null != this.healBox[i])
                {
                    this.healBox[i].enabled = false;
                }
            }
        }
        if (null != this.defenceRed)
        {
            for (int i = 0; i < this.defenceRed.Length; ++i)
            {
                if (null != this.defenceRed[i])
                {
                    this.defenceRed[i].enabled = false;
                }
            }
        }
        if (null != this.defenceBlue)
        {
            for (int i = 0; i < this.defenceBlue.Length; ++i)
            {
                if (null != this.defenceBlue[i])
                {
                    this.defenceBlue[i].enabled = false;
                }
            }
        }
        if (null != this.rocketRed)
        {
            for (int i = 0; i < this.rocketRed.Length; ++i)
            {
                if (null != this.rocketRed[i])
                {
                    this.rocketRed[i].enabled = false;
                }
            }
        }
        if (null != this.rocketBlue)
        {
            for (int i = 0; i < this.rocketBlue.Length; ++i)
            {
                if (null != this.rocketBlue[i])
                {
                    this.rocketBlue[i].enabled = false;
                }
            }
        }
    }
    /// <summary>초기화.</summary>
    public override void Init()
    {
        // Base Init enables the map, runs CheckCreate on the item boxes and releases the recorded
        // spawn points. Of the extra objects, only heal boxes get CheckCreate.
        base.Init();

        if (null != this.healBox)
        {
            for (int i = 0; i < this.healBox.Length; ++i)
            {
                // Like the other healBox loops, this one skips null slots.
                if (null != this.healBox[i])
                {
                    this.healBox[i].CheckCreate();
                }
            }
        }
    }
    /// <summary>파괴.</summary>
    public override void Destroy()
    {
        // After the base item boxes, heal boxes, defences, rockets and both antennas are
        // destroyed. The like box is not destroyed in this class.
        base.Destroy();

        if (null != this.healBox)
        {
            for (int i = 0; i < this.healBox.Length; ++i)
            {
                if (null != this.healBox[i])
                {
                    this.healBox[i].Destroy();
                }
            }
        }
        if (null != this.defenceRed)
        {
            for (int i = 0; i < this.defenceRed.Length; ++i)
            {
                if (null != this.defenceRed[i])
                {
                    this.defenceRed[i].Destroy();
                }
            }
        }
        if (null != this.defenceBlue)
        {
            for (int i = 0; i < this.defenceBlue.Length; ++i)
            {
                if (null != this.defenceBlue[i])
                {
                    this.defenceBlue[i].Destroy();
                }
            }
        }
        if (null != this.rocketRed)
        {
            for (int i = 0; i < this.rocketRed.Length; ++i)
            {
                if (null != this.rocketRed[i])
                {
                    this.rocketRed[i].Destroy();
                }
            }
        }
        if (null != this.rocketBlue)
        {
            for (int i = 0; i < this.rocketBlue.Length; ++i)
            {
                if (null != this.rocketBlue[i])
                {
                    this.rocketBlue[i].Destroy();
                }
            }
        }

        if (null != this.antennaRed)
        {
            this.antennaRed.Destroy();
        }
        if (null != this.antennaBlue)
        {
            this.antennaBlue.Destroy();
        }
    }
    /// <summary>안테나 검색.</summary>
    public SAMapObjectAntenna FindAntenna(int index)
    {
        // Only keys 1 and 2 can exist, so any other value returns null.
        SAMapObjectAntenna obj = null;
        if (this.m_hashAntenna.TryGetValue(index, out obj))
        {
            return obj;
        }
        return null;
    }
    /// <summary>수리 가능한 안테나 번호를 반환한다.</summary>
    public int GetEnableBatteryPlaceAntenna(SAObjectPlayer objPlayer)
    {
        // Returns the key of the first same-team antenna, in enumeration order, with a nonzero
        // repairEndTimestamp whose position lies strictly closer than half of atennaSize. If there
        // is none, it returns -1. Example: an atennaSize of 6 gives a reach of 3, so a player 2.5
        // away qualifies and one 3.0 away does not.
        int ret = -1;
        foreach (KeyValuePair<int, SAMapObjectAntenna> pair in this.m_hashAntenna)
        {
            if (null == pair.Value)
            {
                continue;
            }
            if (objPlayer.team != pair.Value.team)
            {
                continue;
            }
            // 안테나가 활성화 되어있지 않는데
            if (0 == pair.Value.repairEndTimestamp)
            {
                continue;
            }
            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (csvMap.atennaSize.value * 0.5f > (pair.Value.tmCache.position - objPlayer.tmCache.position).magnitude)
            {
                ret = pair.Key;
                break;
            }
        }
        return ret;
    }
    /// <summary>좋아요 가능한 안테나 번호를 반환한다.</summary>
    public int GetEnableLikePlace(SAObjectPlayer objPlayer)
    {
        // Mirrors the battery check, except that only same-team antennas with a repairEndTimestamp
        // of zero qualify. The reach is again half of atennaSize.
        int ret = -1;
        foreach (KeyValuePair<int, SAMapObjectAntenna> pair in this.m_hashAntenna)
        {
            if (null == pair.Value)
            {
                continue;
            }
            if (objPlayer.team != pair.Value.team)
            {
                continue;
            }
            if (0 != pair.Value.repairEndTimestamp)
            {
                continue;
            }
            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (csvMap.atennaSize.value * 0.5f > (pair.Value.tmCache.position - objPlayer.tmCache.position).magnitude)
            {
                ret = pair.Key;
                break;
            }
        }
        return ret;
    }
    /// <summary>디펜스 검색.</summary>
    public SAMapObjectDefence FindDefence(int index)
    {
        SAMapObjectDefence obj = null;
        if (this.m_hashDefence.TryGetValue(index, out obj))
        {
            return obj;
        }
        return null;
    }
    /// <summary>수리 가능한 디펜스 번호를 반환한다.</summary>
    public int GetEnableBatteryPlaceDefence(SAObjectPlayer objPlayer)
    {
        // Uses the same rules for defences. The reach works out to objDefence.size, since size *
        // 2.0 * 0.5 equals size; a defence of size 4 accepts players closer than 4.
        int ret = -1;
        foreach (KeyValuePair<int, SAMapObjectDefence> pair in this.m_hashDefence)
        {
            if (null == pair.Value)
            {
                continue;
            }
            if (objPlayer.team != pair.Value.team)
            {
                continue;
            }
            if (0 == pair.Value.repairEndTimestamp)
            {
                continue;
            }
            if (pair.Value.objDefence.size * 2.0f * 0.5f > (pair.Value.tmCache.position - objPlayer.tmCache.position).magnitude)
            {
                ret = pair.Key;
                break;
            }
        }
        return ret;
    }
    /// <summary>디펜스가 있는 인덱스를 반환한다.</summary>
    public int GetDefenceIndex(SAMapObjectDefence mapObjDefence)
    {
        // Encodes the slot and the team as (sel + 1) * 10 plus the team's enum value. Example:
        // slot 2 gives 30 plus the team value, and slot 0 gives 10 plus the team value.
        int sel = this.GetDefenceSel(mapObjDefence);
        if (-1 != sel)
        {
            return (sel + 1) * 10 + (int)mapObjDefence.team;
        }
        return -1;
    }
    /// <summary>디펜스의 Sel 인덱스를 반환한다.</summary>
    public int GetDefenceSel(SAMapObjectDefence mapObjDefence)
    {
        // Searches only the array that matches the defence's team field, comparing by reference.
        // Null input, a team other than red or blue, or no match all return -1.
        if (null != mapObjDefence)
        {
            switch (mapObjDefence.team)
            {
                case PunTeams.Team.red :
                    for (int i = 0; i < this.defenceRed.Length; ++i)
                    {
                        if (this.defenceRed[i] == mapObjDefence)
                        {
                            return i;
                        }
                    }
                    break;
                case PunTeams.Team.blue :
                    for (int i = 0; i < this.defenceBlue.Length; ++i)
                    {
                        if (this.defenceBlue[i] == mapObjDefence)
                        {
                            return i;
                        }
                    }
                    break;
            }
        }
        return -1;
    }
    /// <summary>로켓 검색.</summary>
    public SAMapObjectRocket FindRocket(PunTeams.Team team, int index)
    {
        // index is the number that Awake assigned from 1, so index 1 reads slot 0. An index
        // outside 1 to Length throws, and teams other than red and blue return null.
        switch (team)
        {
            case PunTeams.Team.red :
                return this.rocketRed[index - 1];
            case PunTeams.Team.blue :
                return this.rocketBlue[index - 1];
        }
        return null;
    }
}

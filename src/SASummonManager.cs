/*
 * Tracks active summoned objects by index, creating them from pooled prefabs, syncing them from
 * snapshots, and removing them. Add configures a summon from CSV summon and skill data and
 * enforces a per-sender limit. It also keeps only the yaw of the rotation and may shake the camera
 * for the local player. GetDataList turns the live set into S_Summon records, and AddDataList
 * applies such a snapshot. AddDataList removes summons missing from the snapshot and raises
 * allocIndex to the highest index seen. Destroy returns every object to the pool and resets
 * allocIndex to 0.
 */
using System.Collections.Generic;

using UnityEngine;

public class SASummonManager
{
    /// <summary>
    /// With this start value, the first locally allocated index is 100001.
    /// </summary>
    private const int ALLOC_INDEX_INIT = 100000;

    private GCryptValue<int> m_cvAllocIndex = new GCryptValue<int>();
    private Dictionary<int, SAObjectSummon> m_hashData = new Dictionary<int, SAObjectSummon>();
    private GList<int> m_listDelete = new GList<int>();
    /// <summary>
    /// Summon index to sender ID, written on each Add; Remove leaves entries here, and only Destroy
    /// clears them.
    /// </summary>
    private Dictionary<int, int> m_hashPlayerIndex = new Dictionary<int, int>();

    public Dictionary<int, SAObjectSummon> hashData { get { return m_hashData; } }
    public int allocIndex { get { return m_cvAllocIndex.value; } set { m_cvAllocIndex.value = value; } }
    /// <summary>
    /// Pre-increments and stores: with allocIndex at 100000 this returns 100001 and leaves 100001.
    /// </summary>
    public int nextAllocIndex { get { return ++allocIndex; } }

    public SASummonManager()
    {
        allocIndex = ALLOC_INDEX_INIT; // alloc index
    }

    public void Destroy()
    {
        if (0 < m_hashData.Count)
        {
            foreach (KeyValuePair<int, SAObjectSummon> param in m_hashData)
            {
                if (null != param.Value)
                {
                    param.Value.Destroy();
                    // Hands the object back to the play manager's pool under tmCache.
                    GSingletonMono<SAPlayManager>.Inst.pool.Remove(param.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                }
            }
            // Cleared after the loop, because changing the dictionary inside foreach would throw.
            m_hashData.Clear();
        }
        // Resets to 0, not ALLOC_INDEX_INIT, so indexes allocated after Destroy start at 1.
        allocIndex = 0;
        m_hashPlayerIndex.Clear();
    }

    /// <summary>
    /// Builds a fresh snapshot of each non-null summon, taking position and rotation from tmCache.
    /// </summary>
    public Dictionary<int, SAData.S_Summon> GetDataList()
    {
        Dictionary<int, SAData.S_Summon> hashData = new Dictionary<int, SAData.S_Summon>();
        foreach (KeyValuePair<int, SAObjectSummon> param in m_hashData)
        {
            if (null == param.Value) { continue; }
            SAData.S_Summon stData = new SAData.S_Summon();
            stData.index = param.Key;
            stData.sendType = param.Value.sendType;
            stData.senderIndex = param.Value.senderIndex;
            stData.id = param.Value.csv.id.value;
            stData.hp = param.Value.hp;
            stData.createTimestamp = param.Value.createTimestamp;
            stData.charID = param.Value.charID;
            stData.skillID = param.Value.skillID;
            stData.costumeBuffID = param.Value.costumeBuffID;
            stData.damage = param.Value.damage;
            stData.heal = param.Value.heal;
            stData.SetPos(param.Value.tmCache.position);
            stData.SetRot(param.Value.tmCache.rotation);
            hashData.Add(param.Key, stData);
        }
        return hashData;
    }
    public void AddDataList(Dictionary<int, SAData.S_Summon> hashData)
    {
        // A null or empty snapshot tears everything down, which includes resetting allocIndex to
        // 0.
        if (null == hashData || 0 == hashData.Count) { Destroy(); return; }

        List<SAObjectSummon> listRemove = new List<SAObjectSummon>();
        // Removals are collected first, because Remove edits m_hashData and cannot run during this
        // enumeration.
        foreach (KeyValuePair<int, SAObjectSummon> param in m_hashData)
        {
            if (false == hashData.ContainsKey(param.Key)) { listRemove.Add(param.Value); }
        }

        if (0 < listRemove.Count)
        {
            for (int i = 0, max = listRemove.Count; i < max; i++) { Remove(listRemove[i]); }
            listRemove.Clear();
        }

        foreach (KeyValuePair<int, SAData.S_Summon> param in hashData)
        {
            SAData.S_Summon stData = param.Value;
            // Add reuses a summon already at this index and reconfigures it, or creates one,
            // keeping the snapshot's index.
            SAObjectSummon obj = Add(stData.index, stData.sendType, stData.senderIndex, stData.id,
                stData.GetPos(), stData.GetRot(), stData.charID, stData.skillID, stData.damage, stData.heal, stData.costumeBuffID, stData.createTimestamp);
            // Add does not set hp, so it is restored here; obj is null when the CSV type is not
            // one of the three handled.
            if (null != obj) { obj.hp = stData.hp; }
            // With allocIndex 100003 and a snapshot index of 100007, allocIndex becomes 100007 and
            // the next local index is 100008.
            allocIndex = Mathf.Max(allocIndex, stData.index);
        }
    }
    public SAObjectSummon Add(SAObject.E_OBJECT sendType, int senderID, int id, Vector3 pos, Quaternion rot, int charID, int skillID, int damage, int heal = 0, int costumeBuffID = 0)
    {
        // A new local summon gets the next index and the current Photon timestamp.
        return Add(nextAllocIndex, sendType, senderID, id, pos, rot, charID, skillID, damage, heal, costumeBuffID, GSingletonPun<GPhotonManager>.Inst.timeStamp);
    }
    public SAObjectSummon Add(int index, SAObject.E_OBJECT sendType, int senderID, int id, Vector3 pos, Quaternion rot, int charID, int skillID, int damage, int heal, int costumeBuffID, int createTimestamp)
    {
        SACSVSummon.S_Data csvData = GSingleton<SACSVManager>.Inst.summon.GetData(id);

        // Enforces maxCount per sender. With maxCount 2 and two existing summons, the first one
        // found is removed and the break ends the scan. The summon's own index is not counted, so
        // a sync that refreshes it in place removes nothing.
        if (0 < csvData.maxCount.value)
        {
            // m_listDelete is a shared buffer and is cleared before each scan.
            m_listDelete.Clear();
            foreach (KeyValuePair<int, SAObjectSummon> param in m_hashData)
            {
                if (param.Value.senderIndex == senderID && param.Key != index)
                {
                    m_listDelete.Add(param.Key);
                    // The break is required, since Remove changes m_hashData and the foreach must
                    // not continue afterwards.
                    if (csvData.maxCount.value <= m_listDelete.Count) { Remove(m_listDelete[0]); break; }
                }
            }
        }

        SAObjectSummon obj = Find(index);
        if (null == obj)
        {
            switch (csvData.type.value)
            {
                case SACSVSummon.E_TYPE.Bomb: obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonBomb>(csvData.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache); break;
                case SACSVSummon.E_TYPE.Area: obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonArea>(csvData.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache); break;
                case SACSVSummon.E_TYPE.Object: obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSummonObject>(csvData.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache); break;
                // Unknown types return null before anything is registered.
                default: return null;
            }
            m_hashData.Add(index, obj);
        }

        SACSVSkill.S_Data skillData = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);

        Vector3 euler = rot.eulerAngles;

        obj.index = index;
        obj.sendType = sendType;
        obj.senderIndex = senderID;
        obj.senderTeam = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderID);
        obj.target = skillData.target.value;
        obj.csv = csvData;
        obj.createTimestamp = createTimestamp;
        obj.charID = charID;
        obj.skillID = skillID;
        obj.costumeBuffID = costumeBuffID;
        obj.damage = damage;
        obj.heal = heal;
        obj.tmCache.position = pos;
        // Only yaw is kept: euler angles (30, 90, 10) become (0, 90, 0).
        obj.tmCache.rotation = Quaternion.Euler(new Vector3(0, euler.y, 0));
        obj.tmCache.localScale = Vector3.one;
        obj.enabled = true;
        obj.gameObject.SetActive(true);
        // The HP bar is shown only for summons that have a positive maxHP.
        if (0 < obj.maxHP) { obj.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default); }

        // camerashake
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer &&
            senderID == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
            // The local player's own summons use myCameraShakeTime and skip the area search.
            if (0f < csvData.myCameraShakeTime.value && null != GSingletonMono<SAPlayManager>.Inst.cameraShake)
            {
                GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csvData.myCameraShakeTime.value;
                GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
            }
        }
        else if (0f < csvData.cameraShakeTime.value)
        {
            bool isBlackOut = GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout;
            // Other senders' summons shake the camera only if myPlayer lies within a full-circle
            // search of radius size × 0.5; a size of 4 gives a radius of 2.
            GList<SAObject> listObject = GSingletonMono<SAPlayManager>.Inst.Search(
                pos, Vector3.forward, Quaternion.identity, 360f, csvData.size.value * 0.5f, 0f,
                obj.index, obj.type, PunTeams.Team.none, SACSVSkill.E_TARGET.Both, true, isBlackOut);
            if (null != listObject)
            {
                if (0 < listObject.Count)
                {
                    for (int i = 0; i < listObject.Count; i++)
                    {
                        if (listObject[i] == GSingletonMono<SAPlayManager>.Inst.myPlayer)
                        {
                            if (null != GSingletonMono<SAPlayManager>.Inst.cameraShake)
                            {
                                GSingletonMono<SAPlayManager>.Inst.cameraShake.shakeTime = csvData.cameraShakeTime.value;
                                GSingletonMono<SAPlayManager>.Inst.cameraShake.enabled = true;
                            }
                            break;
                        }
                    }
                }
            }
        }

        // Recorded on every Add, including in-place updates from a sync.
        m_hashPlayerIndex[index] = senderID;
        return obj;
    }
    public void Remove(int index)
    {
        Remove(Find(index));
    }
    public void Remove(SAObjectSummon obj)
    {
        if (null == obj) { return; }
        // Remove drops the entry from m_hashData but leaves its sender in m_hashPlayerIndex.
        obj.Destroy();
        GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
        obj.enabled = false;
        m_hashData.Remove(obj.index);
    }
    public SAObjectSummon Find(int index)
    {
        SAObjectSummon summon = null;
        if (m_hashData.TryGetValue(index, out summon))
        {
            // A null entry is dropped from the map, and null is returned.
            if (null == summon) { m_hashData.Remove(index); }
            return summon;
        }
        return null;
    }

    public int GetPlayerIndex(int summonIndex)
    {
        int index = 0;
        // Unknown summon indexes yield 0.
        if (m_hashPlayerIndex.TryGetValue(summonIndex, out index)) { return index; }
        return 0;
    }
}

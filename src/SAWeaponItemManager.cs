/*
 * Tracks the weapon items that are live in play, keyed by an index, and takes their objects from
 * the play manager's pool and returns them to it. New items take the next value of a counter held
 * in a GCryptValue, while the index overload of Add and AddDataList keep the index they are given.
 * GetDataList copies every live item into plain data. AddDataList applies such a copy by removing
 * items missing from it and adding or moving the rest.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>아이템 매니저.</summary>
public class SAWeaponItemManager
{
    /// <summary>현재 인덱스.</summary>
    private GCryptValue<int> m_cvAllocIndex = null;
    /// <summary>해시 데이터.</summary>
    private Dictionary<int, SAObjectWeaponItem> m_hashData = new Dictionary<int, SAObjectWeaponItem>();
    /// <summary>검색 리스트.</summary>
    private GList<SAObjectWeaponItem> m_listSearchItem = new GList<SAObjectWeaponItem>();

    /// <summary>해시 데이터 프로퍼티.</summary>
    public Dictionary<int, SAObjectWeaponItem> hashData
    {
        get { return this.m_hashData; }
    }
    /// <summary>현재 인덱스 프로퍼티.</summary>
    public int allocIndex
    {
        get { return this.m_cvAllocIndex.value; }
        set { this.m_cvAllocIndex.value = value; }
    }
    /// <summary>새로운 인덱스 프로퍼티.</summary>
    public int nextAllocIndex
    {
        // Pre-increments, so after Destroy resets the counter to 0, the first new item gets index
        // 1.
        get { int index = ++this.allocIndex; return index; }
    }

    /// <summary>파괴.</summary>
    public void Destroy()
    {
        // Each live item is destroyed and returned to the pool before the table is cleared. The
        // counter is then reset so that indices start over.
        if (0 < this.m_hashData.Count)
        {
            foreach (KeyValuePair<int, SAObjectWeaponItem> pair in this.m_hashData)
            {
                if (null != pair.Value)
                {
                    pair.Value.Destroy();
                    GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectWeaponItem>(pair.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                }
            }
            this.m_hashData.Clear();
        }
        this.allocIndex = 0;
    }
    /// <summary>데이터 리스트 반환.</summary>
    public Dictionary<int, SAData.S_WeaponItem> GetDataList()
    {
        // Returns a new dictionary with the same keys as the live table, skipping null entries.
        // Each entry records the index, item id, posIndex, position and rotation.
        Dictionary<int, SAData.S_WeaponItem> hashData = new Dictionary<int, SAData.S_WeaponItem>();
        foreach (KeyValuePair<int, SAObjectWeaponItem> pair in this.m_hashData)
        {
            if (null == pair.Value)
            {
                continue;
            }
            SAData.S_WeaponItem stData = new SAData.S_WeaponItem();
            stData.index = pair.Value.index;
            stData.itemID = pair.Value.csv.id.value;
            stData.posIndex = pair.Value.posIndex;
            stData.SetPos(pair.Value.tmCache.position);
            stData.SetRot(pair.Value.tmCache.rotation);
            hashData.Add(pair.Key, stData);
        }
        return hashData;
    }
    /// <summary>데이터 리스트 추가.</summary>
    public void AddDataList(Dictionary<int, SAData.S_WeaponItem> hashData)
    {
        // A null or empty copy removes every live item and resets the counter.
        if (null == hashData || 0 == hashData.Count)
        {
            this.Destroy();
            return;
        }
        List<SAObjectWeaponItem> listGarbage = new List<SAObjectWeaponItem>();
        // Items missing from the copy are collected first and removed afterwards, because Remove
        // changes m_hashData and a dictionary cannot change while it is being enumerated.
        foreach (KeyValuePair<int, SAObjectWeaponItem> pair in this.m_hashData)
        {
            if (false == hashData.ContainsKey(pair.Key))
            {
                listGarbage.Add(pair.Value);
            }
        }
        if (0 < listGarbage.Count)
        {
            for (int i = 0, max = listGarbage.Count; i < max; ++i)
            {
                this.Remove(listGarbage[i]);
            }
            listGarbage.Clear();
        }
        foreach (KeyValuePair<int, SAData.S_WeaponItem> pair in hashData)
        {
            // Each entry is added, or moved if its index already exists. The stored position is
            // used as both start and end, and the stored rotation is not applied.
            this.Add(pair.Value.index, pair.Value.GetPos(), pair.Value.GetPos(), pair.Value.itemID, pair.Value.posIndex);
        }
    }
    /// <summary>추가.</summary>
    public SAObjectWeaponItem Add(Vector3 pos, Vector3 target, int itemID, int posIndex)
    {
        int index = this.nextAllocIndex;
        SAObjectWeaponItem obj = this.Add(index, pos, target, itemID, posIndex);
        return obj;
    }
    /// <summary>추가.</summary>
    public SAObjectWeaponItem Add(int index, Vector3 pos, Vector3 target, int itemID, int posIndex)
    {
        // An existing object with this index is reused and only moved. Otherwise a new object is
        // taken from the pool using the prefab in the item's CSV row and registered under index.
        SAObjectWeaponItem obj = this.Find(index);
        if (null == obj)
        {
            SACSVInGameItem.S_Data csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(itemID);
            obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeaponItem>(csv.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache);
            if (null != obj)
            {
                obj.enabled = true;
                obj.index = index;
                obj.csv = csv;
                this.m_hashData.Add(index, obj);
            }
        }
        if (null != obj)
        {
            obj.posIndex = posIndex;
            obj.beginPos = pos;
            obj.endPos = target;
            obj.tmCache.position = pos;
            obj.tmCache.rotation = Quaternion.identity;
            obj.gameObject.SetActive(true);
            // A posIndex of -1 skips ResetDrop, so the object stays placed at pos.
            if (-1 != posIndex)
            {
                obj.ResetDrop();
            }
        }
        return obj;
    }
    /// <summary>삭제.</summary>
    public bool Remove(int index)
    {
        // An unknown index makes Find return null, so this returns false.
        bool isResult = this.Remove(this.Find(index));
        return isResult;
    }
    /// <summary>삭제.</summary>
    public bool Remove(SAObjectWeaponItem obj)
    {
        if (null != obj)
        {
            // Only an object that is registered under its index is destroyed and returned to the
            // pool; anything else returns false.
            if (this.m_hashData.ContainsKey(obj.index))
            {
                obj.Destroy();
                GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectWeaponItem>(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                this.m_hashData.Remove(obj.index);
                return true;
            }
        }
        return false;
    }
    /// <summary>검색.</summary>
    public SAObjectWeaponItem Find(int index)
    {
        SAObjectWeaponItem obj = null;
        if (this.m_hashData.TryGetValue(index, out obj))
        {
            // A destroyed Unity object compares equal to null, so its stale entry is dropped and
            // null is returned.
            if (null == obj)
            {
                this.m_hashData.Remove(index);
            }
            return obj;
        }
        return null;
    }
    /// <summary>검색.</summary>
    public SAObjectWeaponItem FindRoom(int roomIndex)
    {
        // Returns the first match in dictionary enumeration order.
        GList<SAObjectWeaponItem> listItem = this.FindRoomList(roomIndex);
        if (null != listItem && 0 < listItem.Count)
        {
            return listItem[0];
        }
        return null;
    }
    /// <summary>검색.</summary>
    public GList<SAObjectWeaponItem> FindRoomList(int roomIndex)
    {
        // One shared list is reused, so each FindRoomList or FindRoom call overwrites the previous
        // result. Callers that keep it must copy it.
        this.m_listSearchItem.Clear();
        foreach (KeyValuePair<int, SAObjectWeaponItem> pair in this.m_hashData)
        {
            if (pair.Value.roomIndex == roomIndex)
            {
                this.m_listSearchItem.Add(pair.Value);
            }
        }
        return this.m_listSearchItem;
    }
}

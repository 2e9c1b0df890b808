/*
 * Runs a heal item spawn point. CheckCreate spawns the map's heal item once the respawn timestamp
 * has passed. On the master client, Update then gives the item to the nearest live, active player
 * within the item's size radius: it sends a pickup request that carries the next spawn time and
 * removes the item locally. Writing itemID controls the pooled item: a nonzero ID spawns it if
 * none exists, and 0 returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAMapObjectHealBox : MonoBehaviour
{
    public SAMap map { get; set; }
    public int index { get; set; }

    Transform       m_tmCache;
    public Transform tmCache {
        get {
            if (null == m_tmCache) m_tmCache = transform;
            return m_tmCache;
        } // get
    }

    GCryptValue<int>        m_cvCreateItmeTiemstamp;
    public int createItemTimestamp {
        get { return m_cvCreateItmeTiemstamp.value; }
        set { m_cvCreateItmeTiemstamp.value = value; }
    }

    SAObjectItem            m_objItem;
    public int itemID {
        get { return (null != m_objItem) ? m_objItem.csv.id.value : 0; }
        set {
            if (0 != value) {
                // A nonzero value is ignored while an item exists, even if its ID differs.
                if (null == m_objItem) {
                    var csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(value);
                    if (null != (m_objItem = SAPlayManager.Inst.pool.Add<SAObjectItem>(csv.prefab.value, false, tmCache))) {
                        m_objItem.csv = csv;
                        m_objItem.tmCache.localPosition = Vector3.zero;
                        m_objItem.tmCache.localRotation = Quaternion.identity;
                        m_objItem.tmCache.localScale = Vector3.one;
                        m_objItem.gameObject.SetActive(true);
                    } // if
                } // if
            } else {
                if (null != m_objItem) {
                    m_objItem.Destroy();
                    SAPlayManager.Inst.pool.Remove(m_objItem.gameObject, SAPlayManager.Inst.tmCache);
                    m_objItem = null;
                } // if
            } // if
        } // set
    } // itemID

    GList<SAObjectPlayer>   m_listPlayer = new GList<SAObjectPlayer>();

    void Update() {
        if (false == GPhotonManager.Inst.inRoom) return;
        if (SAPlayManager.Inst.gameOver) return;

        // CheckCreate is evaluated first, so every client spawns the item when it is due; only the
        // master client then looks for a receiver, and only for an item not flagged isDrop.
        if (CheckCreate() && GPhotonManager.Inst.isMasterClient && null != m_objItem && false == m_objItem.isDrop) {
            var pos = tmCache.position;
            foreach (var eachPlayer in SAPlayManager.Inst.hashPlayer) {
                if (null == eachPlayer.Value) continue;

                if (false == eachPlayer.Value.gameObject.activeSelf) continue;
                if (0 >= eachPlayer.Value.hp) continue;
                var dest = eachPlayer.Value.tmCache.position;
                // The distance is stored on the player for the sort below. A player qualifies if
                // the distance is at most the item's size.
                eachPlayer.Value.searchDistance = (pos - dest).magnitude;
                if (m_objItem.size >= eachPlayer.Value.searchDistance) m_listPlayer.Add(eachPlayer.Value);
            } // for

            if (0 < m_listPlayer.Count) {
                // The respawn time is hpItemPeriod seconds ahead; for example, 30 gives now +
                // 30000.
                var createTime = Mathf.CeilToInt(SAPlayManager.Inst.csvMap.hpItemPeriod.value * 1000);
                m_listPlayer.Sort(SAPlayManager.CompareDistance);
                createItemTimestamp = GPhotonManager.Inst.timeStamp + createTime;
                // itemID is read before the next line clears it, so the request carries the picked
                // item's ID along with the nearest player.
                SAPlayManager.Inst.myPlayer.SendGetHealItem(m_listPlayer[0].index, index, itemID, createItemTimestamp);
                itemID = 0;
                m_listPlayer.Clear();
            } // if
        } // if
    } // Update

    public void Destroy() {
        itemID = 0;
    } // Destroy

    public bool CheckCreate() {
        if (0 == GPhotonManager.Inst.roomUpdateTimestamp) return false;

        if (null == m_objItem) {
            // A 0 timestamp means nothing is scheduled, so it becomes now and the item spawns at
            // once.
            if (0 == createItemTimestamp) createItemTimestamp = GPhotonManager.Inst.timeStamp;
            if (createItemTimestamp <= GPhotonManager.Inst.timeStamp) {
                itemID = SAPlayManager.Inst.csvMap.hpItemID.value;
            } // if
        } // if

        // Returns whether an item exists after the attempt.
        return (null != m_objItem);
    } // CheckCreate

    public SAData.S_HealItem GetData() {
        return new SAData.S_HealItem() {
            itemID = itemID,
            createItemTimestamp = createItemTimestamp
        };
    } // GetData
} // SAMapObjectHealBox

/*
 * Manages one team's defence tower slot on an antenna map. It lazily spawns the tower that the map
 * selects, shows a repair countdown while the tower is down, and drives a wake, attack and hide
 * cycle. Update branches on two timestamps. A nonzero repair end runs the repair timer. A nonzero
 * wake time keeps searching for targets and, once due, the master client requests an attack, or a
 * hide if no target is found. With both at 0, the master client requests a wake when an enemy
 * comes in range. This file only sets sendRPC to true, which limits each request to one send.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAMapObjectDefence : MonoBehaviour
{
    public SAMapAntenna map { get; set; }
    public PunTeams.Team team { get; set; }
    public bool sendRPC { get; set; }

    /// <summary>
    /// 0 means unresolved. The index getter fetches the value from the map on first read, and
    /// Destroy resets it to 0.
    /// </summary>
    GCryptValue<int>        m_cvIndex;
    public int index {
        get {
            if (0 == m_cvIndex.value) m_cvIndex.value = map.GetDefenceIndex(this);
            return m_cvIndex.value;
        } // get
    } // index

    Transform       m_tmCache;
    public Transform tmCache {
        get {
            if (null == m_tmCache) m_tmCache = transform;
            return m_tmCache;
        } // get
    }

    SAObjectDefence m_objDefence;
    public SAObjectDefence objDefence {
        get {
            // A selection of -1 deactivates this slot and leaves null, so the spawn is attempted
            // again on every read. Otherwise the CSV row for this team and selection supplies the
            // prefab, HP and tuning, and the tower is reset under this transform and shown with
            // its HP bar.
            if (null == m_objDefence) {
                var sel = map.GetDefenceSel(this);
                if (-1 == sel) gameObject.SetActive(false);
                else {
                    var csv = GSingleton<SACSVManager>.Inst.inGameDefenceObject.GetData(SAPlayManager.Inst.csvMap.GetDefenceID(team, sel));
                    if (null != (m_objDefence = SAPlayManager.Inst.pool.Add<SAObjectDefence>(csv.prefab.value, false, tmCache))) {
                        m_objDefence.mapObjDefence = this;
                        m_objDefence.index = index;
                        m_objDefence.team = team;
                        m_objDefence.csv = csv;
                        m_objDefence.hp = csv.hp.value;
                        m_objDefence.tmCache.localPosition = Vector3.zero;
                        m_objDefence.tmCache.localRotation = Quaternion.identity;
                        m_objDefence.tmCache.localScale = Vector3.one;
                        m_objDefence.gameObject.SetActive(true);
                        m_objDefence.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                    } // if
                } // if
            } // if
            return m_objDefence;
        } // get
    } // objDefence

    SAUIObjectRepair        m_uiRepair;
    public SAUIObjectRepair uiRepair {
        get {
            if (null == m_uiRepair) {
                if (null != (m_uiRepair = GUIManager.Inst.GetPool<SAUIObjectRepair>())) {
                    m_uiRepair.uiWorldToScreen.target = tmCache;
                    m_uiRepair.uiWorldToScreen.wolrdLocalPos = SAConfig.UI_ANTENNA_REPAIR_POS;
                    // Reading objDefence here may spawn the tower; the countdown length is that
                    // tower's regenTime.
                    m_uiRepair.endTime = objDefence.csv.regenTime.value;
                    m_uiRepair.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                } // if
            } // if
            return m_uiRepair;
        } // get
        set {
            if (null == value && null != m_uiRepair) {
                m_uiRepair.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiRepair = null;
            } // if
        } // set
    } // uiRepair

    GCryptValue<int>        m_cvRepairEndTimestamp;
    public int repairEndTimestamp {
        get { return m_cvRepairEndTimestamp.value; }
        set {
            if (0 == value) {
                uiRepair = null;
            }
            m_cvRepairEndTimestamp.value = value;
        } // set
    } // repairEndTimestamp

    GCryptValue<int>        m_cvWakeTimestamp;
    public int wakeTimestamp {
        get { return m_cvWakeTimestamp.value; }
        set {
            // Setting 0 empties the search list, but only when the value actually changes.
            if (m_cvWakeTimestamp.value != value) {
                m_cvWakeTimestamp.value = value;
                if (0 == value) {
                    m_listSearch.Clear();
                }
            } // if
        } // set
    } // wakeTimestamp

    GameObject              m_goDestroyed;

    GList<SAObject>         m_listSearch = new GList<SAObject>();

    public bool enabledBattery {
        // True exactly while a repair is pending.
        get { return (0 != repairEndTimestamp); }
    } // enabledBattery

    public bool hide {
        get {
            // The idle state: neither repairing nor awake.
            if (0 == repairEndTimestamp && 0 == wakeTimestamp) return true;
            return false;
        } // get
    } // hide

    public bool visibleObjDestroyed {
        set {
            if (null != m_goDestroyed && m_goDestroyed.activeSelf != value) {
                m_goDestroyed.SetActive(value);
            } // if
        } // set
    } // visibleObjDestroyed

    void Awake() {
        if (null != (m_goDestroyed = SAPlayManager.Inst.pool.Add(SAPlayManager.Inst.csvMap.prefabTowerDestroy.value, false, tmCache))) {
            var tmCache = m_goDestroyed.transform;
            tmCache.localPosition = Vector3.zero;
            tmCache.localRotation = Quaternion.identity;
            tmCache.localScale = Vector3.one;
        } // if

        // The slot starts idle, and a spawned tower starts hidden at full HP.
        repairEndTimestamp = 0;
        wakeTimestamp = 0;
        if (null != objDefence) {
            objDefence.team = team;
            objDefence.hp = objDefence.maxHP;
            objDefence.SetState(SAObjectDefence.E_STATE.Hide, true);
        } // if
    } // Awake

    void Update() {
        if (false == GPhotonManager.Inst.inRoom) return;
        if (0 == GPhotonManager.Inst.roomUpdateTimestamp) return;
        if (SAPlayManager.Inst.gameOver) return;

        if (0 != repairEndTimestamp) {
            // Timestamps are in milliseconds. At 0 or below, every client resets the tower, with
            // no master-client check: both timestamps and the search list are cleared, and the
            // tower is hidden at full HP with its HP bar shown.
            var leftTime = (repairEndTimestamp - GPhotonManager.Inst.timeStamp) / 1000.0f;
            uiRepair.leftTime = leftTime;
            if (0 >= leftTime) {
                repairEndTimestamp = 0;
                wakeTimestamp = 0;
                m_listSearch.Clear();
                objDefence.team = team;
                objDefence.hp = objDefence.maxHP;
                objDefence.SetState(SAObjectDefence.E_STATE.Hide, true);
                objDefence.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
            } else visibleObjDestroyed = true;
        } else if (0 != wakeTimestamp) {
            var csv = objDefence.csv;
            // While awake, the search runs every frame and the tower aims at the first target
            // found.
            if (_IsSearchTarget(csv.searchDistance.value)) {
                objDefence.targetPos = m_listSearch[0].tmCache.position;
            } // if

            if (wakeTimestamp <= GPhotonManager.Inst.timeStamp) {
                if (0 < m_listSearch.Count) {
                    if (GPhotonManager.Inst.isMasterClient && false == sendRPC) {
                        sendRPC = true;
                        // The attack time is attackDelay seconds ahead; for example, 0.25 at now
                        // 10000 gives 10250, with CeilToInt rounding any fraction up.
                        SAPlayManager.Inst.myPlayer.SendDefenceAttack(index, objDefence.csv.damage.value, SAPlayManager.Inst.GetObjectListToString(m_listSearch), GPhotonManager.Inst.timeStamp + Mathf.CeilToInt(objDefence.csv.attackDelay.value * 1000));
                    } // if
                } else {
                    if (GPhotonManager.Inst.isMasterClient && false == sendRPC) {
                        // The hide waits hideDelay past the wake time, not past now; for example,
                        // wake 5000 and hideDelay 2 hide from 7000 on.
                        if (wakeTimestamp + Mathf.CeilToInt(objDefence.csv.hideDelay.value * 1000) <= GPhotonManager.Inst.timeStamp) {
                            sendRPC = true;
                            SAPlayManager.Inst.myPlayer.SendDefenceHide(index);
                        } // if
                    } // if
                } // if
            } // if
        } else if (SAPlayFuncManager.Inst.enableDefenceAttack && GPhotonManager.Inst.isMasterClient && false == sendRPC && 0 == m_listSearch.Count) {
            // Reached only with both timestamps at 0, attacks enabled, on the master client, with
            // nothing sent yet and an empty list. The wake time is now plus wakeDelay seconds in
            // milliseconds.
            if (_IsSearchTarget(objDefence.csv.searchDistance.value)) {
                sendRPC = true;
                SAPlayManager.Inst.myPlayer.SendDefenceWake(index, GPhotonManager.Inst.timeStamp + Mathf.CeilToInt(objDefence.csv.wakeDelay.value * 1000));
            } // if
        } // if
    } // Update

    public void Destroy() {
        uiRepair = null;

        // Clearing the index makes it resolve again from the map on next read.
        m_cvIndex.value = 0;
        if (null != m_objDefence) {
            m_objDefence.Destroy();
            SAPlayManager.Inst.pool.Remove(m_objDefence.gameObject, SAPlayManager.Inst.tmCache);
            m_objDefence = null;
        } // if
        if (null != m_goDestroyed) {
            SAPlayManager.Inst.pool.Remove(m_goDestroyed, SAPlayManager.Inst.tmCache);
            m_goDestroyed = null;
        } // if
        enabled = false;
    } // Destroy

    public SAData.S_Defence GetData() {
        // Reading index and objDefence here can resolve the index and spawn the tower; hp is 0
        // when no tower exists.
        return new SAData.S_Defence() {
            index = index,
            repairEndTimestamp = repairEndTimestamp,
            wakeTimestamp = wakeTimestamp,
            hp = (null != objDefence) ? objDefence.hp : 0
        };
    } // GetData

    /// <summary>
    /// Searches a full 360 degrees around the slot for enemies within distance, with the Blackout
    /// flag set when the map is Blackout. The results replace m_listSearch. With no tower it
    /// returns false and leaves the list untouched.
    /// </summary>
    bool _IsSearchTarget(float distance) {
        if (null == objDefence) return false;

        var onBlack = false;
        if (SAPlayManager.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout) onBlack = true;
        else onBlack = false;
        var list = SAPlayManager.Inst.Search(tmCache.position, tmCache.forward, tmCache.rotation, 360, distance, 0, index, objDefence.type, team, SACSVSkill.E_TARGET.Enemy, true, onBlack);
        m_listSearch.Clear();
        if (null != list) {
            for (int i = 0, count = list.Count; i < count; ++i) {
                m_listSearch.Add(list[i]);
            } // for
        } // if

        if (0 < m_listSearch.Count) return true;
        return false;
    } // _IsSearchTarget
} // SAMapObjectDefence

/*
 * Keeps one team's antenna slot on the map. The slot holds either a live pooled antenna object or,
 * once that object is removed, a repair countdown widget shown over a destroyed-antenna prefab.
 * Add applies state from Awake or from the network: a nonzero repair end timestamp removes the
 * antenna, and otherwise the team's antenna is spawned or reused and all its fields are
 * overwritten. Update runs only inside a room before game over. It drives the countdown and lets
 * the master client request a new antenna when the countdown ends. GetData packs the slot back
 * into a record.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAMapObjectAntenna : MonoBehaviour
{
    public SAMap map { get; set; }
    public PunTeams.Team team { get; set; }

    Transform       m_tmCache;
    public Transform tmCache {
        get {
            if (null == m_tmCache) m_tmCache = transform;
            return m_tmCache;
        } // get
    }

    SAObjectAntenna         m_objAntenna;
    SAUIObjectRepair        m_uiRepair;

    /// <summary>
    /// Read through repairEndTimestamp. 0 means no repair is pending; any other value is the room
    /// timestamp, in milliseconds, at which repair ends.
    /// </summary>
    GCryptValue<int>        m_cvRepairEndTimestamp;

    GameObject              m_goDestroyed;

    public int repairEndTimestamp {
        get { return m_cvRepairEndTimestamp.value; }
        set {
            // Writing 0 also hides and releases the repair widget through the uiRepair setter, so
            // a finished or cancelled repair leaves no countdown on screen.
            if (0 == value) {
                uiRepair = null;
            }
            m_cvRepairEndTimestamp.value = value;
        } // set
    } // repairEndTimestamp
    public SAObjectAntenna objAntenna {
        get { return m_objAntenna; }
    }
    public SAUIObjectRepair uiRepair {
        // Builds the widget on first read: it takes one from the GUI pool, pins it to this
        // transform at the configured offset, sets its end time from the map's antenna regen time
        // and shows it. If the pool yields null, null is returned and the next read tries again.
        get {
            if (null == m_uiRepair) {
                if (null != (m_uiRepair = GUIManager.Inst.GetPool<SAUIObjectRepair>())) {
                    m_uiRepair.uiWorldToScreen.target = tmCache;
                    m_uiRepair.uiWorldToScreen.wolrdLocalPos = SAConfig.UI_ANTENNA_REPAIR_POS;
                    m_uiRepair.endTime = SAPlayManager.Inst.csvMap.antennaRegenTime.value;
                    m_uiRepair.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
                } // if
            } // if
            return m_uiRepair;
        } // get
        set {
            // Only null is acted on, by hiding the widget and dropping it; assigning any non-null
            // value does nothing.
            if (null == value && null != m_uiRepair) {
                m_uiRepair.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiRepair = null;
            } // if
        } // set
    } // uiRepair

    public bool enabledBattery {
        // True whenever no antenna object exists, meaning the slot is down or waiting for repair.
        get { return null == m_objAntenna; }
    } // enabledBattery

    public bool visibleObjDestroyed {
        set {
            // Toggles the prefab only when its active state differs, and does nothing if the
            // prefab failed to spawn.
            if (null != m_goDestroyed && m_goDestroyed.activeSelf != value) {
                m_goDestroyed.SetActive(value);
            } // if
        } // set
    } // visibleObjDestroyed

    void Awake() {
        // The destroyed prefab is pooled as a child of this slot and reset to local identity so it
        // sits exactly on the slot.
        if (null != (m_goDestroyed = GSingletonMono<SAPlayManager>.Inst.pool.Add(GSingletonMono<SAPlayManager>.Inst.csvMap.prefabAntennaDestroy.value, false, tmCache))) {
            var tmCache = m_goDestroyed.transform;
            tmCache.localPosition = Vector3.zero;
            tmCache.localRotation = Quaternion.identity;
            tmCache.localScale = Vector3.one;
        } // if

        // Starts with a live antenna at full HP in the Respawn state, with all timestamps 0.
        // Update later stamps its createTimestamp.
        Add(0, 0, 0, 0, GSingletonMono<SAPlayManager>.Inst.csvMap.atennaHP.value, SAObjectAntenna.E_STATE.Respawn);
    } // Awake

    void Update() {
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom) return;
        if (GSingletonMono<SAPlayManager>.Inst.gameOver) return;

        if (null == m_objAntenna) {
            if (0 != repairEndTimestamp) {
                if (SAPlayFuncManager.Inst.enableAntennaRepairTime) {
                   // Timestamps are in milliseconds; for example, an end of 65000 at now 60000
                   // gives 5.0 seconds left.
                   var leftTime = (repairEndTimestamp - GPhotonManager.Inst.timeStamp) / 1000.0f;
                    uiRepair.leftTime = leftTime;
                    // Only the master client completes a repair: it zeroes the timestamp, which
                    // drops the widget, and sends the create request. Every other case keeps the
                    // destroyed prefab visible, including a non-master client whose time has run
                    // out.
                    if (0 >= leftTime && GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
                        repairEndTimestamp = 0;
                        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCreateAntenna(team, GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(300));
                    } else visibleObjDestroyed = true;
                } else {
                    // With repair time disabled, the widget switches to its infinity display and
                    // the slot stays down.
                    uiRepair.infinity = true;
                }
            }
        } else if (0 == m_objAntenna.createTimestamp && 0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp) {
            // An antenna created with timestamp 0 is stamped once the room has an update
            // timestamp. For example, a startDelay of 3.5 at now 10000 gives 13500.
            m_objAntenna.createTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value * 1000);
        }
    } // Update

    /// <summary>
    /// Full teardown that differs from Remove. It also drops the widget and the destroyed prefab
    /// and disables this component, so Update stops.
    /// </summary>
    public void Destroy() {
        uiRepair = null;
        if (null != m_objAntenna) {
            m_objAntenna.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objAntenna.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objAntenna = null;
        } // if
        if (null != m_goDestroyed) {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goDestroyed, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_goDestroyed = null;
        } // if
        enabled = false;
    } // Destroy


    public void Add(int createTimestamp, int destroyTimestamp, int updateTimestamp, int repairEndTimestamp, int hp, SAObjectAntenna.E_STATE state) {
        // Stored first so that a 0 clears any leftover widget; a nonzero value means the antenna
        // is down.
        this.repairEndTimestamp = repairEndTimestamp;
        if (0 != repairEndTimestamp) {
            Remove();
        } else {
            if (null == m_objAntenna) {
                var path = string.Empty;
                switch(team) {
                    case PunTeams.Team.red: path = GSingletonMono<SAPlayManager>.Inst.csvMap.prefabAntennaRed.value; break;
                    case PunTeams.Team.blue: path = GSingletonMono<SAPlayManager>.Inst.csvMap.prefabAntennaBlue.value; break;
                }
                // A fresh object is reset under this slot and given hp 0 before the block below
                // fills it in. An existing object is reused without respawning.
                if (null != (m_objAntenna = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectAntenna>(path, false, tmCache))) {
                    m_objAntenna.index = (byte)team;
                    m_objAntenna.mapObjAntenna = this;
                    m_objAntenna.tmCache.localPosition = Vector3.zero;
                    m_objAntenna.tmCache.localRotation = Quaternion.identity;
                    m_objAntenna.tmCache.localScale = Vector3.one;
                    m_objAntenna.hp = 0;
                }
            } // if
            // Runs for both fresh and reused objects, so each call overwrites team, timestamps,
            // state and HP and re-shows the object with its HP bar.
            if (null != m_objAntenna) {
                m_objAntenna.team = team;
                m_objAntenna.createTimestamp = createTimestamp;
                m_objAntenna.destroyTimestamp = destroyTimestamp;
                m_objAntenna.updateTimestamp = updateTimestamp;
                m_objAntenna.state = state;
                m_objAntenna.hp = hp;
                m_objAntenna.enabled = true;
                m_objAntenna.gameObject.SetActive(true);
                m_objAntenna.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed);
            } // if
        } // if
    } // Add

    /// <summary>
    /// Removes only the antenna object. The widget, the destroyed prefab and this component stay,
    /// so Update can run the repair countdown.
    /// </summary>
    public void Remove() {
        if (null == m_objAntenna) return;
        
        m_objAntenna.Destroy();
        GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objAntenna.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
        m_objAntenna.enabled = false;
        m_objAntenna = null;
    } // Remove

    public SAData.S_Antenna GetData() {
        var data = new SAData.S_Antenna();
        data.team = team;
        // Only one side is filled: a live antenna reports its own fields with repairTimestamp 0,
        // while a downed slot reports only team and repair end.
        if (null != m_objAntenna) {
            data.createTimestamp = m_objAntenna.createTimestamp;
            data.destroyTimestamp = m_objAntenna.destroyTimestamp;
            data.updateTimestamp = m_objAntenna.updateTimestamp;
            data.hp = m_objAntenna.hp;
            data.repairTimestamp = 0;
            data.state = m_objAntenna.state;
        } else {
            data.repairTimestamp = repairEndTimestamp;
        } // if
        return data;
    } // GetData
} // SAMapObjectAntenna

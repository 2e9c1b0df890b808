/*
 * Runs one team rocket cannon on the map. It spawns a team-colored cannon and counts down to
 * activation. It then picks a nearby living teammate as rider, fills a ride progress bar, and
 * launches the rider on a bullet toward a chosen target before a respawn wait. Ride state lives in
 * encrypted-value fields: timestamps, target index and rider index. Update reads that state each
 * frame to choose the phase, and GetData and SetData copy the state out and back in. When the bar
 * ends, only the master client picks the rider, the respawn time and the target, and sends them
 * through myPlayer.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SAMapObjectRocket : MonoBehaviour
{
    /// <summary>
    /// Maximum distance, in world units, between the cannon and a player. It is used both to choose
    /// a rider and to drop one who walks away.
    /// </summary>
    private const float SIZE = 2;

    /// <summary>
    /// Possible landing points. targetIndex indexes this array and is drawn from its full length,
    /// so it must not be empty when a ride ends.
    /// </summary>
    public Transform[] tmTargetPos;
    /// <summary>
    /// Parent transform for the spawned cannon; the cannon is snapped to its local origin.
    /// </summary>
    public Transform tmPos;

    private PunTeams.Team m_eTeam;
    private Transform m_tmCache;
    private SAUIObjectRocketTime m_uiObjTime;
    private SAUIObjectProgress m_uiObjProgress;

    /// <summary>
    /// Timestamps are milliseconds on the Photon manager's clock, and 0 means unset. Both Update
    /// and the playerIndex setter rely on that zero.
    /// </summary>
    private GCryptValue<int> m_cvActiveTimestamp;
    private GCryptValue<int> m_cvRespawnTimestamp;
    private GCryptValue<int> m_cvTargetIndex;
    private GCryptValue<int> m_cvPlayerIndex;

    private SAObjectCannon m_objCannon;
    private SAObjectBullet m_objBullet;
    private SAObjectPlayer m_objPlayer;

    /// <summary>
    /// Scratch list reused each frame while searching for a rider, and cleared after a pick.
    /// </summary>
    private GList<SAObjectPlayer> m_listPlayer = new GList<SAObjectPlayer>();

    public SAMap map
    {
        get;
        set;
    }

    public int index
    {
        get;
        set;
    }

    public PunTeams.Team team
    {
        get { return m_eTeam; }
        // Spawns the cannon only the first time a red or blue team is set. Any other team leaves
        // m_objCannon null, and Update then does nothing.
        set
        {
            m_eTeam = value;
            if (null == m_objCannon)
                switch (m_eTeam)
                {
                case PunTeams.Team.red:
                    m_objCannon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectCannon>("Prefabs/Object/object_cannon_red", true, tmPos);
                    break;
                case PunTeams.Team.blue:
                    m_objCannon = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectCannon>("Prefabs/Object/object_cannon_blue", true, tmPos);
                    break;
                }

            if (null != m_objCannon)
            {
                m_objCannon.tmCache.localPosition = Vector3.zero;
                m_objCannon.tmCache.localRotation = Quaternion.identity;
                m_objCannon.tmCache.localScale = Vector3.one;
            }
        }
    }

    public Transform tmCache
    {
        get
        {
            if (null == m_tmCache)
                m_tmCache = transform;
            return m_tmCache;
        }
    }

    public SAUIObjectRocketTime uiObjTime
    {
        get
        {
            // Takes a timer widget from the UI pool on first use and pins it above the cannon, so
            // it needs m_objCannon to exist. The setter only acts on null: it hides and releases
            // the widget, and any non-null value is ignored.
            if (null == m_uiObjTime)
                if (null != (m_uiObjTime = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectRocketTime>(GUIBase.E_SHOW_TYPE.Default)))
                {
                    m_uiObjTime.uiWorldToScreen.target = m_objCannon.tmCache;
                    m_uiObjTime.uiWorldToScreen.wolrdLocalPos = SAConfig.UI_ROCKET_TIME_POS;
                    m_uiObjTime.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
                }
            return m_uiObjTime;
        }
        set
        {
            if (null == value && null != m_uiObjTime)
            {
                m_uiObjTime.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiObjTime = null;
            }
        }
    }

    public SAUIObjectProgress uiProgress
    {
        get
        {
            // Lazily shows a 1.5 second ride bar for the current rider. When it fills,
            // OnEndRideTimeCB starts the launch.
            if (null == m_uiObjProgress)
            {
                m_uiObjProgress = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectProgress>(GUIBase.E_SHOW_TYPE.Default);
                m_uiObjProgress.objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
                m_uiObjProgress.callbackEnd = OnEndRideTimeCB;
                m_uiObjProgress.duration = 1.5f;
                m_uiObjProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            }
            return m_uiObjProgress;
        }
        set
        {
            if (null == value && null != m_uiObjProgress)
            {
                m_uiObjProgress.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                m_uiObjProgress = null;
            }
        }
    }

    public int activeTimestamp
    {
        get { return m_cvActiveTimestamp.value; }
        set { m_cvActiveTimestamp.value = value; }
    }

    public int respawnTimestamp
    {
        get { return m_cvRespawnTimestamp.value; }
        set { m_cvRespawnTimestamp.value = value; }
    }

    public int countdownEndTimestamp
    {
        // Launch moment, equal to the respawn time minus rocketRespawnTime in milliseconds. For
        // example, respawnTimestamp 17000 with a 5 second respawn time gives 12000.
        get { return respawnTimestamp - Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000); }
    }

    public float countdownLeftTime
    {
        get
        {
            // Clamped to 0, so the countdown never shows a negative time.
            if (0 < countdownEndTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp)
                return (countdownEndTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f;
            return 0;
        }
    }

    public float respawnLeftTime
    {
        get { return (respawnTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f; }
    }

    public int targetIndex
    {
        get { return m_cvTargetIndex.value; }
        set { m_cvTargetIndex.value = value; }
    }

    public int playerIndex
    {
        get { return m_cvPlayerIndex.value; }
        set
        {
            // Acts only when the rider changes. A value of 0 means no rider and removes the bar. A
            // new rider is shown on the bar only while no respawn is pending.
            if (m_cvPlayerIndex.value != value)
            {
                m_cvPlayerIndex.value = value;

                if (0 == value)
                    uiProgress = null;
                else if (0 == respawnTimestamp)
                {
                    uiProgress.objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(value);
                    uiProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                }
            }
        }
    }

    public SAObjectBullet objBullet { get { return m_objBullet; } }

    public void Update()
    {
        if (!GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        if (GSingletonMono<SAPlayManager>.Inst.gameOver)
            return;

        if (null == m_objCannon)
            return;

        // Waits until the room has a start time and the start delay has passed.
        if (0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
            return;

        if (GSingletonPun<GPhotonManager>.Inst.serverTimestamp < GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value * 1000))
            return;

        // Computed once, as room start plus startDelay plus rocketActiveTime. For example, 1000 +
        // 3 s + 10 s gives 14000.
        if (0 == activeTimestamp)
            activeTimestamp = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.startDelay.value * 1000) + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketActiveTime.value * 1000);

        if (activeTimestamp > GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
        {
            m_objCannon.visibleCap = true;
            uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Active, (activeTimestamp - GSingletonPun<GPhotonManager>.Inst.serverTimestamp) / 1000f, this);
            return;
        }

        // A bullet that has lost its rider has landed. The cannon plays the boom at the rider,
        // then clears the bullet, the rider and the ride.
        if (null != m_objBullet)
            if (null == m_objBullet.objRiderPlayer)
            {
                if (null != m_objPlayer)
                    GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_BOOM), false, m_objPlayer.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
                m_objBullet = null;
                m_objPlayer = null;
                playerIndex = 0;
            }

        // With rockets turned off the timer reads N/A and the bar is full, and no ride logic runs.
        if (!GSingletonMono<SAPlayFuncManager>.Inst.enableUseRocket)
        {
            uiObjTime.uiLabelTime.text = "N/A";
            uiObjTime.uiProgressBarTime.value = 1f;
        }
        else if (0 != respawnTimestamp)
        {
            // Respawn reached: the timer is hidden, and clearing respawnTimestamp returns the
            // cannon to the idle rider search.
            if (respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
            {
                uiObjTime = null;
                respawnTimestamp = 0;
            }
            else
            {
                // _SetFire returns false until the launch moment. Before it the cannon shows the
                // countdown; from it on, it shows the respawn time.
                if (_SetFire(true))
                {
                    uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Respawn, respawnLeftTime, this);

                    if (m_objCannon.isIdleState)
                        m_objCannon.visibleCap = true;
                }
                else
                {
                    uiObjTime.SetTime(SAUIObjectRocketTime.E_STATE.Countdown, countdownLeftTime, this);
                    m_objCannon.motion = SAObjectCannon.E_MOTION.Ready;
                    m_objCannon.visibleCap = false;

                    var objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
                    if (null != objPlayer)
                        objPlayer.cannonMotion = SAObjectPlayer.E_CANNON_MOTION.Ready;
                }
            }
        }
        else
        {
            // Idle: no ride is pending, so the cap and timer are hidden.
            m_objCannon.visibleCap = false;
            var tempPos = m_objCannon.tmCache.position;
            uiObjTime = null;

            if (0 == playerIndex) // 같은 팀의 플레이어의 접촉을 감지해 PlayerIndex를 정함
            {
                // Only the master client chooses. It takes the closest active, living teammate
                // within SIZE, using the distance sort, and announces it.
                if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
                {
                    foreach (var _ in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
                    {
                        if (null == _.Value)
                            continue;

                        if (!_.Value.gameObject.activeSelf || 0 >= _.Value.hp || team != _.Value.team)
                            continue;

                        var pos = _.Value.tmCache.position;
                        _.Value.searchDistance = (tempPos - pos).magnitude;

                        if (SIZE >= _.Value.searchDistance)
                            m_listPlayer.Add(_.Value);
                    }

                    if (0 < m_listPlayer.Count)
                    {
                        m_listPlayer.Sort(SAPlayManager.CompareDistance);
                        playerIndex = m_listPlayer[0].index;
                        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendRocketRideTime(team, playerIndex, index);
                        m_listPlayer.Clear();
                    }
                }
            }
            else
            {
                // Drops the current rider if the player is missing, dead or out of range. The
                // playerIndex setter then removes the bar.
                var objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
                if (null == objPlayer)
                    playerIndex = 0;
                else if (0 >= objPlayer.hp || SIZE < (tempPos - objPlayer.tmCache.position).magnitude)
                    playerIndex = 0;
            }
        }
    }

    /// <summary>
    /// Releases both UI widgets, then returns the cannon to the pool under the play manager.
    /// </summary>
    public void Destroy()
    {
        uiObjTime = null;
        uiProgress = null;

        if (null != m_objCannon)
        {
            m_objCannon.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objCannon.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objCannon = null;
        }
    }

    /// <summary>
    /// respawnTimestamp is set before playerIndex because the playerIndex setter reads it: a
    /// nonzero value means the bar is not shown again. The rider is parented to the cannon's ready
    /// point, and its sync target is reset so interpolation does not pull it back.
    /// </summary>
    public void SetRide(int senderIndex, int respawnTimestamp, int targetIndex)
    {
        this.respawnTimestamp = respawnTimestamp;
        this.targetIndex = targetIndex;
        playerIndex = senderIndex;

        if (senderIndex != -1)
        {
            var objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
            if (null != objPlayer)
            {
                objPlayer.ride = true;
                objPlayer.tmCache.parent = m_objCannon.tmReadyPos;
                objPlayer.tmCache.localPosition = Vector3.zero;
                objPlayer.tmCache.localRotation = Quaternion.identity;
                objPlayer.tmCache.localScale = Vector3.one;

                if (null != objPlayer.objSync)
                {
                    objPlayer.objSync.position = objPlayer.tmCache.position;
                    objPlayer.objSync.rotation = objPlayer.tmCache.rotation;
                    objPlayer.objSync.ResetPos();
                    objPlayer.objSync.ResetTargetPos();
                }
            }
        }
    }

    /// <summary>
    /// Returns true once the launch moment has passed, even when no bullet can be made. The bullet
    /// is created once, only if a rider exists, and its damage is rocketDamage plus the team's
    /// cannon bonus. The rider is re-parented to the bullet on every call, so it flies with it.
    /// </summary>
    private bool _SetFire(bool playSound)
    {
        if (respawnTimestamp - Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value * 1000) <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            if (null == m_objBullet && 0 != playerIndex)
            {
                var firePos = m_objCannon.tmFirePos.position;
                var targetPos = tmTargetPos[targetIndex].position;
                var dir = targetPos - firePos;
                var csvBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value);
                SACSVBullet.GetSearchType(GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value, out bool playerHit);
                m_objBullet =
                    SAObjectBullet.Create(
                        GSingletonMono<SAPlayManager>.Inst.csvMap.rockectBulletID.value,
                        null,
                        firePos,
                        dir.normalized, dir.magnitude,
                        targetPos,
                        playerIndex,
                        SAObject.E_OBJECT.NONE, 0,
                        GSingletonMono<SAPlayManager>.Inst.csvMap.rocketDamage.value + GSingletonMono<SAPlayManager>.Inst.GetCannonIncAttack(team), 0, 0, 0, 0, 0, 0,
                        SACSVSkill.E_TARGET.Both,
                        0,
                        team,
                        firePos);
                m_objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerIndex);
                m_objBullet.objRiderPlayer = m_objPlayer;

                if (playSound)
                {
                    m_objCannon.motion = SAObjectCannon.E_MOTION.Fire;
                    if (null != m_objPlayer)
                        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_FIRE), false, m_objPlayer.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
                }
            }

            if (null != m_objBullet && null != m_objPlayer)
            {
                m_objPlayer.cannonMotion = SAObjectPlayer.E_CANNON_MOTION.Fire;
                m_objPlayer.tmCache.parent = m_objBullet.tmCache;
                m_objPlayer.tmCache.localPosition = Vector3.zero;
                m_objPlayer.tmCache.localRotation = Quaternion.identity;
                m_objPlayer.tmCache.localScale = Vector3.one;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Snapshot of the ride state. The bullet's pose is included only while a bullet exists.
    /// </summary>
    public SAData.S_Rocket GetData()
    {
        var data = new SAData.S_Rocket();

        data.index = index;
        data.activeTimestamp = activeTimestamp;
        data.respawnTimestamp = respawnTimestamp;
        data.targetIndex = targetIndex;
        data.playerIndex = playerIndex;
        if (null != m_objBullet)
        {
            data.SetPos(m_objBullet.tmCache.position);
            data.SetRot(m_objBullet.tmCache.rotation);
        }

        return data;
    }

    /// <summary>
    /// Tears down the local flight first: the rider is unparented and the bullet goes back to the
    /// pool. The ride is then applied again, so a snapshot can be applied any number of times. It
    /// needs the cannon to exist.
    /// </summary>
    public void SetData(SAData.S_Rocket data)
    {
        activeTimestamp = data.activeTimestamp;

        if (null != m_objPlayer)
        {
            m_objPlayer.tmCache.parent = GSingletonMono<SAPlayManager>.Inst.tmCache;
            m_objPlayer = null;
        }

        if (null != m_objBullet)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBullet.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBullet = null;
        }

        SetRide(data.playerIndex, data.respawnTimestamp, data.targetIndex);

        m_objCannon.motion = SAObjectCannon.E_MOTION.Default;

        // If the snapshot is already past launch, a fresh bullet is created and moved to the
        // snapshot's pose.
        if (0 != playerIndex && _SetFire(true))
        {
            m_objBullet.tmCache.position = data.GetPos();
            m_objBullet.tmCache.rotation = data.GetRot();
        }
    }

    /// <summary>
    /// Called when the ride bar fills. The master adds 2 seconds to the respawn time; that extra is
    /// the countdown before launch. For example, now 10000 with a 5 second respawn gives respawn
    /// 17000 and launch at 12000. Random is seeded with room start plus respawnTimestamp, so the
    /// same values always yield the same target.
    /// </summary>
    private void OnEndRideTimeCB(SAUIObjectProgress uiProgress)
    {
        this.uiProgress = null;

        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
        {
            respawnTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt((GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value + 2) * 1000);
            UnityEngine.Random.InitState(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + respawnTimestamp);
            targetIndex = Random.Range(0, tmTargetPos.Length);
            GSingletonMono<SAPlayManager>.Inst.myPlayer.SendRocketRide(team, playerIndex, respawnTimestamp, targetIndex, index);
        }
    }
}

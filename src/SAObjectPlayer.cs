/*
 * Runs one player character in a networked match: it reads its stats from the character, costume
 * and weapon tables and sends movement, skill, damage and map-object commands through an optional
 * SAObjectSync. When that component is missing or declines a send, the command is handled locally
 * by objectAI or skill. Update runs every frame and handles, in order, respawn, SP charging,
 * animator parameters, the forest raycast, the map-interaction progress UI and the queue of random
 * items. Damage and heal run in two phases: with sendRPC true the value is worked out and
 * forwarded through the sender player, and with sendRPC false it is applied. Init must run before
 * stats are read, because they all come from the table rows it loads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using E_BUFF_TYPE = SACSVBuff.E_TYPE;

public class SAObjectPlayer : SAObject
{
    /// <summary>
    /// Result of _GetInputType, checked once per Update; Total means no interaction is available,
    /// and Update then closes any open progress UI.
    /// </summary>
    public enum E_INPUT
    {
        Like,
        Antenna,
        Defence,
        WeaponChange,
        Total,
    }

    /// <summary>
    /// Values written to the cannonMotion setter: Ready and Fire hide the weapons and switch to the
    /// emoticon controller, and Total shows the weapons again and restores the weapon controller.
    /// </summary>
    public enum E_CANNON_MOTION
    {
        Ready,
        Fire,
        Total,
    }

    /// <summary>
    /// One pending random-item reward. A buffID of 0 means a weapon draw; any other value is a buff
    /// applied with itemID. timestamp is compared against the GPhotonManager timeStamp clock to
    /// decide when the reward is applied.
    /// </summary>
    private struct S_RandomItem
    {
        public GCryptValue<int> buffID;
        public GCryptValue<int> itemID;
        public GCryptValue<int> timestamp;
    }

    public new const int ANI_CHAR_UI  = -1;

    /// <summary>
    /// Parent transforms for the left and right weapon prefabs that LoadWeapon takes from the pool;
    /// each spawned weapon is reset to the parent's local origin.
    /// </summary>
    public Transform                        tmWeaponLeft;
    public Transform                        tmWeaponRight;
    /// <summary>
    /// Set active in Init only when the costume level row has a level of zero or more.
    /// </summary>
    public GameObject                       goCostumeDeco;

    /// <summary>
    /// Controller of the current weapon; it is restored after an emotion coroutine ends and when
    /// the cannon motion returns to Total.
    /// </summary>
    private RuntimeAnimatorController       m_acWeapon;
    private string                          m_strNickName   = string.Empty;
    /// <summary>
    /// One slot per E_WEAPON_POS; a slot stays null when the weapon row has no prefab for that
    /// side, so every loop over it checks for null.
    /// </summary>
    private SAObjectWeapon[]                m_objWeapon     = new SAObjectWeapon[(int)E_WEAPON_POS.Total];
    /// <summary>
    /// Holds the same object as m_uiHP, cast to SAUIObjectName; setting uiHP to null also clears
    /// it, so the next uiName read rebuilds it from uiHP.
    /// </summary>
    private SAUIObjectName                  m_uiName;
    private SAUIObjectGauge                 m_uiGauge;
    private SAUIPlayEmoticon                m_uiEmoticon;                               // 플레이어 이모티콘 UI
    private SAUIObjectProgress              m_uiObjProgress;                            // 플레이어 진행도 UI
    /// <summary>
    /// Current running effect; Update creates a new one only when this is null or its GameObject
    /// has gone inactive.
    /// </summary>
    private SAObjectEffect                  m_objRunFX;
    private SAObjectEffect                  m_objTargetMoveEffect;                      // 타겟 이동 이펙트

    private GCryptValue<int>                m_cvLikePoint               = new GCryptValue<int>();           // 좋아요 포인트
    private GCryptValue<int>                m_cvRepairItemID            = new GCryptValue<int>();           // 배터리 아이템 ID
    /// <summary>
    /// Pooled battery object parented to tmBlockPos; repairItemID creates it and returns it to the
    /// pool.
    /// </summary>
    private SAObjectItem                    m_objRepairItem;                                                // 배터리 프리팹

    /// <summary>
    /// Pending weapon change: while this ID is nonzero, _GetInputType reports WeaponChange, and
    /// OnEndWeaponChangeCB loads the stored ID and level and then zeroes all three values.
    /// </summary>
    private GCryptValue<int>                m_cvWeaponChangeID          = new GCryptValue<int>();
    private GCryptValue<int>                m_cvWeaponChangeLevel       = new GCryptValue<int>();
    private GCryptValue<int>                m_cvWeaponChangeEndTime     = new GCryptValue<int>();
    /// <summary>
    /// Incremented by _UpdateGetRandomItem on each weapon-draw reward.
    /// </summary>
    private GCryptValue<int>                m_cvWeaponChangeSeed        = new GCryptValue<int>();
    private GCryptValue<bool>               m_cvEnableWeaponChange      = new GCryptValue<bool>();

    /// <summary>
    /// Zero means no SP charge is running; otherwise it is the network timestamp at which Update
    /// adds one SP.
    /// </summary>
    private GCryptValue<int>                m_cvCharSkillChargeTime     = new GCryptValue<int>();
    /// <summary>
    /// Also limits how many weapon items are dropped when this player dies on a Blackout map (one
    /// more than this count, at most 10).
    /// </summary>
    private GCryptValue<int>                m_cvGetWeaponChangeItemCount = new GCryptValue<int>();      // 무기 뽑기 횟수
    private GCryptValue<bool>               m_cvEnableAutoSP            = new GCryptValue<bool>();      // 특수 게이지 자동 충전 여부
    private SAObjectEffect                  m_objGetRandomItemFX;
    /// <summary>
    /// FIFO of rewards; _UpdateGetRandomItem shows an effect for the head entry and then applies
    /// it, one entry per pass.
    /// </summary>
    private Queue<S_RandomItem>             m_queueGetRandomItem = new Queue<S_RandomItem>();

    private Vector3                         m_vRunEffectPos = Vector3.zero;

    #region User data (non-binding)
    /// <summary>
    /// Null when the player has no network sync component; the overrides below then fall back to
    /// the base class or objectAI.
    /// </summary>
    public SAObjectSync                     objSync
    {
        get;
        set;
    }

    public SACSVCharacter.S_Data            csvChar
    {
        get;
        private set;
    }

    public SACSVCharacterLevel.S_Data       csvCharLevel
    {
        get;
        private set;
    }

    public SACSVCostume.S_Data              csvCostume
    {
        get;
        private set;
    }

    public SACSVCostumeLevel.S_Data         csvCostumeLevel
    {
        get;
        private set;
    }

    public SACSVWeapon.S_Data               csvWeapon
    {
        get;
        private set;
    }

    public SACSVWeaponLevel.S_Data          csvWeaponLevel
    {
        get;
        private set;
    }

    /// <summary>
    /// Zero means no respawn is pending; Update respawns the player once the network timestamp
    /// reaches this value and then resets it to 0.
    /// </summary>
    public int                              respawnTimestamp
    {
        get;
        set;
    }
    #endregion

    #region SAObject info
    public override E_OBJECT                type
    {
        get
        {
            return E_OBJECT.Player;
        }
    }

    public override int                     id
    {
        get
        {
            return this.csvChar.id.value;
        }
    }

    /// <summary>
    /// Reads the Photon owner ID of the sync component's view and copies it into base.index, so
    /// reads made after objSync is cleared still return the last owner ID.
    /// </summary>
    public override int                     index
    {
        get
        {
            if (null != this.objSync)
            {
                int nIndex = this.objSync.photonView.ownerId;
                if (base.index != nIndex)
                {
                    base.index = nIndex;
                }
                return nIndex;
            }
            return base.index;
        }
    }

    /// <summary>
    /// Level HP scaled by the buff rate and truncated by the cast: for example, hp 1000 with
    /// maxHPRate 0.25 gives 1250, and hp 999 with rate 0.1 gives 1098 (1098.9 truncated).
    /// </summary>
    public override int                     maxHP
    {
        get
        {
            return (int)((float)this.csvCharLevel.hp.value * (1f + this.buff.status.maxHPRate.value));
        }
    }

    public override float                   size
    {
        get
        {
            return this.csvChar.size.value;
        }
    }

    /// <summary>
    /// The flag is stored on the base and copied to objSync when it exists, so the local and synced
    /// copies stay equal.
    /// </summary>
    public override bool                    movingObstacle
    {
        get
        {
            return base.movingObstacle;
        }
        set
        {
            base.movingObstacle = value;
            if (null != this.objSync)
            {
                this.objSync.movingObstacle = value;
            }
        }
    }

    /// <summary>
    /// The local player also needs GPhotonManager to report inRoom; remote players depend only on
    /// the sync component's flag. Without objSync the result is false.
    /// </summary>
    public bool                             connected
    {
        get
        {
            if (null != this.objSync)
            {
                if (this.isMine == true)
                {
                    return (this.objSync.connected == true && GSingletonPun<GPhotonManager>.Inst.inRoom == true);
                }
                return this.objSync.connected;
            }
            return false;
        }
    }

    /// <summary>
    /// Priority: the localized character name when the play rules ask for character names, then the
    /// Photon player's NickName, then the stored string. The setter only changes the stored string,
    /// which is read back only when neither of the other sources applies.
    /// </summary>
    public string                           nickName
    {
        get
        {
            if (GSingletonMono<SAPlayFuncManager>.Inst.useCharName == true)
            {
                return Localization.Get(this.csvChar.name.value);
            }
            else
            {
                if(null != this.objSync && null != this.objSync.player)
                {
                    return this.objSync.player.NickName;
                }
                return m_strNickName;
            }
        }
        set
        {
            m_strNickName = value;
        }
    }

    /// <summary>
    /// Fetched lazily from the UI pool as an SAUIObjectName and anchored to tmCache at m_vUIHPPos,
    /// which Awake sets. Overriding the setter makes a null assignment also drop m_uiName.
    /// </summary>
    public override SAUIObjectHP            uiHP
    {
        get
        {
            if (null == this.m_uiHP)
            {
                this.m_uiHP = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectName>(GUIBase.E_SHOW_TYPE.Default);
                if (null != this.m_uiHP)
                {
                    m_uiHP.objSrc                           = this;
                    m_uiHP.uiWorldToScreen.target           = this.tmCache;
                    m_uiHP.uiWorldToScreen.wolrdLocalPos    = this.m_vUIHPPos;
                }
            }
            return m_uiHP;
        }
        set
        {
            base.uiHP = value;
            if (null == value)
            {
                this.m_uiName                   = null;
            }
        }
    }

    // 플레이어 이름 UI
    public SAUIObjectName                   uiName
    {
        get
        {
            // 체력 바 초기화
            if (null == this.m_uiName)
            {
                // Relies on the pooled HP widget being an SAUIObjectName. The buff and skill-slot
                // references are passed on, and the like and weapon-count displays start from 0
                // until their setters change.
                this.m_uiName                   = this.uiHP as SAUIObjectName;
                this.m_uiName.buff              = this.buff;
                this.m_uiName.skillSlot         = this.skillSlot;
                this.m_uiName.likePoint         = 0;
                this.m_uiName.weaponChangeCount = 0;
            }
            return m_uiName;
        }
    }

    // 게이지 UI
    public SAUIObjectGauge                  uiGauge
    {
        get
        {
            // 게이지 바 초기화
            if (null == this.m_uiGauge)
            {
                // The gauge is parented under the player's transform and shown as a fixed popup.
                // The setter only acts on null, where it hides and detaches the gauge; any
                // non-null value is ignored.
                if (null != (this.m_uiGauge = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectGauge>(GUIBase.E_SHOW_TYPE.Default)))
                {
                    this.m_uiGauge.parent   = this.tmCache;
                    this.m_uiGauge.objPlayer = this;
                    this.m_uiGauge.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
                }
            }
            return m_uiGauge;
        }
        set
        {
            // 연결 해제
            if (null == value && null != this.m_uiGauge)
            {
                this.m_uiGauge.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                this.m_uiGauge          = null;
            }
        }
    }

    // 플레이어 이모티콘 UI
    public SAUIPlayEmoticon                 uiEmoticon
    {
        get
        {
            // 이모티콘 초기화
            if (null == this.m_uiEmoticon)
            {
                // Registered with the UI manager as shown, but left invisible until an emoticon is
                // played.
                if (null != (this.m_uiEmoticon = GSingletonMono<GUIManager>.Inst.GetPool<SAUIPlayEmoticon>(GUIBase.E_SHOW_TYPE.Default)))
                {
                    this.m_uiEmoticon.uiWorldToScreen.target = this.tmCache;
                    this.m_uiEmoticon.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
                    this.m_uiEmoticon.visible = false;
                }
            }
            return m_uiEmoticon;
        }

        set
        {
            // 연결 해제
            if (null == value && null != this.m_uiEmoticon)
            {
                this.m_uiEmoticon.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                this.m_uiEmoticon   = null;
            }
        }
    }

    // 좋아요 & 비상용 전력 원  UI
    public SAUIObjectProgress               uiProgress
    {
        get
        {
            // Created on first read and shown as a fixed popup. Update checks m_uiObjProgress, not
            // this getter, to know whether it must set a new bar up, because reading the property
            // would create one.
            if (null == this.m_uiObjProgress)
            {
                this.m_uiObjProgress = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectProgress>(GUIBase.E_SHOW_TYPE.Default);
                this.m_uiObjProgress.objPlayer = this;
                this.m_uiObjProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            }
            return this.m_uiObjProgress;
        }
        // Only null is handled: it hides the bar and forgets it, so the next read gets a fresh
        // pooled instance.
        set
        {
            // 연결 해제
            if (null == value && null != this.m_uiObjProgress)
            {
                this.m_uiObjProgress.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                this.m_uiObjProgress    = null;
            }
        }
    }

    public override float                   alpha
    {
        get
        {
            return base.alpha;
        }
        set
        {
            // The name label fades twice as fast and is fully opaque from 0.5 up: alpha 0.25 gives
            // 0.5, and alpha 0.6 gives 1. The gauge follows alpha only while alphaRateTarget is
            // about 0, and the battery object always gets the new value as its target.
            base.alpha          = value;

            if (null != this.m_uiName)
            {
                this.uiName.uiWidgetAlpha.alpha = (0.5f > value) ? value / 0.5f : 1f;
            }

            if (null != this.m_uiGauge && Mathf.Approximately(this.alphaRateTarget, 0f) == true)
            {
                this.uiGauge.nguiPanel.alpha    = value;
            }

            if (null != m_objRepairItem)
            {
                m_objRepairItem.alphaTarget = value;
            }
        }
    }

    public override float                   movementSpeed
    {
        get
        {
            // Base character speed times the weapon modifier, then times the buff rate: 5 × (1 +
            // 0.1) = 5.5, and × 0.8 gives 4.4. Update divides this by the base speed for the
            // animator.
            float nMovementSpeed = this.csvChar.movementSpeed.value * (1f + this.weaponMovementSpeed);
            return nMovementSpeed * base.movementSpeedRate;
        }
    }

    public override float                   attackSpeed
    {
        get
        {
            // Buff rate added to 1, so a rate of 0.2 gives 1.2; Update feeds this to the
            // animator's AttackSpeed parameter.
            return 1f + this.buff.status.attackSpeedRate.value;
        }
    }

    public override float                   weaponMovementSpeed
    {
        get
        {
            return this.csvWeapon.movementSpeed.value;
        }
    }

    public override float                   weaponAttackDistance
    {
        get
        {
            return this.csvWeapon.attackDistance.value;
        }
    }

    public override float                   weaponAttackAngle
    {
        get
        {
            return this.csvWeapon.attackAngle.value;
        }
    }

    public override float                   weaponAttackStartAngleWidth
    {
        get
        {
            return this.csvWeapon.attackStartAngleWidth.value;
        }
    }

    // 좋아요 포인트
    public int                              likePoint
    {
        get
        {
            return this.m_cvLikePoint.value;
        }
        set
        {
            // Clamped at 25 from above only, so 30 becomes 25 and negative values pass through.
            // Writing the current value does nothing; any change refreshes the name UI, and
            // reaching 0 closes the progress bar.
            int nNewLikePoint = Mathf.Min(value, 25);
            if (this.m_cvLikePoint.value != nNewLikePoint)
            {
                this.m_cvLikePoint.value    = nNewLikePoint;
                this.uiName.likePoint       = nNewLikePoint;
                if (0 == nNewLikePoint)
                {
                    this.uiProgress         = null;
                }
            }
        }
    }

    // 배터리 아이템 ID
    public int                              repairItemID
    {
        get
        {
            return this.m_cvRepairItemID.value;
        }
        set
        {
            // A change to 0 closes the progress bar and returns the battery object to the play
            // manager's pool. A nonzero ID looks up the in-game item row and spawns its prefab
            // under tmBlockPos with an identity local transform.
            if (this.m_cvRepairItemID.value != value)
            {
                this.m_cvRepairItemID.value = value;
                if (0 == value)
                {
                    this.uiProgress         = null;
                    if (null != m_objRepairItem)
                    {
                        GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objRepairItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                        this.m_objRepairItem    = null;
                    }
                }
                else
                {
                    SACSVInGameItem.S_Data csvInGameItem = GSingleton<SACSVManager>.Inst.inGameItem.GetData(value);
                    if (null != (this.m_objRepairItem = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItem>(csvInGameItem.prefab.value, true, this.tmBlockPos)))
                    {
                        m_objRepairItem.tmCache.localPosition = Vector3.zero;
                        m_objRepairItem.tmCache.localRotation = Quaternion.identity;
                        m_objRepairItem.tmCache.localScale = Vector3.one;
                    }
                }
            }
        }
    }

    public int                              weaponChangeID
    {
        get
        {
            return this.m_cvWeaponChangeID.value;
        }
        set
        {
            this.m_cvWeaponChangeID.value = value;
        }
    }

    public int                              weaponChangeLevel
    {
        get
        {
            return this.m_cvWeaponChangeLevel.value;
        }
        set
        {
            this.m_cvWeaponChangeLevel.value = value;
        }
    }

    public int                              weaponChangeEndTime
    {
        get
        {
            return this.m_cvWeaponChangeEndTime.value;
        }
        set
        {
            this.m_cvWeaponChangeEndTime.value = value;
        }
    }

    public int                              weaponChangeSeed
    {
        get
        {
            return this.m_cvWeaponChangeSeed.value;
        }
        set
        {
            this.m_cvWeaponChangeSeed.value = value;
        }
    }

    public bool                             enableWeaponChange
    {
        get
        {
            return this.m_cvEnableWeaponChange.value;
        }
        set
        {
            this.m_cvEnableWeaponChange.value = value;
        }
    }

    // 캐릭터 스킬 충전 남은 시간
    public int                              charSkillChargeTime
    {
        get
        {
            return this.m_cvCharSkillChargeTime.value;
        }
        set
        {
            this.m_cvCharSkillChargeTime.value = value;
        }
    }

    // 무기 뽑기 횟수
    public int                              getWeaponChangeItemCount
    {
        get
        {
            return this.m_cvGetWeaponChangeItemCount.value;
        }
        set
        {
            // The name UI is updated only if it already exists, so this setter never creates the
            // HP widget.
            if (this.m_cvGetWeaponChangeItemCount.value != value)
            {
                this.m_cvGetWeaponChangeItemCount.value     = value;
                if (null != this.m_uiName)
                {
                    this.uiName.weaponChangeCount           = value;
                }
            }
        }
    }

    // 특수 게이지 자동 충전 여부
    public bool                             enableAutoCharSP
    {
        get
        {
            return this.m_cvEnableAutoSP.value;
        }
        set
        {
            this.m_cvEnableAutoSP.value = value;
        }
    }

    public override bool                    enableMoving
    {
        get
        {
            // A pending RPC on the sync component blocks movement even when the base class allows
            // it.
            if (true == base.enableMoving)
            {
                if (null != this.objSync && this.objSync.isSendRPC == true)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }

    public override bool                    isMine
    {
        get
        {
            // The player is "mine" when it is the same object the play manager holds as myPlayer.
            return (this == GSingletonMono<SAPlayManager>.Inst.myPlayer ? true : false);
        }
    }

    public override bool                    isTargetPos
    {
        get
        {
            // The target-movement values below come from objSync; without it, the begin and end
            // positions are the current position and the numbers are 0.
            if (null != this.objSync)
            {
                return this.objSync.isTargetPos;
            }
            return false;
        }
    }

    public override Vector3                 targetBeginPos
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetBeginPos;
            }
            return this.tmCache.position;
        }
    }

    public override Vector3                 targetEndPos
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetEndPos;
            }
            return this.tmCache.position;
        }
    }

    public override float                   targetTime
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetTime;
            }
            return 0f;
        }
        set
        {
            if (null != this.objSync)
            {
                this.objSync.targetTime = value;
            }
        }
    }

    public override float                   targetMaxHeight
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetMaxHeight;
            }
            return 0f;
        }
    }

    public override float                   targetDuration
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetDuration;
            }
            return 0f;
        }
    }

    public override int                     targetPriority
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.targetPriority;
            }
            return 0;
        }
    }

    public override bool                    enabledRotation
    {
        get
        {
            // Reads and writes go to objSync when it exists and to the base otherwise, never to
            // both.
            if (null != this.objSync)
            {
                return this.objSync.enabledRotation;
            }
            return base.enabledRotation;
        }
        set
        {
            if (null != this.objSync)
            {
                this.objSync.enabledRotation = value;
            }
            else
            {
                base.enabledRotation = value;
            }
        }
    }

    public override bool                    isSendRPC
    {
        get
        {
            if (null != this.objSync)
            {
                return this.objSync.isSendRPC;
            }
            return base.isSendRPC;
        }
        set
        {
            // Writes reach objSync only while connected; otherwise the base flag is set. The
            // getter, however, reads objSync whenever it exists.
            if (null != this.objSync && true == this.connected)
            {
                this.objSync.isSendRPC = value;
            }
            else
            {
                base.isSendRPC = value;
            }
        }
    }

    /// <summary>
    /// Returns whether the sync component or objectAI accepted the move; the timestamp is used only
    /// on the sync path.
    /// </summary>
    public override bool                    SetTargetPos(int timestamp, Vector3 target, float duration, float maxHeight = 0f, int priority = 0)
    {
        if (null != this.objSync)
        {
            return this.objSync.SetTargetPos(timestamp, target, duration, maxHeight, priority);
        }
        return this.objectAI.SetTargetPos(target, duration, maxHeight, priority);
    }

    public override void                    SetTargetPos(int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time)
    {
        if (null != this.objSync)
        {
            this.objSync.SetTargetPos(timestamp, pos, target, duration, maxHeight, priority, time);
        }
        else
        {
            this.objectAI.SetTargetPos(pos, target, duration, maxHeight, priority, time);
        }
    }

    public override void                    SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        // Both ends are moved to the ground plane (y = 0). The destination actually sent is the
        // result of GetColliderCastPos for the path from pos to target with the given rotation.
        pos.y       = 0f;
        target.y    = pos.y;
        if (null != this.objSync)
        {
            if (this.objSync.SetTargetPos(timestamp, this.GetColliderCastPos(pos, target, rot, charCollision), duration, maxHeight, priority) == true)
            {
                // Only an accepted move replaces the target-move effect: a still-active previous
                // effect is destroyed before hitEffect is created on tmCache.
                if (null != m_objTargetMoveEffect && m_objTargetMoveEffect.gameObject.activeSelf == true)
                {
                    m_objTargetMoveEffect.Destroy();
                }
                this.m_objTargetMoveEffect  = SAObjectEffect.Create(hitEffect, tmCache, false, false);
            }
        }
        else
        {
            if (this.objectAI.SetTargetPos(this.GetColliderCastPos(pos, target, rot, charCollision), duration, maxHeight, priority) == true)
            {
                if (null != m_objTargetMoveEffect && m_objTargetMoveEffect.gameObject.activeSelf == true)
                {
                    m_objTargetMoveEffect.Destroy();
                }
                this.m_objTargetMoveEffect  = SAObjectEffect.Create(hitEffect, tmCache, false, false);
            }
        }
    }

    public override void                    SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        Vector3 target = Vector3.zero;

        pos.y   = 0f;
        // The destination is pos plus dir scaled by distance: pos (1,0,2), dir (0,0,1) and
        // distance 3 give (1,0,5). The collider cast then uses the player's current rotation.
        target  = pos + dir * distance;

        if (null != this.objSync)
        {
            if (this.objSync.SetTargetPos(timestamp, this.GetColliderCastPos(pos, target, this.tmCache.rotation, charCollision), duration, maxHeight, priority) == true)
            {
                if (null != m_objTargetMoveEffect && m_objTargetMoveEffect.gameObject.activeSelf == true)
                {
                    m_objTargetMoveEffect.Destroy();
                }
                this.m_objTargetMoveEffect  = SAObjectEffect.Create(hitEffect, tmCache, false, false);
            }
        }
        else
        {
            if (this.objectAI.SetTargetPos(this.GetColliderCastPos(pos, target, this.tmCache.rotation, charCollision), duration, maxHeight, priority) == true)
            {
                if (null != m_objTargetMoveEffect && m_objTargetMoveEffect.gameObject.activeSelf == true)
                {
                    m_objTargetMoveEffect.Destroy();
                }
                this.m_objTargetMoveEffect  = SAObjectEffect.Create(hitEffect, tmCache, false, false);
            }
        }
    }
    #endregion

    public override void                    Awake()
    {
        base.Awake();

        // Sets the HP UI anchor here, before the uiHP getter first builds the widget from it.
        this.nextAttackRate     = 0.6f;
        this.m_vUIHPPos         = SAConfig.UI_PLAYER_NAME_POS;
    }

    public override void                    Update()
    {
        base.Update();

        // Everything after base.Update stops while outside a Photon room.
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            return;
        }

        if (0 != this.respawnTimestamp && this.respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            // Seeding with the respawn timestamp makes the Random calls below, including the spawn
            // point the map chooses with timestamp plus index, repeatable on every client that
            // runs this step with the same timestamp.
            UnityEngine.Random.InitState(this.respawnTimestamp);

            this.hp                     = this.maxHP;
            this.skillSlot.mp           = this.skillSlot.maxMP;
            GSingletonMono<SAPlayManager>.Inst.map.SetPlayerRespawnPos(this, this.respawnTimestamp + this.index);

            if (this == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            {
                SACSVCharacterVoice.S_Data csvCharVoice     = GSingleton<SACSVManager>.Inst.characterVoice.GetData(this.csvChar.id.value);
                if (0 < csvCharVoice.gameStart.Length)
                {
                    int nGameStartVoice                     = UnityEngine.Random.Range(0, csvCharVoice.gameStart.Length);
                    GSingletonMono<GSoundManager>.Inst.Add(csvCharVoice.gameStart[nGameStartVoice].value, false, null, false, 0f, false, 1f, 100f, 1f);
                }
            }
            buff.Add(100, 0);
            // Resetting to 0 makes this block run once per death.
            this.respawnTimestamp       = 0;
        }

        // SP가 최대치가 아닐 경우 증가
        if (0 < this.hp && this.skillSlot.maxSP > this.skillSlot.sp)
        {
            // 방이 갱신 중이고 자동 충전이 켜져 있을 경우
            if (0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp && true == this.enableAutoCharSP)
            {
                // 갱신 시작
                if (0 == this.charSkillChargeTime)
                {
                    // 남은 시간이 60초 이하면 충전 시간 절반
                    float nChargeTimeRate   = (60f >= GSingletonMono<SAPlayManager>.Inst.leftTime ? 0.5f : 1f);
                    // Schedules the next SP point 7 seconds out, or 3.5 seconds when 60 seconds or
                    // less remain: at timeStamp 100000 this gives 107000, or 103500 near the end.
                    this.charSkillChargeTime                    = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(7f * nChargeTimeRate * 1000f);
                }
                // 갱신 끝 & SP 1 증가
                if (this.charSkillChargeTime <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
                {
                    // Clearing the time lets the next frame schedule a new charge; SP rises by one
                    // per charge until it reaches maxSP.
                    this.charSkillChargeTime    = 0;
                    ++this.skillSlot.sp;
                }
            }
        }
        else
        {
            // Death or full SP cancels any pending charge. While the room is not updating or auto
            // charge is off, the charge time is kept but never reached.
            this.charSkillChargeTime    = 0;
        }

        if (false == playEmotion)
        {
            float   nMovement           = 0f;

            // Without an active sync component the character is always animated as standing.
            if (null == this.objSync || false == this.objSync.enabledSync)
            {
                this.animator.SetFloat("Movement", nMovement);
            }
            else
            {
                // 준비 상태 && 스킬을 쏘기 위해 누르고 있을 경우
                if (0 != skill.pressSkillID)
                {
                    // Holding a press skill shows its remaining-time ratio on the gauge and keeps
                    // the movement animation at rest.
                    if (null != this.m_uiGauge)
                    {
                        this.uiGauge.amount = skill.pressSkillLeftTimeRate;
                    }
                    nMovement   = 0f;
                }
                else
                {
                    // Rotation is allowed only while the sync component allows movement and no RPC
                    // is pending.
                    this.objSync.enabledRotation    = (this.objSync.enabledMoving && false == this.objSync.isSendRPC);
                    // 이동불가
                    if (false == this.objSync.isMoving && false == skill.targetMoving.pushSearch)
                    {
                        nMovement   = 0f;
                    }
                    // 이동가능
                    else
                    {
                        nMovement   = 1f;
                    }
                }

                if (false == playEmotion)
                {
                    this.animator.SetFloat("Movement", nMovement);
                }

                // The buff's own character animator, when present, gets the same Movement value so
                // both stay in step.
                if (null != buff.animatorChar)
                {
                    buff.animatorChar.SetFloat("Movement", nMovement);
                }
            }

            // 이동 가능 여부
            if ((null != this.objSync && true == this.objSync.isTargetPos) || false == Mathf.Approximately(nMovement, 0f))
            {
                // A run effect starts when the player moves or has a target position and no run
                // effect is active. The Hiding buff blocks it.
                if (null == m_objRunFX || (null != m_objRunFX && m_objRunFX.gameObject.activeSelf == false))
                {
                    if (false == this.buff.Has(E_BUFF_TYPE.Hiding))
                    {
                        this.m_objRunFX = SAObjectEffect.Create(this.csvChar.runEffect.value, this.tmCache, false, false);
                    }
                }
            }

            // 이동 속성 및 이속 설정
            float   nMovementSpeedRate  = this.movementSpeedRate;
            float   nMovementSpeed      = this.movementSpeed;

            // The sync component gets the buffed speed and the rate-scaled rotation speed. The
            // animator's MovementSpeed is that speed divided by the base speed, so 4.4 against a
            // base of 5 gives 0.88.
            if (null != this.objSync)
            {
                this.objSync.inputMoveSpeed = nMovementSpeed;
                this.objSync.rotationSpeed  = this.csvChar.rotationSpeed.value * nMovementSpeedRate;
            }

            // 캐릭터 이속에 따른 에니메이션 속도 설정
            this.animator.SetFloat("MovementSpeed", nMovementSpeed / this.csvChar.movementSpeed.value);

            // 공격 속도에 따른 애니메이션 설정
            this.animator.SetFloat("AttackSpeed", this.attackSpeed);
        }

        // 내가 출동한 숲 찾기
        RaycastHit hit;
        // Casts from one unit above the player straight down against the forest layer only;
        // colliderForest is the forest under the player, or null.
        if (Physics.Raycast(this.tmCache.position + Vector3.up, Vector3.down, out hit, Mathf.Infinity, SAObject.layerMask[(int)E_LAYER.Forest]) == true)
        {
            this.colliderForest         = hit.collider;
        }
        else
        {
            this.colliderForest         = null;
        }

        // Each case first closes a progress bar whose callback belongs to a different input
        // (delegates compare equal when they point at the same method on the same object), then
        // sets up a new bar only when none is open.
        int nInputIndex;
        switch (this._GetInputType(out nInputIndex))
        {
            // 좋아요
            case E_INPUT.Like:
                if (null != m_uiObjProgress && m_uiObjProgress.callbackEnd != new Action<SAUIObjectProgress>(this.OnEndLikeInputCB))
                {
                    this.uiProgress         = null;
                }

                if (null == m_uiObjProgress)
                {
                    // Only the local player hears the like-progress sound; other players' bars are
                    // silent.
                    if (this == GSingletonMono<SAPlayManager>.Inst.myPlayer)
                    {
                        this.uiProgress.sound           = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_PROGRESS);
                    }
                    else
                    {
                        this.uiProgress.sound           = string.Empty;
                    }

                    // The index comes from the map lookup in _GetInputType and is handed back to
                    // the end callback. A like takes 6 seconds, and being hit resets it.
                    this.uiProgress.index               = nInputIndex;
                    this.uiProgress.endTimestamp        = 0;
                    this.uiProgress.enableHitReset      = true;
                    this.uiProgress.callbackEnd         = new Action<SAUIObjectProgress>(this.OnEndLikeInputCB);
                    this.uiProgress.duration            = 6f;
                    this.uiProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                }
                break;
            // 비상용 전력 원 (안테나)
            case E_INPUT.Antenna:
                if (null != m_uiObjProgress && m_uiObjProgress.callbackEnd != new Action<SAUIObjectProgress>(this.OnEndBatteryInputAntennaCB))
                {
                    this.uiProgress         = null;
                }

                if (null == m_uiObjProgress)
                {
                    this.uiProgress.sound               = string.Empty;
                    // Battery input at an antenna takes 3 seconds and can be reset by a hit, like
                    // the defence case below.
                    this.uiProgress.index               = nInputIndex;
                    this.uiProgress.endTimestamp        = 0;
                    this.uiProgress.enableHitReset      = true;
                    this.uiProgress.callbackEnd         = new Action<SAUIObjectProgress>(this.OnEndBatteryInputAntennaCB);
                    this.uiProgress.duration            = 3f;
                    this.uiProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                }
                break;
            // 비상용 전력 원 (방어 시설)
            case E_INPUT.Defence:
                if (null != m_uiObjProgress && m_uiObjProgress.callbackEnd != new Action<SAUIObjectProgress>(this.OnEndBatteryInputDefenceCB))
                {
                    this.uiProgress         = null;
                }

                if (null == m_uiObjProgress)
                {
                    this.uiProgress.sound               = string.Empty;
                    this.uiProgress.index               = nInputIndex;
                    this.uiProgress.endTimestamp        = 0;
                    this.uiProgress.enableHitReset      = true;
                    this.uiProgress.callbackEnd         = new Action<SAUIObjectProgress>(this.OnEndBatteryInputDefenceCB);
                    this.uiProgress.duration            = 3f;
                    this.uiProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                }
                break;
            // 무기 교체
            case E_INPUT.WeaponChange:
                if (null != m_uiObjProgress && m_uiObjProgress.callbackEnd != new Action<SAUIObjectProgress>(this.OnEndWeaponChangeCB))
                {
                    this.uiProgress         = null;
                }

                if (null == m_uiObjProgress)
                {
                    this.uiProgress.sound               = string.Empty;
                    this.uiProgress.index               = 0;
                    // The weapon-change bar ends at the stored network end time, ignores hits and
                    // has no map index.
                    this.uiProgress.endTimestamp        = this.m_cvWeaponChangeEndTime.value;
                    this.uiProgress.enableHitReset      = false;
                    this.uiProgress.callbackEnd         = new Action<SAUIObjectProgress>(this.OnEndWeaponChangeCB);
                    this.uiProgress.duration            = 1f;
                    this.uiProgress.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                }
                break;
            // 해당 사항 없음
            case E_INPUT.Total:
                // No interaction is available, so any open bar closes.
                this.uiProgress         = null;
                break;
        }

        // The reward queue advances only while in a room, because the early return above skips
        // this call otherwise.
        this._UpdateGetRandomItem();
    }

    public override void                    Destroy()
    {
        base.Destroy();

        // The UI, battery, weapon and effect objects are handed back; assigning null and 0 runs
        // the setters that return them to their pools.
        this.uiGauge        = null;
        this.uiEmoticon     = null;
        this.uiProgress     = null;
        this.repairItemID   = 0;

        this.getWeaponChangeItemCount       = 0;

        if (null != m_objRunFX)
        {
            m_objRunFX.Destroy();
            m_objRunFX      = null;
        }
        
        this.ReleaseWeapon();

        if (null != this.objSync && null != this.colliderCast)
        {
            // Re-enables the collider that SetDeath turns off, so a reused player starts
            // collidable.
            this.colliderCast.collider.enabled  = true;
        }

        this.weaponChangeID         = 0;
        this.weaponChangeLevel      = 0;
        this.weaponChangeEndTime    = 0;
    }

    public override void                    UpdateMovingObstacle(string prefabEffect)
    {
        base.UpdateMovingObstacle(prefabEffect);
        if (null != this.objSync)
        {
            // Clears any leftover movement goal by setting the sync target to the current
            // position.
            this.objSync.moveTarget             = this.objSync.position;
        }
    }

    public void     Init(int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel)
    {
        // Order matters: the character and level rows are needed before maxHP sets hp, and
        // LoadWeapon needs the level row for skill levels. The name UI is filled last, after the
        // weapon and skills exist.
        this.enabled                    = true;
        this.buff.enabled               = true;

        GLayer.SetLayer(this.gameObject, SAObject.layerMask[(int)E_LAYER.Player]);

        this.csvChar                    = GSingleton<SACSVManager>.Inst.character.GetData(charID);
        this.csvCharLevel               = GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, charLevel);
        this.csvCostume                 = GSingleton<SACSVManager>.Inst.costume.GetData(costumeID);
        this.csvCostumeLevel            = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, costumeLevel);

        if(null != this.goCostumeDeco)
        {
            this.goCostumeDeco.SetActive(0 <= this.csvCostumeLevel.level.value);
        }

        this.skillSlot.maxMP            = this.csvChar.mp.value;
        this.hp                         = this.maxHP;

        if (null != this.objSync)
        {
            // The sync component starts with the unbuffed table speeds; Update replaces them with
            // buffed values every frame.
            this.objSync.inputMoveSpeed = this.csvChar.movementSpeed.value;
            this.objSync.rotationSpeed  = this.csvChar.rotationSpeed.value;
        }

        this.LoadWeapon(weaponID, weaponLevel);

        this.uiName.uiLabelName.text    = this.nickName;
        this.uiName.team                = this.team;
        this.uiGauge.amount             = 0f;
        this.enableAutoCharSP           = true;
    }

    public void     LoadWeapon(int weaponID, int weaponLevel)
    {
        // The weapon row must be loaded before its level row, and both before the skill and
        // skill-slot setup that reads them.
        this.LoadWeapon(weaponID);
        this.csvWeaponLevel             = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, weaponLevel);
        this.skill.Init(this.csvWeapon.defaultAttackID.value, this.csvWeapon.skillID.value, this.csvChar.skillID.value);
        this.skillSlot.Init(this.csvChar.skillID.value, this.csvCharLevel.skillLevel.value, this.csvWeapon.skillID.value, this.csvWeaponLevel.skillLevel.value, this.csvWeapon.defaultAttackID.value, this.csvWeaponLevel.normalSkillLevel.value, this.csvWeaponLevel.chargeSkillLevel.value, 0, SACSVSkill.E_TARGET.Total);
        this.skillSlot.LoadUI();
    }

    public void     LoadWeapon(int weaponID)
    {
        // The old weapons are always released first. -1 switches to the emoticon controller, 0
        // loads the default stick controller, and any other ID loads the weapon row; csvWeapon
        // changes only in that last case.
        this.ReleaseWeapon();
        if (-1 == weaponID)
        {
            this.animator.runtimeAnimatorController     = m_acEmoticon;
        }
        else if (0 != weaponID)
        {
            this.csvWeapon              = GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);
            if (false == string.IsNullOrEmpty(this.csvWeapon.prefabLeft.value))
            {
                m_objWeapon[(int)E_WEAPON_POS.Left] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeapon>(this.csvWeapon.prefabLeft.value, true, this.tmWeaponLeft);
            }

            if (false == string.IsNullOrEmpty(this.csvWeapon.prefabRight.value))
            {
                m_objWeapon[(int)E_WEAPON_POS.Right] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectWeapon>(this.csvWeapon.prefabRight.value, true, this.tmWeaponRight);
            }

            for(int i = 0; i < m_objWeapon.Length; ++i)
            {
                if(null != m_objWeapon[i])
                {
                    Transform tmWeapon                  = m_objWeapon[i].tmCache;
                    // Each spawned weapon takes the player's layer and a zeroed local transform,
                    // and its renderers are registered with the player so they take part in the
                    // player's rendering changes.
                    GLayer.SetLayer(tmWeapon.gameObject, this.gameObject.layer);
                    tmWeapon.localPosition      = Vector3.zero;
                    tmWeapon.localRotation      = Quaternion.identity;
                    tmWeapon.localScale         = Vector3.one;

                    Renderer[] arrObjWeaponRenderer     = m_objWeapon[i].GetComponentsInChildren<Renderer>();
                    for(int j = 0; j < arrObjWeaponRenderer.Length; ++j)
                    {
                        this._AddRenderer(arrObjWeaponRenderer[j]);
                    }
                }
            }

            // The controller path comes from the weapon row; `as` leaves null if the loaded asset
            // is not a controller.
            this.m_acWeapon             = Resources.Load(this.csvWeapon.aniControl.value) as RuntimeAnimatorController;
            this.animator.runtimeAnimatorController     = m_acWeapon;

            this._LoadWeaponBullet(this.csvWeapon.prefabBullet.value);
            

            // 리셋 호출
            if (false == Mathf.Approximately(this.alpha, 1f))
            {
                // Setting 1 and then the old value makes the alpha setter run again for the
                // renderers just added; this is skipped when alpha is already about 1.
                float nAplha    = this.alpha;
                this.alpha      = 1f;
                this.alpha      = nAplha;
            }
        }
        else
        {
            this.m_acWeapon                             = Resources.Load("Controllers/Player/anim_stick") as RuntimeAnimatorController;
            this.animator.runtimeAnimatorController     = m_acWeapon;
        }

        // Both speeds start at 1 after a controller swap; Update overwrites them while no emotion
        // is playing.
        this.animator.SetFloat("AttackSpeed", 1f);
        this.animator.SetFloat("MovementSpeed", 1f);
    }

    public void     ReleaseWeapon()
    {
        // Renderers are unregistered before the weapon is destroyed and returned to the pool under
        // the play manager, so the player keeps no stale renderer.
        for(int i = 0; i < m_objWeapon.Length; ++i)
        {
            if(null != m_objWeapon[i])
            {
                Renderer[] arrObjWeaponRenderer     = m_objWeapon[i].GetComponentsInChildren<Renderer>();
                for(int j = 0; j < arrObjWeaponRenderer.Length; ++j)
                {
                    this._RemoveRenderer(arrObjWeaponRenderer[j]);
                }
                m_objWeapon[i].Destroy();
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objWeapon[i].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_objWeapon[i]                      = null;
            }
        }
        this._ReleaseWeaponBullet();
    }

    /// <summary>
    /// Stores the pending change only; the next Update sees the nonzero ID and opens the
    /// weapon-change bar, and OnEndWeaponChangeCB applies it.
    /// </summary>
    public void     SetWeaponChange(int weaponID, int weaponLevel, int endTimestamp)
    {
        this.weaponChangeID                 = weaponID;
        this.weaponChangeLevel              = weaponLevel;
        this.weaponChangeEndTime            = endTimestamp;
    }

    #region Network
    /// <summary>
    /// Checked in priority order: a like place (needs like points), then an antenna battery place,
    /// then a defence battery place (both need a battery), all only on Antenna or Practice maps,
    /// then a pending weapon change. nIndex is -1 whenever no map place is found.
    /// </summary>
    private E_INPUT _GetInputType(out int nIndex)
    {
        nIndex        = -1;
        if (SACSVMap.E_TYPE.Antenna == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value || SACSVMap.E_TYPE.Practice == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
        {
            // Antenna and Practice maps are both expected to be SAMapAntenna, since the lookups
            // below call it directly.
            SAMapAntenna map    = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;
            if (0 < this.likePoint)
            {
                nIndex          = map.GetEnableLikePlace(this);
                if (-1 != nIndex)
                {
                    return E_INPUT.Like;
                }
            }

            if (0 != repairItemID)
            {
                if (-1 != (nIndex = map.GetEnableBatteryPlaceAntenna(this)))
                {
                    return E_INPUT.Antenna;
                }
                else if (-1 != (nIndex = map.GetEnableBatteryPlaceDefence(this)))
                {
                    return E_INPUT.Defence;
                }
            }
        }

        if (0 != weaponChangeID)
        {
            return E_INPUT.WeaponChange;
        }

        return E_INPUT.Total;
    }

    public override bool    SetDeath(bool isDeath, bool update)
    {
        // Nothing changes unless base.SetDeath reports success. Death stops movement input,
        // disables the collider, clears buffs, drops the battery and cancels any held skill.
        // Revival re-enables the collider.
        if (base.SetDeath(isDeath, update))
        {
            if (true == isDeath)
            {
                if(null != this.objSync)
                {
                    this.objSync.inputMoveDir   = Vector3.zero;
                }

                this.colliderCast.collider.enabled      = false;
                this.buff.RemoveAll();

                // 로컬 상태 초기화
                this.repairItemID                   = 0;
                this.skill.pressSkillID             = 0;

                if (SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                {
                    // On Blackout maps a dead player fades out fully.
                    this.alphaRateTarget            = 0f;
                }
            }
            else
            {
                this.colliderCast.collider.enabled      = true;
            }
            return true;
        }
        return false;
    }

    public void     OnPressSkillReset(int skillID)
    {
        if (null != this.m_uiGauge)
        {
            this.uiGauge.amount                 = 0f;
        }
        // Ends a held skill: the gauge empties and the animator's SkillEnd flag is set.
        animator.SetBool("SkillEnd", true);
    }

    public override void    SendSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        // Send : RPC
        if (null == this.objSync || false == this.objSync.SendSkillReady(skillID, skillLevel, target, rot, enableMoving, seq))
        {
            // Send : Local
            skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
        }
    }

    public override void    SendSkillUse(int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
    {
        SACSVSkillLevel.S_Data csvSkillLevel    = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
        // A seq outside the damage table falls back to entry 0, and a skill level with no damage
        // entries sends nothing.
        if (0 > seq || csvSkillLevel.damage.Length <= seq)
        {
            if (0 == csvSkillLevel.damage.Length)
            {
                return;
            }
            seq = 0;
        }

        // Damage is scaled by the attack buff and rounded up: 100 with rate 0.15 gives 115, and
        // with rate 0.155 gives 115.5, rounded up to 116. Heal uses the same seq, unscaled.
        float nDamage   = csvSkillLevel.damage[seq].value * (1f + buff.status.attackRate.value);
        int nDamageInt  = Mathf.CeilToInt(nDamage);
        int nHeal       = csvSkillLevel.heal[seq].value;

        // Send : RPC
        if (null == this.objSync || false == this.objSync.SendSkillUse(senderIndex, skillID, skillLevel, pos, rot, dir, target, nDamageInt, nHeal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget))
        {
            // Send : Local
            skill.OnSkillUse(GSingletonPun<GPhotonManager>.Inst.timeStamp, senderIndex, skillID, skillLevel, pos, rot, dir, target, nDamageInt, nHeal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
        }
    }

    public override void    SendPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
    {
        // Send : RPC
        if (null == this.objSync || false == this.objSync.SendPressSkillApply(senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt))
        {
            // Send : Local
            skill.OnPressSkillApply(senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
        }
    }

    public override void    SendPushSearch(E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
    {
        // Send : RPC
        if (null == this.objSync || false == this.objSync.SendPushSearch(type, index, charID, skillID, buffID, damage, localPos))
        {
            // Send : Local
            skill.OnPushSearch(type, index, charID, skillID, buffID, damage, localPos);
        }
    }

    public override void    SendTargetPos(E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
    {
        // Send : RPC
        if (null == this.objSync || false == this.objSync.SendTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush))
        {
            // Send : Local
            skill.OnTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
        }
    }

    public bool             SetMoving(Vector3 dir)
    {
        // Without a sync component movement is not applied and false is returned. When movement is
        // blocked, a zero direction is sent so the player stops rather than keeping the last
        // input.
        if (null == this.objSync)
        {
            return false;
        }

        if (false == this.enableMoving)
        {
            dir = Vector3.zero;
        }
        return this.objSync.SetMoving(dir);
    }

    public override bool    IsSkillReady(int skillID, bool checkIsInTransition)
    {
        // Checked cheapest first: riding, emotion, base readiness, pending RPC, then the skill's
        // own check.
        if (true == ride)
        {
            return false;
        }

        if (true == playEmotion)
        {
            return false;
        }

        if (false == base.IsSkillReady(skillID, checkIsInTransition))
        {
            return false;
        }

        if (null != this.objSync && true == this.objSync.isSendRPC)
        {
            return false;
        }

        if (false == skill.IsEnableSkill(skillID, checkIsInTransition))
        {
            return false;
        }

        // 무기 체크
        if (null != objWeaponBullet)
        {
            // Bullet skills, read from the level 1 row, must wait until the weapon's bullet is
            // back in Idle.
            SACSVSkillLevel.S_Data csvSkillLevel    = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, 1);
            if (0 != csvSkillLevel.bulletID.value && SAObjectWeaponBullet.E_STATE.Idle != objWeaponBullet.state)
            {
                return false;
            }
        }
        return true;
    }

    public override void    SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp)
    {
        // With sendRPC true the raw heal is forwarded through the sender's player object, and
        // nothing happens if none is found. With sendRPC false it is scaled by the receiver's
        // recovery rate and rounded up (50 at rate 0.2 gives 60), applied, and its buffs are
        // added.
        if (true == sendRPC)
        {
            SAObjectPlayer player      = this._GetSenderPlayer(sendType, sendIndex);
            if (null != player)
            {
                player.SendHealObject(sendType, sendIndex, this.type, this.index, charID, skillID, buffID, costumeBuffID, heal, seq);
            }
        }
        else
        {
            int value   = Mathf.CeilToInt((float)heal * (1f + this.buff.status.hpRecoveryRate.value));
            base.SetHeal(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, value, seq, sendRPC, timestamp);

            if (0 != buffID)
            {
                buff.Add(buffID, 0);
            }

            if(0 != costumeBuffID)
            {
                buff.Add(costumeBuffID, 0);
            }
        }
    }

    public override bool    SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult)
    {
        // Incoming damage is scaled by the receiver's damage rate and rounded up: 100 at rate 0.25
        // gives 125. The shield buff and this value are used in both phases.
        int defDamage   = Mathf.CeilToInt((float)damage * (1f + buff.status.damageRate.value));
        SABuff shield   = buff.Find(E_BUFF_TYPE.Shield);
        int shieldValue = defDamage;

        if (true == sendRPC)
        {
            // Forward phase: riding or the Invincibility buff makes the hit invincible. Otherwise
            // a shield reports how much it absorbs as shieldResult, for example 40 of 125. The raw
            // damage and these flags are then forwarded.
            if (true == this.ride)
            {
                Invincibility       = true;
            }
            else
            {
                // 무적 여부
                if (true == (Invincibility = buff.Has(E_BUFF_TYPE.Invincibility)))
                {
                }
                // 보호막 여부
                else if (null != shield)
                {
                    if (true == shield.UpdateValue(out shieldValue, defDamage))
                    {
                        shieldResult    = defDamage - shieldValue;
                    }
                }
            }

            SAObjectPlayer senderPlayer     = this._GetSenderPlayer(sendType, sendIndex);
            if (null != senderPlayer)
            {
                senderPlayer.SendDamageObject(sendType, sendIndex, this.type, this.index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult);
            }
        }
        else
        {
            // Apply phase: the attack's buffs are added even when the hit is then blocked by
            // invincibility.
            if (0 != buffID)
            {
                buff.Add(buffID, 0);
            }

            if (0 != costumeBuffID)
            {
                buff.Add(costumeBuffID, 0);
            }

            // 무적 처리
            if (true == Invincibility)
            {
                // An invincible hit shows the no-damage text and returns false without calling the
                // base damage logic.
                SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
                return false;
            }

            // 보호막으로 대미지 흡수
            if (0 < shieldResult)
            {
                // The absorbed part comes off the damage and off the shield: 125 with 40 absorbed
                // leaves 85.
                shieldValue         -= shieldResult;
                if (null != shield)
                {
                    shield.UpdateValue(shieldResult);
                }
                SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));
            }

            // 은신일 경우 해제
            buff.Remove(E_BUFF_TYPE.Hiding);

            // Any hit that reaches this point ends Hiding. The damage left after the shield goes
            // to the base class and then to hp.
            if (base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, shieldValue, seq, sendRPC, timestamp, Invincibility, shieldResult))
            {
                // A player already at 0 hp takes no further damage or death processing.
                if (0 == this.hp)
                {
                    return false;
                }
                // 로컬 상태 갱신
                this.hp                         -= shieldValue;

                // On reaching 0: the killer gets a kill and this player a death, the kill message
                // shows, and hp is set to exactly 0. Except on Blackout maps, a respawn time is
                // set: timestamp 50000 with a 5-second respawn gives 55000.
                if (0 >= this.hp)
                {
                    // 킬 카운트 설정
                    GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, sendIndex, 1);
                    GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, this.index, 1);

                    // 죽음 메시지
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessageKill>().Player(sendType, sendIndex, this.index);

                    this.hp                     = 0;
                    if (SACSVMap.E_TYPE.Blackout != GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                    {
                        this.respawnTimestamp   = timestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.playerRespawnTime * 1000f);
                    }

                    // Logged only when a Devil object whose sender index matches the local
                    // player's index makes the kill.
                    if (E_OBJECT.Devil == sendType && null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
                    {
                        SAActon.Log(SAActon.E_TYPE.KillWithDevil, csvChar.id.value, 1);
                    }

                    // 맵 별 로직
                    switch (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value)
                    {
                        // 대 블랙 아웃
                        case SACSVMap.E_TYPE.Blackout:
                            // 무기 생성 요청
                            if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
                            {
                                Vector3 pos         = this.tmCache.position;
                                // Only the master client drops items, one more than this player's
                                // weapon draws, at most 10. Each target lies 4 units out along a
                                // random direction plus the unit-circle offset itself, so it ends
                                // 4 to 5 units from the body, or at the body when the sample is
                                // zero.
                                int nMax            = Mathf.Min(1 + this.getWeaponChangeItemCount, 10);
                                for (int i = 0; i < nMax; ++i)
                                {
                                    Vector2 vCircle             = UnityEngine.Random.insideUnitCircle;
                                    Vector3 inside              = new Vector3(vCircle.x, 0f, vCircle.y).normalized;
                                    Vector3 tgt                 = pos + inside * 4f;

                                    int playerID        = 0;
                                    int deathTimestamp  = 0;

                                    tgt.x              += vCircle.x;
                                    tgt.z              += vCircle.y;

                                    // 마지막 아이템에만 플레이어 정보 설정
                                    if (i == nMax - 1)
                                    {
                                        playerID        = this.index;
                                        deathTimestamp  = timestamp;
                                    }
                                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponItemCreate(GSingletonMono<SAPlayManager>.Inst.weaponItem.nextAllocIndex, pos, tgt, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, -1, playerID, deathTimestamp);
                                }
                            }
                            this.alphaRateTarget    = 0f;
                            break;
                        // 안테나 & 연습실
                        case SACSVMap.E_TYPE.Antenna:
                        case SACSVMap.E_TYPE.Practice:
                            // 인기도 처리
                            GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint(sendIndex, 5);
                            if (0 < likePoint)
                            {
                                if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
                                {
                                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendLikeCreate(GSingletonMono<SAPlayManager>.Inst.like.nextAllocIndex, tmCache.position + SAConfig.LIKE_OBJECT_PLAYER_DEATH_LOCAL_POS, tmCache.position, likePoint, timestamp + Mathf.CeilToInt(10f * 1000f), 0);
                                }
                                likePoint    = 0;
                            }
                            break;
                    }

                    // Only the local player's death plays a voice line, picked at random from the
                    // character's death lines.
                    if (this == GSingletonMono<SAPlayManager>.Inst.myPlayer)
                    {
                        SACSVCharacterVoice.S_Data csvCharVoice     = GSingleton<SACSVManager>.Inst.characterVoice.GetData(this.csvChar.id.value);
                        if (0 < csvCharVoice.death.Length)
                        {
                            int nIndex                              = UnityEngine.Random.Range(0, csvCharVoice.death.Length);
                            GSingletonMono<GSoundManager>.Inst.Add(csvCharVoice.death[nIndex].value, false, this.tmCache, false, 0f, true, 2f, 10f, 1f);
                        }
                    }
                }

                // 타격 모션
                if (0 == this.skill.pressSkillID)
                {
                    // The hit animation plays only when no skill is held, the skill ID is 0 or the
                    // skill row allows hit animations, and the animator is in the Ready or Damage
                    // state.
                    SACSVSkill.S_Data csvSkill  = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
                    if (0 == skillID || true == csvSkill.isHitAnimation.value)
                    {
                        if (true == this.IsAnimationState("Ready") || true == this.IsAnimationState("Damage"))
                        {
                            this.animator.SetTrigger("Damage");
                        }
                    }
                }
                return true;
            }
        }
        return false;
    }

    public void         SendBuff(int buffID, int endTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendBuff(buffID, endTimestamp);
    }

    public void         SendEmoticon(int id)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendEmoticon(id);
    }

    public void         SendCreateItemBox(int itemIndex, int posIndex, int id)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendCreateItemBox(itemIndex, posIndex, id);
    }

    public void         SendCreateItem(int itemIndex,  int id)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        // An item ID of 0 is not sent.
        if(0 == id)
        {
            return;
        }
        this.objSync.SendCreateItem(itemIndex, id);
    }

    public void         SendGetItem(int onwerID, int itemIndex, int createItemBoxTime, int itemID)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        // The current network timestamp is added so receivers know when the pickup happened.
        this.objSync.SendGetItem(onwerID, itemIndex, createItemBoxTime, itemID, GSingletonPun<GPhotonManager>.Inst.timeStamp);
    }

    public void         SendGetHealItem(int onwerID, int itemIndex, int itemID, int createItemTime)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendGetHealItem(onwerID, itemIndex, itemID, createItemTime);
    }

    public void         SendCreateAntenna(PunTeams.Team team, int createTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendCreateAntenna(team, createTimestamp);
    }

    public void         SendDestroyAntenna(PunTeams.Team team, int destroyTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDestroyAntenna(team, destroyTimestamp);
    }

    public void         SendBatteryInputAntenna(int senderIndex, int antennaIndex, float decTime, int timestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendBatteryInputAntenna(senderIndex, antennaIndex, decTime, timestamp);
    }

    public void         SendBatteryInputDefence(int senderIndex, int defenceIndex, float decTime, int timestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendBatteryInputDefence(senderIndex, defenceIndex, decTime, timestamp);
    }

    public void         SendLikeCreate(int index, Vector3 pos, Vector3 target, int point, int destroyTimestamp, int nextTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendLikeCreate(index, pos, target, point, destroyTimestamp, nextTimestamp);
    }

    public void         SendLikeInput(int senderIndex, int antennaIndex)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendLikeInput(senderIndex, antennaIndex);
    }

    public void         SendGetLike(int senderIndex, int likeIndex, int point)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendGetLike(senderIndex, likeIndex, point);
    }

    public void         SendDefenceDestroy(int index, int repairEndTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDefenceDestroy(index, repairEndTimestamp);
    }

    public void         SendDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDefenceAttack(index, damage, jsonSearchIndex, attackDelayTimestamp);
    }

    public void         SendDefenceHide(int index)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDefenceHide(index);
    }

    public void         SendDefenceWake(int index, int wakeTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDefenceWake(index, wakeTimestamp);
    }

    public void         SendRocketRideTime(PunTeams.Team team, int senderIndex, int rocketIndex)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendRocketRideTime(team, senderIndex, rocketIndex);
    }

    public void         SendRocketRide(PunTeams.Team team, int senderIndex, int respawnTimestamp, int targetIndex, int rocketIndex)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendRocketRide(team, senderIndex, respawnTimestamp, targetIndex, rocketIndex);
    }

    public void         SendDamageObject(E_OBJECT sendType, int sendID, E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendDamageObject(sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult);
    }

    public void         SendHealObject(E_OBJECT sendType, int sendID, E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendHealObject(sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq);
    }

    public void         SendWeaponItemCreate(int index, Vector3 pos, Vector3 target, int itemID, int posIndex, int playerID, int deathTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendWeaponItemCreate(index, pos, target, itemID, posIndex, playerID, deathTimestamp);
    }

    public void         SendGetWeaponItem(int senderIndex, int index, int itemID, int posIndex)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        // As with SendGetItem, the pickup is stamped with the current network time.
        this.objSync.SendGetWeaponItem(senderIndex, index, itemID, posIndex, GSingletonPun<GPhotonManager>.Inst.timeStamp);
    }

    public void         SendWeaponChange(int weaponID, int weaponLevel, int endTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendWeaponChange(weaponID, weaponLevel, endTimestamp);
    }

    public void         SendCloseRoomPlayer(int playerID, int deathTimestamp)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendCloseRoomPlayer(playerID, deathTimestamp);
    }

    public void         SendCloseRoomTime(int closeTimestamp, int roomIndex, int doorIndex, bool isAllClose)
    {
        // Send : RPC
        if (null == this.objSync)
        {
            return;
        }
        this.objSync.SendCloseRoomTime(closeTimestamp, roomIndex, doorIndex, isAllClose);
    }

    #endregion

    /// <summary>
    /// Cancels any held skill, switches to the emoticon controller, fires the trigger with this
    /// character's SelectID and hides the weapons. Waiting one frame lets the trigger take effect
    /// before the loop looks for the Ready tag.
    /// </summary>
    protected override IEnumerator OnPlayEmotion(string trigger, bool loop)
    {
        // 스킬 취소
        skill.pressSkillID = 0;

        this.animator.runtimeAnimatorController     = m_acEmoticon;
        this.animator.SetTrigger(trigger);
        this.animator.SetInteger("SelectID", this.csvChar.id.value);
        this.animator.SetBool("End", false);

        for (int i = 0; i < m_objWeapon.Length; ++i)
        {
            if(null != m_objWeapon[i])
            {
                m_objWeapon[i].gameObject.SetActive(false);
            }
        }

        yield return new WaitForEndOfFrame();

        // Waits while alive until the animator rests outside a transition in a Ready-tagged state.
        // With loop set, the current state restarts from its beginning whenever it finishes.
        while (0 < this.hp)
        {
            AnimatorStateInfo asi   = this.animator.GetCurrentAnimatorStateInfo(0);
            
            if (false == this.animator.IsInTransition(0) && asi.IsTag("Ready") == true)
            {
                break;
            }

            if (true == loop)
            {
                if (1f <= asi.normalizedTime)
                {
                    this.animator.Play(asi.fullPathHash, 0, 0f);
                }
            }
            yield return null;
        }

        // The weapon controller and weapons return on exit. If the player died during the emotion,
        // Death is triggered on the restored controller.
        this.animator.runtimeAnimatorController     = m_acWeapon;
        for (int i = 0; i < m_objWeapon.Length; ++i)
        {
            if (null != m_objWeapon[i])
            {
                m_objWeapon[i].gameObject.SetActive(true);
            }
        }

        if(0 >= this.hp)
        {
            this.animator.SetTrigger("Death");
        }
        m_coroutineEmotion = null;
    }

    public E_CANNON_MOTION      cannonMotion
    {
        set
        {
            // Write-only; each value sets both cannon flags, so the animator never has CannonReady
            // and CannonFly set at the same time from here. The controller is swapped only when it
            // differs.
            switch (value)
            {
                case E_CANNON_MOTION.Ready:
                    for(int i = 0; i < this.m_objWeapon.Length; ++i)
                    {
                        if (null != this.m_objWeapon[i])
                        {
                            this.m_objWeapon[i].gameObject.SetActive(false);
                        }
                    }

                    if (this.animator.runtimeAnimatorController != m_acEmoticon)
                    {
                        this.animator.runtimeAnimatorController = m_acEmoticon;
                    }
                    this.animator.SetBool("CannonReady", true);
                    this.animator.SetBool("CannonFly", false);
                    break;
                case E_CANNON_MOTION.Fire:
                    for (int i = 0; i < this.m_objWeapon.Length; ++i)
                    {
                        if (null != this.m_objWeapon[i])
                        {
                            this.m_objWeapon[i].gameObject.SetActive(false);
                        }
                    }

                    if (this.animator.runtimeAnimatorController != m_acEmoticon)
                    {
                        this.animator.runtimeAnimatorController = m_acEmoticon;
                    }
                    this.animator.SetBool("CannonReady", false);
                    this.animator.SetBool("CannonFly", true);
                    break;
                case E_CANNON_MOTION.Total:
                    for (int i = 0; i < this.m_objWeapon.Length; ++i)
                    {
                        if (null != this.m_objWeapon[i])
                        {
                            this.m_objWeapon[i].gameObject.SetActive(true);
                        }
                    }

                    if (this.animator.runtimeAnimatorController != m_acWeapon)
                    {
                        this.animator.runtimeAnimatorController = m_acWeapon;
                    }
                    break;
            }
        }
    }

    // 아이템 뽑기 관련
    // 아이템이 1개 추가될 때 즉시 추가할 경우 간격 너무 빠름, 스크롤 등 뻑 발생
    // 이런 문제로 인해 큐로 버프 저장, 스크롤 완료 후 버프 추가
    public void         AddGetRandomItem(int buffID, int itemID, int timestamp)
    {
        // Queues a reward for _UpdateGetRandomItem and raises the draw count, whose setter
        // refreshes the name UI.
        S_RandomItem item       = new S_RandomItem();

        item.buffID.value       = buffID;
        item.itemID.value       = itemID;
        item.timestamp.value    = timestamp;
        m_queueGetRandomItem.Enqueue(item);
        ++getWeaponChangeItemCount;
    }

    // 무기뽑기에서 스크롤 중일 때만 1회 실행
    public void         SetDataListGetRandomItem(List<SAData.S_RandomItem> listData)
    {
        // Replaces the whole queue with the given list in order; the draw count is left unchanged.
        m_queueGetRandomItem.Clear();

        for(int i = 0, max = listData.Count; i < max; ++i)
        {
            S_RandomItem item           = new S_RandomItem();
            item.buffID.value           = listData[i].buffID;
            item.itemID.value           = listData[i].itemID;
            item.timestamp.value        = listData[i].timestamp;
            m_queueGetRandomItem.Enqueue(item);
        }
    }
    
    // 무기뽑기에서 스크롤이 끝났을 때 1회 실행
    public List<SAData.S_RandomItem>    GetDataListGetRandomItem()
    {
        // Drains the queue into a list, then re-enqueues the same entries in the same order, so
        // the queue is unchanged and the caller gets a copy.
        List<SAData.S_RandomItem> list  = new List<SAData.S_RandomItem>();

        while(0 < m_queueGetRandomItem.Count)
        {
            SAData.S_RandomItem item    = new SAData.S_RandomItem();
            S_RandomItem qItem          = m_queueGetRandomItem.Dequeue();

            item.buffID                 = qItem.buffID.value;
            item.itemID                 = qItem.itemID.value;
            item.timestamp              = qItem.timestamp.value;

            list.Add(item);
        }

        for(int i = 0, max = list.Count; i < max; ++i)
        {
            S_RandomItem item           = new S_RandomItem();
            item.buffID.value           = list[i].buffID;
            item.itemID.value           = list[i].itemID;
            item.timestamp.value        = list[i].timestamp;
            m_queueGetRandomItem.Enqueue(item);
        }

        return list;
    }

    // 무기 뽑기 이펙트

    private void    _ReleaseGetRandomItemFX()
    {
        // Destroys the effect and returns it to the play manager's pool.
        if (null != m_objGetRandomItemFX)
        {
            m_objGetRandomItemFX.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objGetRandomItemFX.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objGetRandomItemFX    = null;
        }
    }

    private void    _UpdateGetRandomItem()
    {
        // 큐에 데이터가 있을 경우
        if (0 < m_queueGetRandomItem.Count)
        {
            // The head entry is handled over two passes: the first creates its effect, and a later
            // pass applies it. Items with buff 0 get the supply-change effect, HP buffs (maxHPRate
            // above 0) the HP effect, and all other buffs the attack effect.
            S_RandomItem item       = m_queueGetRandomItem.Peek();
            if (null == m_objGetRandomItemFX)
            {
                string effectPath       = string.Empty;
                if (0 == item.buffID.value)
                {
                    effectPath          = "Prefabs/Effect/Common/effect_common_supply_change";
                }
                else
                {
                    SACSVBuff.S_Data csvBuff    = GSingleton<SACSVManager>.Inst.buff.GetData(item.buffID.value);

                    // 체력
                    if (0f < csvBuff.status.maxHPRate.value)
                    {
                        effectPath          = "Prefabs/Effect/Common/effect_common_supply_hp";
                    }
                    // 공격력
                    else
                    {
                        effectPath          = "Prefabs/Effect/Common/effect_common_supply_attack";
                    }
                }

                if (null != (m_objGetRandomItemFX = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>(effectPath, true, this.tmCache)))
                {
                    m_objGetRandomItemFX.tmCache.localPosition        = Vector3.zero;
                    m_objGetRandomItemFX.tmCache.localRotation        = Quaternion.identity;
                    m_objGetRandomItemFX.tmCache.localScale            = Vector3.one;
                }
            }
            // 예약된 시간 됐을 경우 or 아이템이 2개 이상일 경우
            else if (item.timestamp.value <= GSingletonPun<GPhotonManager>.Inst.timeStamp || 1 < m_queueGetRandomItem.Count)
            {
                // 무기 뽑기
                if (0 == item.buffID.value)
                {
                    // A weapon draw enables weapon change and bumps the seed; only the local
                    // player sees the weapon-change window.
                    enableWeaponChange         = true;
                    ++weaponChangeSeed;

                    if (true == isMine)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                    }
                }
                // 버프
                else
                {
                    buff.Add(item.buffID.value, item.itemID.value);
                }

                // 로컬 메시지
                if (isMine)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItemRandomSelect(item.buffID.value);
                }

                // 큐 제거
                m_queueGetRandomItem.Dequeue();
                // The effect is released only when more entries remain, so the next entry creates
                // its own. After the last entry the effect is left to finish, and the reference is
                // dropped once it goes inactive.
                if (0 < m_queueGetRandomItem.Count)
                {
                    _ReleaseGetRandomItemFX();
                }
            }
        }
        // 이펙트 활동 없을 경우 해제
        else if(null != m_objGetRandomItemFX && false == m_objGetRandomItemFX.gameObject.activeSelf)
        {
            m_objGetRandomItemFX    = null;
        }
    }

    private void        OnEndBatteryInputAntennaCB(SAUIObjectProgress uiProgress)
    {
        // Only the master client sends. The begin time is the antenna's repair end minus the
        // battery's regen time in milliseconds, rounded up: 90000 − 2500 (regen 2.5) = 87500.
        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
        {
            SAMapObjectAntenna antenna  = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(uiProgress.index);
            if (null != antenna)
            {
                SACSVInGameItem.S_Data csvInGameItem    = GSingleton<SACSVManager>.Inst.inGameItem.GetData(repairItemID);
                int beginTimestamp                      = antenna.repairEndTimestamp - Mathf.CeilToInt(csvInGameItem.regenSpeed.value * 1000f);
                this.SendBatteryInputAntenna(this.index, uiProgress.index, csvInGameItem.regenSpeed.value, beginTimestamp);
            }
        }
    }

    private void        OnEndBatteryInputDefenceCB(SAUIObjectProgress uiProgress)
    {
        // Same calculation as the antenna callback, using the defence object found at the bar's
        // index.
        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
        {
            SAMapObjectDefence defence  = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(uiProgress.index);
            if (null != defence)
            {
                SACSVInGameItem.S_Data csvInGameItem    = GSingleton<SACSVManager>.Inst.inGameItem.GetData(repairItemID);
                int beginTimestamp                      = defence.repairEndTimestamp - Mathf.CeilToInt(csvInGameItem.regenSpeed.value * 1000f);
                this.SendBatteryInputDefence(this.index, uiProgress.index, csvInGameItem.regenSpeed.value, beginTimestamp);
            }
        }
    }

    private void        OnEndLikeInputCB(SAUIObjectProgress uiProgress)
    {
        // Only the master client reports the completed like input, with this player's index and
        // the like place index.
        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient)
        {
            this.SendLikeInput(this.index, uiProgress.index);
        }
    }

    private void        OnEndWeaponChangeCB(SAUIObjectProgress uiProgress)
    {
        // Applies the stored weapon, closes the bar and clears the pending change, so
        // _GetInputType stops reporting WeaponChange.
        this.LoadWeapon(this.weaponChangeID, this.weaponChangeLevel);
        this.uiProgress                 = null;

        this.weaponChangeID             = 0;
        this.weaponChangeLevel          = 0;
        this.weaponChangeEndTime        = 0;
        
        // Only the local player's bar plays a voice line, taken from the character the user
        // manager holds rather than csvChar.
        if (GSingletonMono<SAPlayManager>.Inst.myPlayer == uiProgress.objPlayer)
        {
            SACSVCharacterVoice.S_Data csvCharVoice     = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAUserManager>.Inst.charID);
            if (0 < csvCharVoice.selectWeapon.Length)
            {
                int nIndex                              = UnityEngine.Random.Range(0, csvCharVoice.selectWeapon.Length);
                GSingletonMono<GSoundManager>.Inst.Add(csvCharVoice.selectWeapon[nIndex].value, false, this.tmCache, false, 0f, true, 2f, 10f, 1f);
            }
        }
    }
}

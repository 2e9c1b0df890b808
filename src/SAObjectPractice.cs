/*
 * Practice dummy that walks toward targetPos, can be thrown along arcs through SetTargetPos, and
 * revives a fixed time after dying. Update gives an active arc priority, then a pending respawn,
 * and only otherwise walks. Each walking step is checked with IsCollsion against the character and
 * map layers, and the dummy may laugh when it stands idle. SetDamage scales and shields damage as
 * the monster does, reacts with Cry while not stunned, and on death schedules a respawn 3000
 * timestamp units ahead and calls UpdateLikePoint for the attacker with 4. Max hp and movement
 * speed are settable and kept in encrypted values.
 */
using UnityEngine;
using UnityEngine.AI;

public class SAObjectPractice : SAObject
{
    /// <summary>
    /// Combined character and map collision mask, built in Awake for the walking check.
    /// </summary>
    private int m_nLayerMask;
    private GCryptValue<int> m_cvMaxHP;
    private GCryptValue<float> m_cvMovementSpeed;
    /// <summary>
    /// Start, end, elapsed time, duration, peak height and priority of the arc currently being
    /// played.
    /// </summary>
    private Vector3 m_vTargetBeginPos = Vector3.zero;
    private Vector3 m_vTargetEndPos = Vector3.zero;
    private float m_fTargetTime;
    private float m_fTargetDuration;
    private float m_fTargetMaxHeight;
    private int m_nTargetPriority;
    private bool m_IsTargetPos;
    /// <summary>
    /// Idle time accumulated since the last emotion roll.
    /// </summary>
    private float m_fWaitTime;


    public Vector3 targetPos { get; set; }
    public int respawnTimestamp { get; set; }

    public override E_OBJECT type { get { return E_OBJECT.Practice; } }
    public override PunTeams.Team team { get { return PunTeams.Team.red; } }
    public override int maxHP
    {
        get { return this.m_cvMaxHP.value; }
        set { this.m_cvMaxHP.value = value; }
    }

    public override float weaponMovementSpeed { get { return 0.0f; } }
    public override float movementSpeed
    {
        get
        {
            float speed = this.m_cvMovementSpeed.value * (1.0f + this.weaponMovementSpeed);
            return speed * this.movementSpeedRate;
        }
        set { this.m_cvMovementSpeed.value = value; }
    }
    public override bool isTargetPos
    {
        get
        {
            return this.m_IsTargetPos;
        }
    }


    public override void Awake()
    {
        base.Awake();

        GLayer.SetLayer(this.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.PLAYER]);
        this.m_nLayerMask = SAObject.layerMask[(int)SAObject.E_LAYER_MASK.COLLOSION_CHARACTER] | SAObject.layerMask[(int)SAObject.E_LAYER_MASK.COLLOSION_MAP];

        this.animator.runtimeAnimatorController = Resources.Load("Controllers/Player/anim_spinner") as RuntimeAnimatorController;

        this.m_vUIHPPos = SAConfig.UI_PRACTICE_DUMMY_NAME_POS;
    }

    public override void Update()
    {
        base.Update();

        float deltaTime = GDateTime.smoothDeltaTime;
        Vector3 position = this.tmCache.position;

        // Arc position is a straight lerp plus a sine bump. For example, with duration 0.4, after
        // 0.1 s percent is 0.25 and the lift is sin(pi/4) ≈ 0.71 of maxHeight, with the full
        // height at 0.5 and none at either end.
        if (true == this.m_IsTargetPos)
        {
            this.m_fTargetTime += deltaTime;
            float percent = Mathf.Clamp01(this.m_fTargetTime / this.m_fTargetDuration);
            position = Vector3.Lerp(this.m_vTargetBeginPos, this.m_vTargetEndPos, percent);
            position.y += Mathf.Sin(Mathf.PI * percent) * this.m_fTargetMaxHeight;
            this.tmCache.position = position;

            // The arc ends when elapsed time reaches the duration. Its height is cleared, and the
            // stored priority stops mattering because m_IsTargetPos is false.
            if (this.m_fTargetDuration <= this.m_fTargetTime)
            {
                this.m_IsTargetPos = false;
                this.m_fTargetMaxHeight = 0.0f;
            }
        }
        else if (0 != this.respawnTimestamp)
        {
            if (this.respawnTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
            {
                this.hp = this.maxHP;
                this.respawnTimestamp = 0;
            }
        }
        else
        {
            // The dummy walks only while no emotion coroutine is running and pushSearchTarget is
            // off.
            if (null == this.m_coroutineEmotion && false == this.pushSearchTarget)
            {
                float movement = 0.0f;
                if (true == this.enableMoving)
                {
                    Vector3 dirTarget = this.targetPos - position;
                    Vector3 direction = dirTarget.normalized;
                    float distance = dirTarget.magnitude;

                    Quaternion rotation = this.tmCache.rotation;
                    movement = this.movementSpeed * deltaTime;
                    // The step is capped at the remaining distance to avoid overshooting. For
                    // example, speed 3 and dt 0.02 give 0.06, but only 0.04 is taken if the target
                    // is 0.04 away.
                    movement = Mathf.Min(movement, distance);
                    if (E_COLLISION.NOT == this.IsCollsion(position, direction, rotation, movement, this.m_nLayerMask))
                        this.tmCache.position = position + direction * movement;
                    else
                        movement = 0.0f;
                    this.tmCache.rotation = GPhotonObject.UpdateRotation(rotation, direction, 6.0f);
                }
                this.animator.SetFloat("Movement", 0.0001f <= movement ? 1.0f : 0.0f);

                // Each 5 s of idle time gives one roll. Random.Range(0, 100) yields 0 to 99, so
                // Laugh plays on 50 of 100 values, and the timer resets either way.
                if (0.0001f >= movement)
                {
                    this.m_fWaitTime += deltaTime;
                    if (5.0f <= this.m_fWaitTime)
                    {
                        if (50 > Random.Range(0, 100))
                            this.SetEmotion("Laugh");
                        this.m_fWaitTime = 0.0f;
                    }
                }   
            }
        }
    }

    public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult)
    {
        if (0 != buffID)
            this.buff.Add(buffID);
        if (0 != costumeBuffID)
            this.buff.Add(costumeBuffID);

        // Buffs are applied first, and an invincible dummy shows the no-damage text and takes
        // nothing.
        if (true == this.buff.Has(SACSVBuff.E_TYPE.Invincibility))
        {
            SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE"));
            return false;
        }

        // Same scaling as the monster. For example, 7 damage at rate 0.1 gives ceil(7.7) = 8.
        int realDamage = Mathf.CeilToInt(damage * (1.0f + this.buff.status.damageRate.value));

        SABuff shield = this.buff.Find(SACSVBuff.E_TYPE.Shield);
        int resultDamage = realDamage;
        if (null != shield && true == shield.UpdateValue(out resultDamage, realDamage))
            SAUIPlayDamage.Create(this.tmCache, Localization.Get("TEXT_INGAME_DAMAGE_TEXT_SHIELD"));

        if (true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, resultDamage, seq, sendRPC, timestamp, Invincibility, shieldResult))
        {
            // A dead dummy rejects hits until its respawn.
            if (0 == this.hp)
                return false;

            this.hp -= resultDamage;
            if (0 >= this.hp)
            {
                this.hp = 0;
                // Setting this makes Update stop walking and wait for the revive.
                this.respawnTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(3.0f * 1000);

                GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint(sendIndex, 4);
                if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
                    SAActon.Log(SAActon.E_TYPE.MonterKill, 0);
            }
            else
            {
                if (false == this.buff.Has(SACSVBuff.E_TYPE.Stun))
                    this.SetEmotion("Cry");
            }
            return true;
        }

        return false;
    }

    public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        // A new arc is refused only while one is active and its priority is higher. An equal or
        // higher priority replaces the arc and restarts it from time 0.
        if (true == this.m_IsTargetPos && priority < this.m_nTargetPriority)
            return;

        this.m_vTargetBeginPos = pos;
        this.m_vTargetEndPos = target;
        this.m_fTargetTime = 0.0f;
        this.m_fTargetDuration = duration;
        this.m_fTargetMaxHeight = maxHeight;
        this.m_nTargetPriority = priority;
        this.m_IsTargetPos = true;
    }

    public override void SetTargetPos(int timestamp, Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        if (true == this.m_IsTargetPos && priority < this.m_nTargetPriority)
            return;

        this.m_vTargetBeginPos = pos;
        // The end point is derived from direction and distance. For example, pos (0,0,0), dir
        // (1,0,0) and distance 3 end at (3,0,0).
        this.m_vTargetEndPos = pos + dir * distance;
        this.m_fTargetTime = 0.0f;
        this.m_fTargetDuration = duration;
        this.m_fTargetMaxHeight = maxHeight;
        this.m_nTargetPriority = priority;
        this.m_IsTargetPos = true;
    }
}

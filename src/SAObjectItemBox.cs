/*
 * Breakable item box driven by a three-state machine (Respawn, Idle, Destroy) that is created on
 * first access and stepped from Update. Network timestamps assigned to createTimestamp and
 * destroyTimestamp start a fade in or out. The starting alpha already accounts for time elapsed
 * since that timestamp. Respawn re-enables the colliders and moves to Idle once the box is fully
 * opaque. Destroy disables the colliders, fades out, then resets the box and hands it back to the
 * play manager's pool. Every accepted hit removes exactly one hp, and a call with sendRPC set is
 * only forwarded through the sender's player.
 */
using UnityEngine;

public class SAObjectItemBox : SAObject
{
    public enum E_STATE
    {
        Respawn = 0,
        Idle,
        Destroy,

        /// <summary>
        /// Marks the count of real states and is not registered with the state machine.
        /// </summary>
        Total,
    }

    private GCryptValue<int> m_cvCreateTimestamp;
    private GCryptValue<int> m_cvDestroyTimestamp;
    /// <summary>
    /// Child colliders cached in Awake, so that entering or leaving the Destroy state can toggle
    /// them all.
    /// </summary>
    private Collider[] m_collider = null;


    public SACSVInGameItemBox.S_Data csv { get; set; }
    public override E_OBJECT type { get { return SAObject.E_OBJECT.ItemBox; } }
    public override int maxHP { get { return this.csv.hp.value; } }
    public override float size { get { return this.csv.size.value; } }


    private GFSM<E_STATE> m_fsm = null;
    /// <summary>
    /// Built lazily so that Update, state and Destroy all share one machine with the three states
    /// registered.
    /// </summary>
    public GFSM<E_STATE> fsm
    {
        get
        {
            if (null == this.m_fsm)
            {
                this.m_fsm = new GFSM<E_STATE>();
                this.m_fsm.AddState(this, E_STATE.Respawn);
                this.m_fsm.AddState(this, E_STATE.Idle);
                this.m_fsm.AddState(this, E_STATE.Destroy);
            }
            return this.m_fsm;
        }
    }
    public E_STATE state
    {
        get { return this.fsm.state; }
        set { this.fsm.state = value; }
    }

    public int createTimestamp
    {
        get { return this.m_cvCreateTimestamp.value; }
        // Only a changed value restarts the fade, so assigning the same timestamp again has no
        // effect.
        set
        {
            if (this.m_cvCreateTimestamp.value != value)
            {
                this.m_cvCreateTimestamp.value = value;
                // The elapsed difference is divided by 1000 and then by 0.3 before clamping. For
                // example, now 1150 and value 1000 gives 150 / 1000 / 0.3 = 0.5, so alpha starts
                // at 0.5 and heads to 1.
                float percent = Mathf.Clamp01((GSingletonPun<GPhotonManager>.Inst.timeStamp - value) / 1000.0f / 0.3f);
                this.alpha = percent;
                this.alphaTarget = 1.0f;
            }
        }
    }

    public int destroyTimestamp
    {
        get { return this.m_cvDestroyTimestamp.value; }
        set
        {
            if (this.m_cvDestroyTimestamp.value != value)
            {
                this.m_cvDestroyTimestamp.value = value;
                float percent = Mathf.Clamp01((GSingletonPun<GPhotonManager>.Inst.timeStamp - value) / 1000.0f / 0.3f);
                // Mirror of the create fade. With the same 150 difference, alpha starts at 0.5 and
                // heads to 0.
                this.alpha = 1.0f - percent;
                this.alphaTarget = 0.0f;
            }
        }
    }


    public override void Awake()
    {
        base.Awake();

        GLayer.SetLayer(this.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.PLAYER_COLLISION_OBJECT]);
        this.m_collider = this.GetComponentsInChildren<Collider>();
        // The box sits on the player-collision-object layer and carves the nav mesh through its
        // obstacle.
        this.navMeshObstacle.enabled = true;

        this.m_vUIHPPos = SAConfig.UI_ITEMBOX_NAME_POS;
    }

    public override void Update()
    {
        base.Update();
        this.fsm.Update();
    }

    public override void Destroy()
    {
        base.Destroy();

        // Zeroing the timestamps makes the next assignment after pool reuse count as a change, so
        // the fade runs again.
        this.createTimestamp = 0;
        this.destroyTimestamp = 0;
        this.fsm.Reset();
    }

    public override void SetHeal(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp)
    { }

    public override bool SetDamage(E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool sendRPC, int timestamp, bool Invincibility, int shieldResult)
    {
        // With sendRPC set, the hit is only sent through the sender's player when one is found.
        // This call leaves hp untouched and returns false.
        if (true == sendRPC)
        {
            SAObjectPlayer player = this._GetSenderPlayer(sendType, sendIndex);
            if (null != player)
                player.SendDamageObject(sendType, sendIndex, this.type, this.index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult);

            return false;
        }

        // Buffs carried by the hit are added even though the damage amount itself is ignored.
        if (0 != buffID)
            this.buff.Add(buffID);
        if (0 != costumeBuffID)
            this.buff.Add(costumeBuffID);

        // Every hit counts as 1, so hp is a hit count. A box with 3 hp breaks on the third
        // accepted hit.
        damage = 1;
        if (true == base.SetDamage(sendType, sendIndex, charID, skillID, buffID, costumeBuffID, damage, seq, sendRPC, timestamp, Invincibility, shieldResult))
        {
            // A box already at 0 hp rejects further hits.
            if (0 == this.hp)
                return false;

            this.hp -= damage;
            if (0 >= this.hp)
            {
                this.hp = 0;

                // Only logged when the breaker is the local player's own object.
                if (E_OBJECT.Me == sendType && null != GSingletonMono<SAPlayManager>.Inst.myPlayer && sendIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
                    SAActon.Log(SAActon.E_TYPE.DestroyItemBox, this.index);
            }
            else
            {
                if (null != this.animator)
                    this.animator.SetTrigger("Damage");
            }
            return true;
        }

        return false;
    }

    void OnRespawnEnter()
    {
        this._EnabledCollider(true);
    }

    void OnRespawnUpdate()
    {
        // Stays in Respawn until the fade-in has reached full opacity.
        if (true == Mathf.Approximately(this.alpha, 1))
            this.state = E_STATE.Idle;
    }

    /// <summary>
    /// Clears the hp UI, disables the colliders so no further hits land, triggers Death and plays
    /// the csv destroy sound at the box.
    /// </summary>
    void OnDestroyEnter()
    {
        this.alphaTarget = 0.0f;
        this.uiHP = null;
        this._EnabledCollider(false);
        if (null != this.animator)
            this.animator.SetTrigger("Death");
        GSingletonMono<GSoundManager>.Inst.Add(this.csv.destroySound.value, false, this.tmCache);
    }

    void OnDestroyUpdate()
    {
        // When the fade-out completes, Destroy resets the timestamps and the machine before the
        // object goes back to the pool under the play manager's transform.
        if (true == Mathf.Approximately(this.alpha, 0.0f))
        {
            this.Destroy();
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(this.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
        }
    }

    private void _EnabledCollider(bool enabled)
    {
        // Guards calls made before Awake has filled the cache.
        if (null == this.m_collider)
            return;

        for (int i = 0; i < this.m_collider.Length; ++i)
            this.m_collider[i].enabled = enabled;
    }
}

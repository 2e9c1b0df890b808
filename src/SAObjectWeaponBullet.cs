/*
 * Runs a weapon projectile as a small state machine. In Idle it trails its source's bullet mount.
 * SetAttack stores the shot and starts the flight to the character position. Attack spawns the
 * real bullet through SAObjectSkill.CreateBullet, and Regen keeps it hidden until the network
 * timestamp passes the regen time, then it snaps back to the mount and idles again. Trigger
 * callbacks separately track whether it overlaps the layer held in layerMask[10], and disabling
 * resets both the state machine and that flag.
 */
using UnityEngine;

public class SAObjectWeaponBullet : SAObject
{
    #region Enums
    public enum E_STATE
    {
        Idle,
        AttackMoving,
        Attack,
        Regen,
        Destroy,

        Total
    }
    #endregion Enums

    #region Variables
    SAObject                        m_objSrc        = null;
    GFSM<E_STATE>                   m_fsm           = null;
    SAObjectSkill.S_Bullet          m_stBullet      = new SAObjectSkill.S_Bullet();
    GCryptValue<int>                m_cvRegenTime   = new GCryptValue<int>(0);
    Vector3                         m_vTarget       = Vector3.zero;
    Vector3                         m_vSrcPos       = Vector3.zero;
    float                           m_fTime         = 0f;

    bool                            m_IsInWall      = false;
    #endregion Variables

    #region Properties
    /// <summary>
    /// Write-only. Every assignment, even of the same object, calls ResetPos, and OnRegenUpdate
    /// relies on this to snap back to the mount.
    /// </summary>
    public SAObject                 objSrc
    {
        set
        {
            m_objSrc = value;

            ResetPos();
        }
    }

    public GFSM<E_STATE>            fsm
    {
        get
        {
            // Built lazily on first use, with one state per enum value except Total. Each state
            // has matching On...Enter/Update/Exit methods below.
            if(null == m_fsm)
            {
                m_fsm = new GFSM<E_STATE>();

                m_fsm.AddState(this, E_STATE.Idle);
                m_fsm.AddState(this, E_STATE.AttackMoving);
                m_fsm.AddState(this, E_STATE.Attack);
                m_fsm.AddState(this, E_STATE.Regen);
                m_fsm.AddState(this, E_STATE.Destroy);
            }
            return m_fsm;
        }
    }
    public E_STATE                  state
    {
        get { return fsm.state; }
        set { fsm.state = value; }
    }
    public E_STATE                  stateImmediately
    {
        set { fsm.stateImmediately = value; }
    }

	public bool						isInWall
	{
		get { return m_IsInWall; }
	}

	#endregion Properties

	#region MonoBehaviour
	public override void Update()
    {
        base.Update();

        fsm.Update();
    }
    public override void OnDisable()
    {
        base.OnDisable();

        fsm.Reset();
		// Cleared so a reused object starts outside any wall.
		m_IsInWall = false;
    }
    #endregion MonoBehaviour

    #region Methods
    public void SetAttack(int bulletID, Vector3 charPos, Vector3 dir, float distance, Vector3 targetPos, int senderIndex, int damage, int summonDamage, int heal, int seq, 
        System.Collections.Generic.List<SAObject.S_Index> searchIndex, bool isDamage, int skillID, int charID, int costumeBuffID, SACSVSkill.E_TARGET target, int buffID, PunTeams.Team senderTeam)
    {
        // The send time is taken from the Photon manager's timestamp so OnAttackEnter can measure
        // the regen delay from it.
        m_stBullet.timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
        m_stBullet.bulletID = bulletID;
        m_stBullet.charPos = charPos;
        m_stBullet.forward = dir;
        m_stBullet.distance = distance;
        m_stBullet.targetPos = targetPos;
        // Shots started through this method always carry the Player send type.
        m_stBullet.sendType = SAObject.E_OBJECT.Player;
        m_stBullet.senderIndex = senderIndex;
        m_stBullet.damage = damage;
        m_stBullet.summonDamage = summonDamage;
        m_stBullet.heal = heal;
        m_stBullet.seq = seq;
        m_stBullet.searchIndex = searchIndex;
        m_stBullet.isDamage = isDamage;
        m_stBullet.charID = charID;
        m_stBullet.skillID = skillID;
        m_stBullet.target = target;
        m_stBullet.costumeBuffID = costumeBuffID;
        m_stBullet.buffID = buffID;
        m_stBullet.senderTeam = senderTeam;

        state = E_STATE.AttackMoving;
    }
    public void ResetPos()
    {
        // With no source, the object resets to the world origin at unit scale.
        if(null == m_objSrc)
        {
            tmCache.position = Vector3.zero;
            tmCache.rotation = Quaternion.identity;
            tmCache.localScale = Vector3.one;
        }
        else
        {
            // Parenting under tmBullet and zeroing the local values places the object exactly at
            // the mount. Reparenting to the play manager below keeps that world pose while
            // detaching it from the source.
            tmCache.parent = m_objSrc.tmBullet;
            tmCache.localPosition = Vector3.zero;
            tmCache.localRotation = Quaternion.identity;
            tmCache.localScale = Vector3.one;
        }

        tmCache.parent = GSingletonMono<SAPlayManager>.Inst.tmCache;
    }

    void OnIdleEnter()
    {
        visible = true;
        animator.SetBool("Visible", true);
    }
    void OnIdleUpdate()
    {
        if(null == m_objSrc)
            return;

        Vector3 pos = tmCache.position;
        // Moves 3% of the remaining distance each frame, so it slows as it nears the mount.
        Vector3 next = Vector3.Slerp(pos, m_objSrc.tmBullet.position, 0.03f);
        Vector3 diff = (next - pos);
        float mag = diff.magnitude;

        tmCache.position = next;

        Vector3 rot;
        // Once a step is 0.05 units or less, it takes the source's facing instead of looking along
        // a near-zero direction. Either way, the rotation turns 10% toward its goal per frame.
        if(0.05f >= mag)
            rot = m_objSrc.tmCache.rotation.eulerAngles;
        else
            rot = Quaternion.LookRotation(diff.normalized, Vector3.up).eulerAngles;

        tmCache.rotation = Quaternion.Slerp(tmCache.rotation, Quaternion.Euler(rot), 0.1f);
    }
    void OnIdleExit()
    {

    }
    void OnAttackMovingEnter()
    {
        animator.SetTrigger("Attack");
        animator.SetBool("Visible", false);
        // Remembers the start point so the flight interpolates from a fixed origin rather than
        // from its own moving position.
        m_vSrcPos = tmCache.position;
        m_fTime = 0f;
    }
    void OnAttackMovingUpdate()
    {
        m_fTime += GDateTime.smoothDeltaTime;
        // The flight to charPos lasts 0.2 seconds: after 0.1 s percent is 0.5, and it stays
        // clamped at 1 once reached.
        float percent = Mathf.Clamp01(m_fTime / 0.2f);

        tmCache.position = Vector3.Slerp(m_vSrcPos, m_stBullet.charPos, percent);

        if(1f <= percent)
            stateImmediately = E_STATE.Attack;
    }
    void OnAttackEnter()
    {
        SACSVBullet.S_Data stData = GSingleton<SACSVManager>.Inst.bullet.GetData(m_stBullet.bulletID);

        // regenTime is multiplied by 1000 and rounded up, so 1.2504 adds 1251 to the send
        // timestamp.
        m_cvRegenTime.value = m_stBullet.timestamp + Mathf.CeilToInt(stData.regenTime.value * 1000f);

        // The real bullet starts from this object's current position, with the source's position
        // and layerMask[5] also passed along. This requires objSrc to have been set.
        SAObjectSkill.CreateBullet(m_stBullet.bulletID, tmCache.position, m_stBullet.forward, m_stBullet.distance, m_stBullet.targetPos, m_stBullet.senderIndex, m_stBullet.sendType,
            m_stBullet.damage, m_stBullet.summonDamage, m_stBullet.heal, m_stBullet.searchIndex, m_stBullet.isDamage, m_stBullet.skillID, m_stBullet.charID, m_stBullet.costumeBuffID, 
            m_stBullet.seq, m_stBullet.target, m_stBullet.buffID, m_stBullet.senderTeam, m_objSrc.tmCache.position, layerMask[5]);
    }
    void OnAttackUpdate()
    {
        // Attack lasts a single update: the object hides and moves on to Regen.
        visible = false;

        state = E_STATE.Regen;
    }
    void OnAttackExit()
    {

    }
    void OnRegenEnter()
    {

    }
    void OnRegenUpdate()
    {
        if(m_cvRegenTime.value <= GSingletonPun<GPhotonManager>.Inst.timeStamp)
        {
            // Reassigning objSrc to itself runs ResetPos, jumping back to the mount before Idle
            // starts trailing it again.
            objSrc = m_objSrc;
            
            state = E_STATE.Idle;
        }
    }
    void OnRegenExit()
    {

    }

    void OnDestroyEnter()
    {

    }
    void OnDestroyUpdate()
    {

    }
    void OnDestroyExit()
    {

    }

	void OnTriggerEnter(Collider other)
	{
		// Entering a collider on that layer sets the flag, and OnTriggerExit clears it for the
		// same layer.
		if(other.gameObject.layer == layerMask[10])
		{
			m_IsInWall = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.layer == layerMask[10])
		{
			m_IsInWall = false;
		}
	}
	#endregion Methods
}

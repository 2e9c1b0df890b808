/*
 * Drives a computer-controlled character on top of the nav-mesh agent base. Each frame Update
 * first advances any scripted arc move. Then, while no skill coroutine is running, it picks a
 * target (the first item box in m_listItemBox or the nearest enemy), tries to attack it, and ticks
 * a three-state machine (Idle, Moving, Chase) whose Enter/Update/Exit hooks are virtual.
 * Targeting, attacking and subclasses share m_objTarget, m_IsLock and m_nItemBoxAttackCount.
 * Random choices reseed through randomSeed, built from the object index, a per-object counter and
 * the room update timestamp. A skill is sent as ready at once and as used after its cast time,
 * inside a coroutine whose handle pauses the AI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAObjectAI : SANavMeshAgent
{
	/// <summary>
	/// States of the machine; Total is never registered by the fsm getter.
	/// </summary>
	public enum E_STATE
    {
        Idle,
        Moving,
        Chase,
        Total
    }

    /// <summary>
    /// Built lazily by the fsm property, so read it through fsm rather than directly.
    /// </summary>
    GFSM<E_STATE> m_fsm;

    /// <summary>
    /// OnEnable sets this to -1. Any other value makes _UpdateStateItem, _UpdateStateItemBox and
    /// _UpdateStateEnemy return at once.
    /// </summary>
    public int respawnRoomIndex
    {
        get;
        set;
    }

    /// <summary>
    /// On first access this creates the machine and registers Idle, Moving and Chase with this
    /// object as owner.
    /// </summary>
    public GFSM<E_STATE> fsm
    {
        get
        {
            if (null == m_fsm)
            {
                m_fsm = new GFSM<E_STATE>();
                m_fsm.AddState(this, E_STATE.Idle);
                m_fsm.AddState(this, E_STATE.Moving);
                m_fsm.AddState(this, E_STATE.Chase);
            }

            return m_fsm;
        }
    }

    /// <summary>
    /// Both accessors go through fsm, so the first read or write also builds the machine.
    /// </summary>
    public E_STATE state
    {
        get
        {
            return fsm.state;
        }
        set
        {
            fsm.state = value;
        }
    }

    /// <summary>
    /// Scripted move: Update lerps from begin to end over m_fTargetDuration seconds and lifts it by
    /// a sine arc of m_fTargetMaxHeight. While a move runs, m_nTargetPriority lets lower-priority
    /// requests be refused.
    /// </summary>
    Vector3 m_vTargetBeginPos = Vector3.zero;
    Vector3 m_vTargetEndPos = Vector3.zero;
    float m_fTargetTime;
    float m_fTargetDuration;
    float m_fTargetMaxHeight;
    int m_nTargetPriority;
    bool m_IsTargetPos;
    public bool isTargetPos
    {
        get
        {
            return m_IsTargetPos;
        }
    }

    /// <summary>
    /// Counter behind randomSeed, held in a GCryptValue and read and written only through
    /// randomSeedCount.
    /// </summary>
    GCryptValue<int> m_cvRandomSeedCount;
    public int randomSeedCount
    {
        get
        {
            return m_cvRandomSeedCount.value;
        }
        set
        {
            m_cvRandomSeedCount.value = value;
        }
    }

    /// <summary>
    /// Horizontal vector from a point inside the unit circle. Its length is at most 1, so the
    /// offset _GetRandomPos adds is at most the drawn distance.
    /// </summary>
    protected Vector3 randomDir
    {
        get
        {
            Vector2 temp = Random.insideUnitCircle;
            return new Vector3(temp.x, 0f, temp.y);
        }
    }

    /// <summary>
    /// Each read increments the counter first, so two reads never give the same seed. Example:
    /// index 2, counter moving from 4 to 5 and timestamp T gives 20000 + 5 + T.
    /// </summary>
    protected int randomSeed
    {
        get
        {
            randomSeedCount++;

            return (objSrc.index * 10000) + randomSeedCount + GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp;
        }
    }
	
	/// <summary>
	/// Seconds of frame time counted while a live target has a non-zero box hit count. After more
	/// than 1 s the count goes back to 0.
	/// </summary>
	float m_fResetTime;
	/// <summary>
	/// Attacks started against the current item box. SetAttack refuses once this reaches the box's
	/// hp, and _UpdateStateItem then walks onto the box.
	/// </summary>
	int m_nItemBoxAttackCount;
	SAMapObjectItemBox m_objGetItemBox;
	/// <summary>
	/// Handle of the running skill coroutine; non-null means isUsedSkill is true.
	/// </summary>
	Coroutine m_coroutineSkill;
	bool m_IsSkillCleared;
	SAObject m_objTarget;
	/// <summary>
	/// Set when a walk to a box or item is committed. While true, _UpdateStateItemBox and
	/// _UpdateStateItem return early.
	/// </summary>
	protected bool m_IsLock;
	
	/// <summary>
	/// Reused buffers that each search clears before filling, so searches allocate no new lists.
	/// _SearchEnemy hands back m_listSearchEnemy itself, so the next search changes the list a
	/// caller holds.
	/// </summary>
	GList<SAObject> m_listSearchAll = new GList<SAObject>();
    GList<SAObject> m_listSearchEnemy = new GList<SAObject>();
	GList<SAObjectItem> m_listSearchItem = new GList<SAObjectItem>();
	List<SAObjectWeaponItem> m_listSearchWeaponItem = new List<SAObjectWeaponItem>();
    /// <summary>
    /// Candidate boxes filled by subclasses. _UpdateStateItemBox looks only at entry 0; _SearchItem
    /// takes the item from every entry with a non-zero itemID.
    /// </summary>
    protected GList<SAMapObjectItemBox> m_listItemBox = new GList<SAMapObjectItemBox>();

	public override void Awake()
    {
        base.Awake();

        m_objTarget = null;
    }

    public override void Update()
    {
        base.Update();

        // The arc advances before the hp check, so a dead object still completes its move.
        if (m_IsTargetPos)
        {
            float deltaTime = GDateTime.smoothDeltaTime;
            Vector3 pos = objSrc.tmCache.position;
            m_fTargetTime += deltaTime;
            // Example: duration 0.5 s with 0.25 s elapsed gives progress 0.5. That is the midpoint
            // plus the full maxHeight, since sin(π·0.5) is 1; at progress 0 and 1 the lift is 0.
            float progress = Mathf.Clamp01(m_fTargetTime / m_fTargetDuration);
			pos = Vector3.Lerp(m_vTargetBeginPos, m_vTargetEndPos, progress);
            pos.y += Mathf.Sin(Mathf.PI * progress) * m_fTargetMaxHeight;
            objSrc.tmCache.position = pos;
            // Progress was clamped to 1 on this frame, so the object ends exactly on the end point
            // before the move stops.
            if (m_fTargetDuration <= m_fTargetTime)
            {
                m_IsTargetPos = false;
                m_fTargetMaxHeight = 0f;
            }
        }
        
        if (null == objSrc || 0 >= objSrc.hp)
        {
            return;
        }

        // While a skill coroutine runs, targeting, attacking and the state machine all pause.
        if (!isUsedSkill)
        {
            // The box check runs before the enemy check, so an enemy in range overwrites the box
            // target chosen in the same frame.
            _UpdateStateItemBox();
            _UpdateStateEnemy();

            // Rate 10 gives about a 10 percent chance per frame to fire once a skill is ready and
            // in range. Each attack started on a box counts toward its hp.
            if (SetAttack(m_objTarget, m_nItemBoxAttackCount, 10))
            {
                if (m_objTarget.type == SAObject.E_OBJECT.ItemBox)
                {
                    m_nItemBoxAttackCount++;
                }
            }

            // A dead target is dropped. Otherwise, after a box has been hit, the hit count clears
            // once more than 1 s passes, so SetAttack can hit it again.
            if (null != m_objTarget)
            {
                if (0 >= m_objTarget.hp)
                {
                    m_objTarget = null;
                }
                else if (0 < m_nItemBoxAttackCount)
                {
                    m_fResetTime += GDateTime.deltaTime;
                    if (1f < m_fResetTime)
                    {
                        m_nItemBoxAttackCount = 0;
                        m_fResetTime = 0f;
                    }
                }
            }

            // The state machine is not ticked during a scripted move, so it cannot set a path
            // mid-arc.
            if (!isTargetPos)
            {
                fsm.Update();
            }
        }
    }

    public override void OnEnable()
    {
        base.OnEnable();

        respawnRoomIndex = -1;
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Starts an arc from the current position and returns false only when a running move has
    /// higher priority; equal priority replaces it. A duration of about zero teleports to target
    /// without touching the running move's fields. Both cases clear the nav-mesh path.
    /// </summary>
    public bool SetTargetPos(Vector3 target, float duration, float maxHeight, int priority)
    {
        if (m_IsTargetPos && priority < m_nTargetPriority)
        {
            return false;
        }

        if (Mathf.Approximately(duration, 0f))
        {
            objSrc.tmCache.position = target;
        }
        else
        {
            m_vTargetBeginPos = objSrc.tmCache.position;
            m_vTargetEndPos = target;
            m_fTargetMaxHeight = maxHeight;
            m_fTargetDuration = duration;
            m_fTargetTime = 0f;
            m_nTargetPriority = priority;
            m_IsTargetPos = true;
        }

        ResetPath();

        return true;
    }

    /// <summary>
    /// Sets a move with an explicit start point and elapsed time. It has no priority check, clears
    /// no path and returns nothing.
    /// </summary>
    public void SetTargetPos(Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time)
    {
        m_vTargetBeginPos = pos;
        m_vTargetEndPos = target;
        m_fTargetMaxHeight = maxHeight;
        m_fTargetDuration = duration;
        m_fTargetTime = time;
        m_nTargetPriority = priority;
        m_IsTargetPos = true;
    }

    /// <summary>
    /// Priority-checked arc from pos to target, restarting the elapsed time and clearing the path.
    /// </summary>
    public void SetTargetPos(Vector3 pos, Vector3 target, Quaternion rot, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        if (m_IsTargetPos && priority < m_nTargetPriority)
        {
            return;
        }

        m_vTargetBeginPos = pos;
        m_vTargetEndPos = target;
        m_fTargetTime = 0f;
        m_fTargetDuration = duration;
        m_fTargetMaxHeight = maxHeight;
        m_nTargetPriority = priority;
        m_IsTargetPos = true;

        ResetPath();
    }

    /// <summary>
    /// The end point is pos + dir·distance. Example: pos (0,0,0), dir (1,0,0), distance 4 gives
    /// (4,0,0). dir is used as given, so its length scales the distance.
    /// </summary>
    public void SetTargetPos(Vector3 pos, Vector3 dir, float distance, float duration, float maxHeight, int priority, bool charCollision, string hitEffect)
    {
        if (m_IsTargetPos && priority < m_nTargetPriority)
        {
            return;
        }

        m_vTargetBeginPos = pos;
        m_vTargetEndPos = pos + (dir * distance);
        m_fTargetTime = 0f;
        m_fTargetDuration = duration;
        m_fTargetMaxHeight = maxHeight;
        m_nTargetPriority = priority;
        m_IsTargetPos = true;

        ResetPath();
    }

    /// <summary>
    /// Point on the line toward the target that stops half the target's size short of its centre.
    /// Example: 10 units away with size 2 gives a point 9 units from here.
    /// </summary>
    protected Vector3 _GetTargetPos(SAObject objTarget)
    {
        Vector3 posThis = objSrc.tmCache.position;
        Vector3 posTarget = objTarget.tmCache.position;
        Vector3 dist = posTarget - posThis;
        float distance = dist.magnitude;

        return posThis + (dist.normalized * (distance - (objTarget.size * 0.5f)));
    }

    /// <summary>
    /// The distance is drawn under one fresh seed and the direction under another, and each read of
    /// randomSeed advances the counter. Random stays seeded this way for later calls.
    /// </summary>
    protected Vector3 _GetRandomPos(Vector3 pos, float min, float max)
    {
        Random.InitState(randomSeed);
        float dist = Random.Range(min, max);
        Random.InitState(randomSeed);

        return pos + (randomDir * dist);
    }

    /// <summary>
    /// Candidates are the item of each box with a non-zero itemID. Added to these are every weapon
    /// item on the map when showWeaponItem is set, or else the active, visible ones in roomIndex.
    /// Returns entry 0 after sorting with SAPlayManager.CompareDistance, or null when there are
    /// none.
    /// </summary>
    protected SAObjectItem _SearchItem(GList<SAMapObjectItemBox> listItemBox, int roomIndex, bool showWeaponItem)
	{
        Vector3 posThis = objSrc.tmCache.position;
		m_listSearchItem.Clear();

        if (null != listItemBox)
        {
            for (int i = 0, cnt = listItemBox.Count; i < cnt; i++)
            {
				if (0 != listItemBox[i].itemID)
				{
					m_listSearchItem.Add(listItemBox[i].objItem);
				}
            }
        }
        
        if (showWeaponItem)
        {
            foreach (KeyValuePair<int, SAObjectWeaponItem> iter in GSingletonMono<SAPlayManager>.Inst.weaponItem.hashData)
            {
                // Distance from this object, written before the sort.
                iter.Value.searchDistance = (iter.Value.tmCache.position - posThis).magnitude;
                m_listSearchItem.Add(iter.Value);
            }
        }
        else
        {
            GList<SAObjectWeaponItem> listWeaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.FindRoomList(roomIndex);
            if(null != listWeaponItem && 0 < listWeaponItem.Count)
			{
				for(int i = 0, cnt = listWeaponItem.Count; cnt > i; ++i)
				{
					// Skips weapon items that are inactive, have a target alpha of 0 or less, or
					// are not visible.
					if (!listWeaponItem[i].gameObject.activeSelf || 0f >= listWeaponItem[i].alphaTarget || !listWeaponItem[i].visible)
					{
						continue;
					}
					
					m_listSearchItem.Add(listWeaponItem[i]);
				}
			}
        }
        
		if(0 < m_listSearchItem.Count)
		{
			m_listSearchItem.Sort(SAPlayManager.CompareDistance);
			return m_listSearchItem[0];
		}
		
        return null;
    }

    /// <summary>
    /// Collects living, active, visible players within distance, leaving out this object and, in
    /// team mode, teammates. When the searcher is a Player, monsters are added too. Writes each
    /// hit's searchDistance, then sorts nearest first. Returns null only when objSrc is null.
    /// </summary>
    protected GList<SAObject> _SearchEnemy(float distance)
	{
        if (null == objSrc)
        {
            return null;
        }

        Vector3 posThis = objSrc.tmCache.position;
        m_listSearchEnemy.Clear();
		
		foreach (KeyValuePair<int, SAObjectPlayer> iter in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
		{
            if (null == iter.Value)
            {
                continue;
            }

			//自分はスキップ
			if (objSrc.type == SAObject.E_OBJECT.Player && iter.Key == objSrc.index)
			{
				continue;
			}
		
            //チーム戦の場合、同じチームだった場合はスキップ
            SACSVMap.S_Data stMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if(SACSVMap.E_MODE.Team == stMap.mode.value)
			{
				if(SAPlayManager.IsSameTeam(objSrc.index, iter.Key))
				{
					continue;
				}
			}

            if (!iter.Value.gameObject.activeSelf || 0f >= iter.Value.alpha || !iter.Value.visible)
            {
                continue;
            }

            if (0 >= iter.Value.hp)
            {
                continue;
            }

            Vector3 dist = iter.Value.tmCache.position - posThis;
            float dis = dist.magnitude;
            // The range is inclusive: a player exactly distance away is kept.
            if(distance < dis)
			{
                continue;
            }
			
            iter.Value.searchDistance = dis;
            m_listSearchEnemy.Add(iter.Value);
        }

        if (objSrc.type == SAObject.E_OBJECT.Player)
        {
            foreach (KeyValuePair<int, SAObjectMonster> iter in GSingletonMono<SAPlayManager>.Inst.monster.hashData)
            {
                if (null == iter.Value)
                {
                    continue;
                }

                if (!iter.Value.gameObject.activeSelf || 0f >= iter.Value.alpha)
                {
                    continue;
                }

                if (0 >= iter.Value.hp)
                {
                    continue;
                }

                Vector3 dist = iter.Value.tmCache.position - posThis;
                float dis = dist.magnitude;
                if (distance < dis)
                {
                    continue;
                }

                iter.Value.searchDistance = dis;
                m_listSearchEnemy.Add(iter.Value);
            }
        }

        // Zero or one entry needs no sort.
        if (1 < m_listSearchEnemy.Count)
        {
            m_listSearchEnemy.Sort(SAPlayManager.CompareDistance);
        }
		
        return m_listSearchEnemy;
    }

    public bool isUsedSkill
    {
        get
        {
            return (null != m_coroutineSkill);
        }
    }

	/// <summary>
	/// Counts the non-zero ids among the attack, weapon skill and character skill slots, from 0 to
	/// 3; it is 0 when objSrc is null.
	/// </summary>
	public int skillCount
	{
		get
		{
			int count = 0;
			if (null != objSrc)
			{
                if (0 != objSrc.skillSlot.attackID)
				{
					count++;
				}
				
				if (0 != objSrc.skillSlot.weaponSkillID)
				{
					count++;
				}
				
				if (0 != objSrc.skillSlot.charSkillID)
				{
					count++;
				}
			}
			
			return count;
		}
	}

	/// <summary>
	/// Returns true only when a skill was started. It rejects a null target, a box already hit hp
	/// times, an active skill, no usable skill, or a skill that is not ready. Then it rolls
	/// Random.Range(0,100) &lt; rate, so rate 10 fires about one call in ten.
	/// </summary>
	public bool SetAttack(SAObject objTarget, int itemBoxAttackCount, int rate)
	{
        if (null == objTarget)
        {
            return false;
        }
		
        //ボックスタイプはカウントチェックする
		if (SAObject.E_OBJECT.ItemBox == objTarget.type)
        {
			// Example: a box with hp 3 allows attack counts 0, 1 and 2 and is refused at 3.
			if (objTarget.hp <= itemBoxAttackCount)
			{
				return false;
			}
		}
		
		if (isUsedSkill) {
			return false;
		}
		
        int skillID = 0;
        int skillLevel = 0;
		
        if(!_IsAttackState(objTarget, out skillID, out skillLevel))
		{
			return false;
		}
		
        Vector3 posTarget = m_objTarget.tmCache.position;
        Vector3 dist = posTarget - objSrc.tmCache.position;
        Vector3 dir = dist.normalized;

        if (!objSrc.IsSkillReady(skillID, true))
		{
			return false;
		}
		
		// Reseeding first makes the roll depend on randomSeed.
		Random.InitState(randomSeed);
		
        if (Random.Range(0, 100) < rate)
		{
            _UseSkill(dir, skillID, skillLevel, objSrc.skillSlot.costumeBuffID, objSrc.skillSlot.costumeTarget, posTarget);
            return true;
        }

        return false;
    }

	/// <summary>
	/// True when the chosen skill's table distance times rate exceeds the distance to m_objTarget.
	/// Example: distance 8 and rate 0.5 accept anything closer than 4.
	/// </summary>
	protected bool _IsAttackDistance(SAObject objTarget, float rate)
	{
        if (null == objTarget)
        {
            return false;
        }

        int skillID = 0;
        int skillLevel = 0;

        if (!_IsAttackState(objTarget, out skillID, out skillLevel))
        {
            return false;
        }

        SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
        Vector3 posTarget = m_objTarget.tmCache.position;
        Vector3 dist = posTarget - objSrc.tmCache.position;
        if (stCSVSkill.distance.value * rate > dist.magnitude)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Picks the first usable skill in a fixed order. Against a non-box it tries the character
    /// skill, then the weapon skill; for any target it then tries the basic attack, then the
    /// character skill again. The outputs stay 0 when it returns false, also when objSrc is null.
    /// </summary>
    protected bool _IsAttackState(SAObject objTarget, out int skillID, out int skillLevel)
	{
		skillID = 0;
		skillLevel = 0;

		if (null != objSrc)
        {
            if (SAObject.E_OBJECT.ItemBox != objTarget.type)
            { 
                if (_IsEnableSkill(objTarget, objSrc.skillSlot.charSkillID, objSrc.skillSlot.charSkillLevel))
                {
                    skillID = objSrc.skillSlot.charSkillID;
                    skillLevel = objSrc.skillSlot.charSkillLevel;
                    return true;
                }
                
                if (_IsEnableSkill(objTarget, objSrc.skillSlot.weaponSkillID, objSrc.skillSlot.weaponSkillLevel))
                {
                    skillID = objSrc.skillSlot.weaponSkillID;
                    skillLevel = objSrc.skillSlot.weaponSkillLevel;
                    return true;
                }
            }

			if (_IsEnableSkill(objTarget, objSrc.skillSlot.attackID, objSrc.skillSlot.attackLevel))
			{
				skillID = objSrc.skillSlot.attackID;
				skillLevel = objSrc.skillSlot.attackLevel;
				return true;
			}
			
			if (_IsEnableSkill(objTarget, objSrc.skillSlot.charSkillID, objSrc.skillSlot.charSkillLevel))
            {
				skillID = objSrc.skillSlot.charSkillID;
				skillLevel = objSrc.skillSlot.charSkillLevel;
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// A skill is usable when its id is non-zero, its cost fits the pool (sp for character skills,
	/// mp otherwise) and the target is in range. A bullet count above 1 needs a distance strictly
	/// under half the table value, e.g. under 5 for 10. Other skills accept up to the full distance
	/// inclusive.
	/// </summary>
	bool _IsEnableSkill(SAObject objTarget, int skillID, int skillLevel)
	{
        if (0 == skillID)
        {
			return false;
		}
		
		SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		SACSVSkillLevel.S_Data stCSVSkillLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);

		//スキルMPが自分のMPより少なかったら
		if (stCSVSkill.isCharSkill.value)
		{
			if (objSrc.skillSlot.sp < stCSVSkill.mp.value)
			{
				return false;
			}
		}
		else
		{
            if (objSrc.skillSlot.mp < stCSVSkill.mp.value)
            {
                return false;
            }
        }
		
		//スキル使用可能距離内
		float dist = (objSrc.tmCache.position - objTarget.tmCache.position).magnitude;
        
        //複数弾が飛んでくるスキルは、半分アタック可能とみなす
        if (0 != stCSVSkillLevel.bulletID.value)
        {
            SACSVBullet.S_Data stCSVBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(stCSVSkillLevel.bulletID.value);
            if (1 < stCSVBullet.count.value)
            {
                if (stCSVSkill.distance.value * 0.5f > dist)
                {
                    return true;
                }

                return false;
            }
        }
		
		if (stCSVSkill.distance.value >= dist)
		{
			return true;
		}

        return false;
	}

    void _UseSkill(Vector3 dir, int skillID, int skillLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget, Vector3 uiPos)
	{
        // The ready message goes out at once; the use message follows in OnUsedSkill after the
        // cast time.
        objSrc.skill.SendSkillReady(skillID, skillLevel, dir, false);
        // isUsedSkill reads m_coroutineSkill; a coroutine that ended before StartCoroutine returned
        // has already cleared it, so its handle is not stored.
        m_IsSkillCleared = false;
        Coroutine coroutine = StartCoroutine(OnUsedSkill(dir, skillID, skillLevel, costumeBuffID, costumeTarget, uiPos));
        if (!m_IsSkillCleared)
        {
            m_coroutineSkill = coroutine;
        }
    }

    /// <summary>
    /// Waits the table cast time when it is positive, then sends the use message. It then frees
    /// isUsedSkill before waiting for pressSkillID to return to 0, so the AI can start its next
    /// decision during that final wait.
    /// </summary>
    IEnumerator OnUsedSkill(Vector3 dir, int skillID, int skillLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget, Vector3 uiPos)
    {
        if (null != objSrc)
        {
            SACSVSkill.S_Data stCSVSkill = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
            if(0f < stCSVSkill.castTime.value)
            {
                yield return new WaitForSeconds(stCSVSkill.castTime.value);
            }

            objSrc.skill.SendSkillUse(skillID, skillLevel, dir, costumeBuffID, costumeTarget, uiPos);
        }

        m_coroutineSkill = null;
        m_IsSkillCleared = true;

        while (0 != objSrc.skill.pressSkillID)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Entering Idle clears the nav-mesh path; overrides call this first.
    /// </summary>
    protected virtual void OnIdleEnter()
    {
        ResetPath();
    }

    protected virtual void OnIdleUpdate()
    {
    }

    protected virtual void OnIdleExit()
    {
    }

    protected virtual void OnMovingEnter()
    {
    }

    /// <summary>
    /// Reaching the destination or hitting a wall returns to Idle. Object or character collisions
    /// keep Moving but set the Movement animator value to 0.
    /// </summary>
    protected virtual void OnMovingUpdate()
    {
        if (isDestinationPos)
        {
            state = E_STATE.Idle;
            return;
        }

        SAObject.E_COLLISION eCollision = _Moving(objSrc.movementSpeed, GDateTime.deltaTime);
        switch (eCollision)
        {
            case SAObject.E_COLLISION.None:
                objSrc.animator.SetFloat("Movement", 1.0f);
                break;

            case SAObject.E_COLLISION.Object:
            case SAObject.E_COLLISION.Character:
                objSrc.animator.SetFloat("Movement", 0.0f);
                break;

            case SAObject.E_COLLISION.Wall:
                state = E_STATE.Idle;
                break;
        }
    }

    protected virtual void OnMovingExit()
    {
        objSrc.animator.SetFloat("Movement", 0.0f);
    }

    protected virtual void OnChaseEnter()
    {
    }

    /// <summary>
    /// Without a target this returns to Idle. On arrival it picks a new point 1 to 3 units around
    /// the spot just short of the target, so the bot keeps closing in. Any collision only stops the
    /// walk animation.
    /// </summary>
    protected virtual void OnChaseUpdate()
    {
        if (null == m_objTarget)
        {
            state = E_STATE.Idle;
            return;
        }

        if (isDestinationPos)
        {
            SetDestination(_GetRandomPos(_GetTargetPos(m_objTarget), 1f, 3f));
			objSrc.animator.SetFloat("Movement", 0.0f);
			return;
        }

        SAObject.E_COLLISION eCollision = _Moving(objSrc.movementSpeed, GDateTime.deltaTime);
        switch (eCollision)
        {
            case SAObject.E_COLLISION.None:
                objSrc.animator.SetFloat("Movement", 1.0f);
                break;

            default:
                objSrc.animator.SetFloat("Movement", 0f);
                break;
        }
    }

    protected virtual void OnChaseExit()
    {
        objSrc.animator.SetFloat("Movement", 0.0f);
    }

    /// <summary>
    /// Skipped while respawning or locked. A box hit as many times as its hp becomes the walk goal,
    /// and m_objGetItemBox records it. Otherwise, for a room index other than -1, it walks to the
    /// nearest item, with map-wide weapon items included while the minimap's showCharTime is
    /// positive. Moving starts only when there is no current target.
    /// </summary>
    protected void _UpdateStateItem(int roomIndex)
    {
        if (-1 != respawnRoomIndex)
        {
            return;
        }

        if (m_IsLock)
        {
            return;
        }

        if (null != m_objTarget && SAObject.E_OBJECT.ItemBox == m_objTarget.type && m_nItemBoxAttackCount >= m_objTarget.hp)
        {
            if (SetDestination(m_objTarget.tmCache.position))
            {
                m_IsLock = true;
                m_objGetItemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(m_objTarget.index);
                state = E_STATE.Moving;
                return;
            }
        }

        if (-1 != roomIndex)
        {
            bool canSearchWeapon = 0f < GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showCharTime ? true : false;
            SAObjectItem objItem = _SearchItem(m_listItemBox, roomIndex, canSearchWeapon);
            if (null != objItem)
            {
                if (!m_IsLock)
                {
                    if (SetDestination(objItem.tmCache.position))
                    {
                        if (null == m_objTarget)
                        {
                            m_IsLock = true;
                            state = E_STATE.Moving;
                        }
                    }
                }
                else if (m_IsLock && 1f >= (objItem.tmCache.position - objSrc.tmCache.position).magnitude)
                {
                    if (SetDestination(objItem.tmCache.position))
                    { 
                        if (null == m_objTarget)
                        {
                            m_IsLock = true;
                            state = E_STATE.Moving;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Skipped while respawning, locked, or holding no skill. It commits to entry 0 of
    /// m_listItemBox when that entry still has a box and a path to just short of it can be set.
    /// Committing resets the hit count and timer and sets m_IsLock.
    /// </summary>
    protected void _UpdateStateItemBox()
    {
        if (-1 != respawnRoomIndex)
        {
            return;
        }

        if (m_IsLock)
        {
            return;
        }

        //BOXを攻撃できるスキルを持っていないなら、チェック対象にしない
        if (0 == skillCount)
        {
            return;
        }

        if (0 < m_listItemBox.Count && 0 != m_listItemBox[0].itemBoxID && SetDestination(_GetTargetPos(m_listItemBox[0].objItemBox)))
        {
            m_objTarget = m_listItemBox[0].objItemBox;
            m_nItemBoxAttackCount = 0;
            m_fResetTime = 0f;
            m_IsLock = true;
            state = E_STATE.Moving;
        }
    }

    /// <summary>
    /// Takes the nearest enemy within skillSlot.maxDistance as the target and sets Chase each frame
    /// one is found.
    /// </summary>
    protected void _UpdateStateEnemy()
    {
        if (-1 != respawnRoomIndex)
        {
            return;
        }

        GList<SAObject> listEnemy = _SearchEnemy(objSrc.skillSlot.maxDistance);
        if (0 < listEnemy.Count)
        {
            m_objTarget = listEnemy[0];
            state = E_STATE.Chase;
        }
    }
}

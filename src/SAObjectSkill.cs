/*
 * Runs one object's skills. The owner's client checks availability, searches targets and sends
 * ready, use and press-apply messages. Every client's On handlers then play the result, apply
 * damage, heal, buffs and summons, or queue delayed bullets and damage. Queued items carry a
 * timestamp and are released by Update once the shared timestamp reaches them. A press skill
 * starts when pressSkillID is set nonzero, which charges its cost once, and the owner sends
 * periodic applies until the limit passes, the object dies or the ID returns to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

// 스킬 준비, 사용, 누르기 적용, 데미지/총알 예약
public class SAObjectSkill : MonoBehaviour
{
	public const float ACTION_TIME = 0.3f;
	public const float AREA_RADIUS = 1.5f;
	public const float MIN_PRESS_APPLY_DELAY = 0.1f;

	/// <summary>
	/// Everything needed to spawn a bullet later. timestamp is the due time checked by
	/// _UpdateQueue, and isDamage becomes the search-mode flag in CreateBullet.
	/// </summary>
	public struct S_Bullet
	{
		public int timestamp;
		public int bulletID;
		public Vector3 charPos;
		public Vector3 forward;
		public float distance;
		public Vector3 targetPos;
		public SAObject.E_OBJECT sendType;
		public int senderIndex;
		public int damage;
		public int summonDamage;
		public int heal;
		public int seq;
		public List<SAObject.S_Index> searchIndex;
		public bool isDamage;
		public int charID;
		public int skillID;
		public SACSVSkill.E_TARGET target;
		public int costumeBuffID;
		public int buffID;
		public PunTeams.Team senderTeam;
		public Vector3 firePos;
		public int layerMask;
	}

	/// <summary>
	/// Queued damage and heal for one target list, released once timestamp is due.
	/// </summary>
	private struct S_Damage
	{
		public int timestamp;
		public int damage;
		public int heal;
		public int buffID;
		public List<SAObject.S_Index> listIndex;
		public SAObject.E_OBJECT sendType;
		public int senderIndex;
		public int charID;
		public int skillID;
		public int costumeBuffID;
		public int seq;
	}

	public class S_TargetMoving
	{
		/// <summary>
		/// True only while OnPushSearch is moving and damaging its target.
		/// </summary>
		public bool pushSearch;
	}

	/// <summary>
	/// Press skill state is kept in GCryptValue wrappers and read and written through their value
	/// members.
	/// </summary>
	private GCryptValue<int> m_cvPressSkillID;
	private GCryptValue<int> m_cvPressSkillLevel;
	private GCryptValue<int> m_cvSkillLimitTimestamp;
	private int m_nAttackID;
	private int m_nWeaponSkillID;
	private int m_nCharSkillID;
	private float m_fActionTime;
	private float m_fNextPressApplyTime;
	/// <summary>
	/// Per-skill local Time.time before which the skill cannot be used again.
	/// </summary>
	private Dictionary<int, float> m_hashNextUseTime = new Dictionary<int, float>();
	private List<S_Bullet> m_listBullet = new List<S_Bullet>();
	private List<S_Damage> m_listDamage = new List<S_Damage>();
	private S_TargetMoving m_stTargetMoving = new S_TargetMoving();

	public SAObject objSrc { get; set; }
	public Action<int> callbackPressSkillReset { get; set; }
	public S_TargetMoving targetMoving { get { return m_stTargetMoving; } }
	public int bulletCount { get { return m_listBullet.Count; } }
	public bool isPlayActionSkill { get { return 0f < m_fActionTime; } }

	public int pressSkillID
	{
		get { return m_cvPressSkillID.value; }
		set
		{
			// Setting the same ID is a no-op, so the side effects below run only on change.
			int nOldSkillID = m_cvPressSkillID.value;
			if (nOldSkillID == value)
			{
				return;
			}
			m_cvPressSkillID.value = value;

			if (0 == value)
			{
				// Ending a press skill clears its limit, hides the beam and passes the old ID to
				// callbackPressSkillReset.
				skillLimitTimestamp = 0;
				if (null != objSrc)
				{
					objSrc.objBeam.Hide();
				}
				if (null != callbackPressSkillReset)
				{
					callbackPressSkillReset(nOldSkillID);
				}
			}
			else
			{
				// Starting one schedules the first apply after the press delay and charges the
				// cost once here; SendSkillUse skips the charge for this ID.
				m_fNextPressApplyTime = Time.time + _GetPressApplyDelay(value);
				_UseResource(value);
			}
		}
	}

	public int pressSkillLevel
	{
		get { return m_cvPressSkillLevel.value; }
		set { m_cvPressSkillLevel.value = value; }
	}

	public int skillLimitTimestamp
	{
		get { return m_cvSkillLimitTimestamp.value; }
		set { m_cvSkillLimitTimestamp.value = value; }
	}

	// 누르기 스킬의 남은 시간 비율 (1 → 0)
	public float pressSkillLeftTimeRate
	{
		get
		{
			// Zero when no press skill runs or no limit is set.
			if (0 == pressSkillID || 0 == skillLimitTimestamp)
			{
				return 0f;
			}
			// limitTime is scaled by 1000 to match the timestamp unit. With limitTime 3 and 1500
			// left, the rate is 1500/3000 = 0.5.
			float fLimitTime = GSingleton<SACSVManager>.Inst.skill.GetData(pressSkillID).limitTime.value * 1000f;
			if (0f >= fLimitTime)
			{
				return 0f;
			}
			return Mathf.Clamp01((skillLimitTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / fLimitTime);
		}
	}

	public void Init(int attackID, int weaponSkillID, int charSkillID)
	{
		// These three IDs decide the animation slot picked by _GetSelectID.
		m_nAttackID = attackID;
		m_nWeaponSkillID = weaponSkillID;
		m_nCharSkillID = charSkillID;
		m_fActionTime = 0f;
		m_stTargetMoving.pushSearch = false;
		m_hashNextUseTime.Clear();
		m_listBullet.Clear();
		m_listDamage.Clear();
		// Clearing through the property also resets the limit, hides the beam and fires the reset
		// callback if a press skill was running.
		pressSkillID = 0;
		pressSkillLevel = 0;
	}

	void OnDisable()
	{
		// Queued bullets and damage are dropped when the component is disabled.
		m_listBullet.Clear();
		m_listDamage.Clear();
		m_fActionTime = 0f;
	}

	void Update()
	{
		if (0f < m_fActionTime)
		{
			m_fActionTime -= GDateTime.smoothDeltaTime;
		}

		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		// Queues are served on every client, whether or not it owns objSrc.
		_UpdateQueue(timestamp);

		if (null == objSrc || 0 == pressSkillID || false == objSrc.isMine)
		{
			return;
		}

		// 누르기 스킬 (주인만 계산)
		if (0 >= objSrc.hp || (0 != skillLimitTimestamp && skillLimitTimestamp <= timestamp))
		{
			// Death or passing the limit timestamp ends the press skill through the setter.
			pressSkillID = 0;
			return;
		}
		// Applies are paced by local Time.time at the skill's press delay, never closer than 0.1
		// s.
		if (m_fNextPressApplyTime <= Time.time)
		{
			m_fNextPressApplyTime = Time.time + _GetPressApplyDelay(pressSkillID);
			_SendPressSkillApply(pressSkillID, pressSkillLevel);
		}
	}

	private void _UpdateQueue(int timestamp)
	{
		// The index advances only when an entry is kept, because RemoveAt shifts the next entry
		// into place.
		for (int i = 0; i < m_listDamage.Count; )
		{
			S_Damage stDamage = m_listDamage[i];
			if (stDamage.timestamp > timestamp)
			{
				++i;
				continue;
			}
			m_listDamage.RemoveAt(i);
			// Damage and heal use the entry's scheduled timestamp, not the current one.
			ApplyDamage(stDamage.listIndex, stDamage.sendType, stDamage.senderIndex, stDamage.charID, stDamage.skillID, stDamage.buffID, stDamage.costumeBuffID, stDamage.damage, stDamage.seq, stDamage.timestamp);
			ApplyHeal(stDamage.listIndex, stDamage.sendType, stDamage.senderIndex, stDamage.charID, stDamage.skillID, stDamage.heal, stDamage.seq, stDamage.timestamp);
		}

		for (int i = 0; i < m_listBullet.Count; )
		{
			S_Bullet st = m_listBullet[i];
			if (st.timestamp > timestamp)
			{
				++i;
				continue;
			}
			m_listBullet.RemoveAt(i);
			// Due bullets are spawned with their queued data.
			CreateBullet(st.bulletID, st.firePos, st.forward, st.distance, st.targetPos, st.senderIndex, st.sendType, st.damage, st.summonDamage, st.heal, st.searchIndex, st.isDamage,
				st.skillID, st.charID, st.costumeBuffID, st.seq, st.target, st.buffID, st.senderTeam, st.charPos, st.layerMask);
		}
	}

	//--------------------------------------------------------------------------------------------
	// 사용 가능 여부

	public bool IsEnableSkill(int skillID, bool checkIsInTransition)
	{
		if (0 == skillID || null == objSrc)
		{
			return false;
		}
		// Blocked while bullets are still queued or an action lock from OnSkillUse is counting
		// down.
		if (0 < bulletCount || isPlayActionSkill)
		{
			return false;
		}
		// While a press skill holds, only that same skill passes.
		if (0 != pressSkillID && pressSkillID != skillID)
		{
			return false;
		}
		// Optionally blocked while the base layer is transitioning and in a Skill state.
		if (checkIsInTransition && null != objSrc.animator && objSrc.animator.IsInTransition(0) && objSrc.IsAnimationState("Skill"))
		{
			return false;
		}

		float fNextTime = 0f;
		if (m_hashNextUseTime.TryGetValue(skillID, out fNextTime) && fNextTime > Time.time)
		{
			return false;
		}
		// Once the cooldown has passed, the result rests on the cost alone.
		return _HasResource(skillID);
	}

	private bool _HasResource(int skillID)
	{
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		// Character skills pay from sp and others from mp; both use the table's mp column as the
		// cost.
		if (csv.isCharSkill.value)
		{
			return objSrc.skillSlot.sp >= csv.mp.value;
		}
		return objSrc.skillSlot.mp >= csv.mp.value;
	}

	private void _UseResource(int skillID)
	{
		if (null == objSrc)
		{
			return;
		}
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		SAPlayerSkillSlot slot = objSrc.skillSlot;
		if (csv.isCharSkill.value)
		{
			// The pool is clamped at zero instead of going negative.
			slot.sp = Mathf.Max(0, slot.sp - csv.mp.value);
		}
		else
		{
			slot.mp = Mathf.Max(0, slot.mp - csv.mp.value);
		}
	}

	private float _GetPressApplyDelay(int skillID)
	{
		// Never below 0.1 s, so a zero table value still spaces applies apart.
		return Mathf.Max(MIN_PRESS_APPLY_DELAY, GSingleton<SACSVManager>.Inst.skill.GetData(skillID).pressApplyDelay.value);
	}

	// 애니메이션 선택 : 0 기본, 1 무기, 2 캐릭터, 3 강공격
	private int _GetSelectID(int skillID)
	{
		// Checked in this order, so if two IDs are equal the earlier slot wins; any other ID gets
		// slot 3.
		if (skillID == m_nAttackID) return 0;
		if (skillID == m_nWeaponSkillID) return 1;
		if (skillID == m_nCharSkillID) return 2;
		return 3;
	}

	//--------------------------------------------------------------------------------------------
	// 보내기

	public void SendSkillReady(int skillID, int skillLevel, Vector3 dir, bool isCritical)
	{
		if (null == objSrc)
		{
			return;
		}
		// Aim is flattened to the ground plane, and a near-zero aim falls back to the object's
		// facing.
		dir.y = 0f;
		if (0.001f > dir.sqrMagnitude)
		{
			dir = objSrc.tmCache.forward;
		}
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		Quaternion rot = Quaternion.LookRotation(dir.normalized, Vector3.up);
		// Sends a point one unit ahead along the aim, with the critical flag as 1 or 0.
		objSrc.SendSkillReady(skillID, skillLevel, objSrc.tmCache.position + dir.normalized, rot, csv.enableMovingReady.value, isCritical ? 1 : 0);
	}

	public bool SendSkillUse(int skillID, int skillLevel, Vector3 dir, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget, Vector3 uiPos)
	{
		if (null == objSrc || 0 >= objSrc.hp)
		{
			return false;
		}
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		// Fails for an unknown skill (id 0) or when the cost cannot be paid, before anything is
		// sent.
		if (0 == csv.id.value || false == _HasResource(skillID))
		{
			return false;
		}

		dir.y = 0f;
		if (0.001f > dir.sqrMagnitude)
		{
			dir = objSrc.tmCache.forward;
		}
		dir.Normalize();

		Vector3 pos = objSrc.tmCache.position;
		Quaternion rot = Quaternion.LookRotation(dir, Vector3.up);
		// A table distance of zero or less falls back to the weapon's range.
		float fDistance = 0f < csv.distance.value ? csv.distance.value : objSrc.weaponAttackDistance;
		// Area mode needs a UI-position skill and a nonzero uiPos. The search is then a full
		// circle of radius 1.5 around uiPos; otherwise it is a cone from the object.
		bool bArea = SACSVSkill.E_UI_INPUT.UIPos == csv.uiInput.value && 0.001f < uiPos.sqrMagnitude;
		Vector3 target = bArea ? uiPos : pos + dir * fDistance;

		// Three lists are built: damage targets by the skill's rule, and heal targets including
		// self. The third holds costume-buff targets: empty without a buff, and including self
		// unless the buff targets enemies.
		List<SAObject.S_Index> listDamage = _SearchIndex(pos, dir, rot, target, bArea, fDistance, _GetDamageTarget(csv.target.value), false);
		List<SAObject.S_Index> listHeal = _SearchIndex(pos, dir, rot, target, bArea, fDistance, SACSVSkill.E_TARGET.None, true);
		List<SAObject.S_Index> listCostume = 0 == costumeBuffID ? new List<SAObject.S_Index>() : _SearchIndex(pos, dir, rot, target, bArea, fDistance, costumeTarget, SACSVSkill.E_TARGET.Enemy != costumeTarget);

		SACSVSkillLevel.S_Data csvLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
		// A skill with no bullet deals its damage on receipt; a bullet skill leaves it to the
		// bullet.
		bool isDamage = 0 == csvLevel.bulletID.value;

		if (skillID != pressSkillID)
		{
			_UseResource(skillID);
		}
		// Cooldown is nextAttackRate over attackSpeed, each floored at 0.1: rate 1 and speed 2
		// give 0.5 s.
		m_hashNextUseTime[skillID] = Time.time + Mathf.Max(0.1f, objSrc.nextAttackRate / Mathf.Max(0.1f, objSrc.attackSpeed));

		objSrc.SendSkillUse(objSrc.index, skillID, skillLevel, pos, rot, dir, target,
			JsonConvert.SerializeObject(listDamage), JsonConvert.SerializeObject(listHeal), JsonConvert.SerializeObject(listCostume),
			csv.enableMovingUse.value, isDamage, 0, costumeBuffID, costumeTarget);

		if (objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			// Only the local player's use is logged.
			SAActon.Log(_GetActionType(skillID), skillID, 1);
		}
		return true;
	}

	private SAActon.E_TYPE _GetActionType(int skillID)
	{
		switch (_GetSelectID(skillID))
		{
			case 0: return SAActon.E_TYPE.NormalAttack;
			case 1: return SAActon.E_TYPE.WeaponSkill;
			case 2: return SAActon.E_TYPE.CharSkill;
		}
		return SAActon.E_TYPE.ChargeSkill;
	}

	private static SACSVSkill.E_TARGET _GetDamageTarget(SACSVSkill.E_TARGET target)
	{
		// Only Both is kept; every other rule, None included, searches enemies.
		return SACSVSkill.E_TARGET.Both == target ? target : SACSVSkill.E_TARGET.Enemy;
	}

	private List<SAObject.S_Index> _SearchIndex(Vector3 pos, Vector3 dir, Quaternion rot, Vector3 target, bool bArea, float fDistance, SACSVSkill.E_TARGET eTarget, bool includeSelf)
	{
		bool isBlackout = SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value;
		GList<SAObject> list;
		if (bArea)
		{
			list = GSingletonMono<SAPlayManager>.Inst.Search(target, dir, rot, 360f, AREA_RADIUS, 0f, objSrc.index, objSrc.type, objSrc.team, eTarget, true, isBlackout);
		}
		else
		{
			float fAngle = objSrc.weaponAttackAngle;
			float fWidth = objSrc.weaponAttackStartAngleWidth;
			// With neither angle nor start width set, the cone defaults to 90°.
			if (0f >= fAngle && 0f >= fWidth)
			{
				fAngle = 90f;
			}
			list = GSingletonMono<SAPlayManager>.Inst.Search(pos, dir, rot, fAngle, fDistance, fWidth, objSrc.index, objSrc.type, objSrc.team, eTarget, true, isBlackout);
		}

		List<SAObject.S_Index> listIndex = new List<SAObject.S_Index>();
		if (includeSelf)
		{
			// Self goes first when included.
			listIndex.Add(new SAObject.S_Index(objSrc.type, objSrc.index));
		}
		// A null search result yields just the self entry, or an empty list.
		for (int i = 0; null != list && i < list.Count; ++i)
		{
			listIndex.Add(new SAObject.S_Index(list[i].type, list[i].index));
		}
		return listIndex;
	}

	private void _SendPressSkillApply(int skillID, int skillLevel)
	{
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		SACSVSkillLevel.S_Data csvLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
		// Skills with no damage entries send nothing.
		if (0 == csvLevel.damage.Length)
		{
			return;
		}
		Vector3 dir = objSrc.tmCache.forward;
		float fDistance = 0f < csv.distance.value ? csv.distance.value : objSrc.weaponAttackDistance;
		// Targets are searched along the current facing at each apply, not the aim given at use.
		List<SAObject.S_Index> listDamage = _SearchIndex(objSrc.tmCache.position, dir, objSrc.tmCache.rotation, objSrc.tmCache.position + dir * fDistance, false, fDistance, _GetDamageTarget(csv.target.value), false);
		// The first damage entry is raised by attackRate and rounded up: 100 with rate 0.125 gives
		// ceil(112.5) = 113.
		int damage = Mathf.CeilToInt(csvLevel.damage[0].value * (1f + objSrc.buff.status.attackRate.value));
		objSrc.SendPressSkillApply(objSrc.index, skillID, skillLevel, damage, JsonConvert.SerializeObject(listDamage), string.Empty);
	}

	//--------------------------------------------------------------------------------------------
	// 받기 (모든 클라이언트)

	private void _SetRotation(Quaternion rot)
	{
		// A player with a network sync gets the rotation through it; other objects are rotated
		// directly.
		SAObjectPlayer objPlayer = objSrc as SAObjectPlayer;
		if (null != objPlayer && null != objPlayer.objSync)
		{
			objPlayer.objSync.rotation = rot;
		}
		else
		{
			objSrc.tmCache.rotation = rot;
		}
	}

	public void OnSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
	{
		if (null == objSrc)
		{
			return;
		}
		// Runs on every client; it clears isSendRPC and takes the movement rule of the ready
		// phase.
		objSrc.isSendRPC = false;
		objSrc.enableMovingSkill = enableMoving;
		_SetRotation(rot);

		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		if (null != objSrc.animator)
		{
			// SkillEnd is false here and set true in OnSkillUse, bracketing the ready phase for
			// the animator.
			objSrc.animator.SetInteger("SelectID", _GetSelectID(skillID));
			objSrc.animator.SetBool("SkillEnd", false);
			objSrc.animator.SetTrigger("Ready");
		}
		// Only press-down skills with a beam prefab show a beam, and SAObjectBeam hides it once
		// pressSkillID returns to zero.
		if (false == string.IsNullOrEmpty(csv.beamPrefab.value) && SACSVSkill.E_PRESS_TYPE.PressDown == csv.pressType.value)
		{
			objSrc.objBeam.Show(csv.beamPrefab.value);
		}
		// 누르기 스킬의 소환물은 누를 때 조준 방향 끝에
		int summonID = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel).summonID.value;
		if (0 != summonID && SACSVSkill.E_PRESS_TYPE.PressDown == csv.pressType.value)
		{
			// Placed csv.distance ahead along rot, with summon damage 0.
			GSingletonMono<SAPlayManager>.Inst.summon.Add(objSrc.type, objSrc.index, summonID, objSrc.tmCache.position + rot * Vector3.forward * csv.distance.value, rot, objSrc.id, skillID, 0);
		}
	}

	public void OnSkillUse(int timestamp, int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal,
		string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
	{
		if (null == objSrc)
		{
			return;
		}
		objSrc.isSendRPC = false;
		objSrc.enableMovingSkill = enableMoving;
		// Without movement, a 0.3 s action lock starts, which makes IsEnableSkill fail until it
		// counts down.
		if (false == enableMoving)
		{
			m_fActionTime = ACTION_TIME;
		}
		_SetRotation(rot);

		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		SACSVSkillLevel.S_Data csvLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(skillID, skillLevel);
		if (null != objSrc.animator)
		{
			objSrc.animator.SetInteger("SelectID", _GetSelectID(skillID));
			objSrc.animator.SetTrigger("Fire");
			objSrc.animator.SetBool("SkillEnd", true);
		}
		// seq indexes the effect and sound arrays; an out-of-range seq plays nothing.
		if (seq < csv.useEffect.Length)
		{
			SAObjectEffect.Create(csv.useEffect[seq].value, objSrc.tmCache, false, false);
		}
		if (seq < csv.useSound.Length)
		{
			GSingletonMono<GSoundManager>.Inst.Add(csv.useSound[seq].value, false, objSrc.tmCache, false, 0f, true, 2f, 10f, 1f);
		}

		List<SAObject.S_Index> listDamage = _ToIndexList(jsonSearchIndex);
		// Instant skills damage the sent list now, carrying the level's buff ID.
		if (isDamage)
		{
			ApplyDamage(listDamage, objSrc.type, senderIndex, objSrc.id, skillID, csvLevel.buffID.value, 0, damage, seq, timestamp);
		}
		else if (0 != csvLevel.bulletID.value)
		{
			bool bSearchType = false;
			SACSVBullet.GetSearchType(csvLevel.bulletID.value, out bSearchType);
			float fDistance = (target - pos).magnitude;
			SACSVSkill.E_TARGET eTarget = _GetDamageTarget(csv.target.value);
			// An idle weapon bullet takes the shot; otherwise bullets are queued.
			if (null != objSrc.objWeaponBullet && SAObjectWeaponBullet.E_STATE.Idle == objSrc.objWeaponBullet.state)
			{
				objSrc.objWeaponBullet.SetAttack(csvLevel.bulletID.value, pos, dir, fDistance, target, senderIndex, damage, 0, 0, seq, listDamage, bSearchType, skillID, objSrc.id, 0, eTarget, 0, objSrc.team);
			}
			else
			{
				SACSVBullet.S_Data csvBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(csvLevel.bulletID.value);
				int nDelay = 0;
				// Fires continuousAttackCount shots (at least one), each delayed by a further
				// continuousAttackDelay scaled by 1000: count 3 and delay 0.2 give offsets 0, 200
				// and 400.
				for (int i = 0, max = Mathf.Max(1, csvBullet.continuousAttackCount.value); i < max; ++i)
				{
					Vector3 firePos = null != objSrc.tmBullet ? objSrc.tmBullet.position : pos;
					// The search-type flag is passed in the isDamage slot, so search bullets fly
					// without the sent list and hit what they meet. The wall mask lets flat shots
					// stop at walls.
					AddQueueBullet(nDelay, csvLevel.bulletID.value, firePos, dir, fDistance, target, senderIndex, objSrc.type, damage, 0, 0, seq, listDamage, bSearchType,
						skillID, objSrc.id, 0, eTarget, 0, objSrc.team, timestamp, pos, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.Ray_WallObject]);
					nDelay += Mathf.CeilToInt(csvBullet.continuousAttackDelay.value * 1000f);
				}
			}
		}

		// Heal goes to the second list, which includes the caster.
		if (0 < heal)
		{
			ApplyHeal(_ToIndexList(jsonSearchIndexExt), objSrc.type, senderIndex, objSrc.id, skillID, heal, seq, timestamp);
		}
		// 자신/아군 대상 스킬의 버프, 소환물
		if (0 != csvLevel.buffID.value && SACSVSkill.E_TARGET.None == csv.target.value)
		{
			// Level buffs go to the second list only for skills with target None.
			_AddBuff(_ToIndexList(jsonSearchIndexExt), csvLevel.buffID.value);
		}
		if (0 != csvLevel.summonID.value)
		{
			// The summon appears at the target point and carries the skill damage.
			GSingletonMono<SAPlayManager>.Inst.summon.Add(objSrc.type, senderIndex, csvLevel.summonID.value, target, rot, objSrc.id, skillID, damage);
		}

		if (0 != costumeBuffID)
		{
			List<SAObject.S_Index> listCostume = _ToIndexList(jsonSearchIndexCostume);
			_AddBuff(listCostume, costumeBuffID);
		}
	}

	private static void _AddBuff(List<SAObject.S_Index> list, int buffID)
	{
		// Buffs are added only to valid, living objects.
		for (int i = 0; i < list.Count; ++i)
		{
			SAObject obj = SAObject.GetIndexTarget(list[i]);
			if (SAObject.IsValid(obj) && 0 < obj.hp)
			{
				obj.buff.Add(buffID, 0);
			}
		}
	}

	public void OnPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
	{
		if (null == objSrc)
		{
			return;
		}
		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		// Both lists receive the same damage with seq 0; _SendPressSkillApply sends an empty
		// second list.
		ApplyDamage(_ToIndexList(jsonSearchIndex), objSrc.type, senderIndex, objSrc.id, skillID, 0, 0, damage, 0, timestamp);
		ApplyDamage(_ToIndexList(jsonSearchIndexExt), objSrc.type, senderIndex, objSrc.id, skillID, 0, 0, damage, 0, timestamp);
	}

	// 대상을 내 앞(localPos)으로 끌고 간다
	public void OnPushSearch(SAObject.E_OBJECT type, int index, int charID, int skillID, int buffID, int damage, Vector3 localPos)
	{
		SAObject obj = SAObject.GetIndexTarget(new SAObject.S_Index(type, index));
		if (null == objSrc || false == SAObject.IsValid(obj))
		{
			return;
		}
		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		// The flag is raised only for the two calls below and lowered right after them.
		m_stTargetMoving.pushSearch = true;
		obj.pushSearchLocalPos = localPos;
		// localPos is turned by this object's rotation, so (0,0,2) lands two units straight ahead.
		obj.SetTargetPos(timestamp, objSrc.tmCache.position + objSrc.tmCache.rotation * localPos, 0.1f, 0f, 2);
		obj.SetDamage(objSrc.type, objSrc.index, charID, skillID, buffID, 0, damage, 0, true, timestamp, false, 0);
		m_stTargetMoving.pushSearch = false;
	}

	public void OnTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
	{
		SAObject obj = SAObject.GetIndexTarget(new SAObject.S_Index(type, index));
		if (false == SAObject.IsValid(obj))
		{
			return;
		}
		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		// Push moves use 0.5 and the push hit effect; pulls use 0 and the pull hit effect.
		obj.SetTargetPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, obj.tmCache.position, targetPos, obj.tmCache.rotation, 0.2f, isPush ? 0.5f : 0f, priority, charCollision,
			isPush ? csv.pushHitEffect.value : csv.pullHitEffect.value);
	}

	//--------------------------------------------------------------------------------------------
	// 예약

	public void AddQueueDamage(int delay, int damage, int heal, int buffID, List<SAObject.S_Index> listIndex, SAObject.E_OBJECT sendType, int senderIndex, int charID, int skillID, int costumeBuffID, int seq, int timestamp)
	{
		S_Damage st = new S_Damage();
		// The due time is the given timestamp plus delay, in timestamp units.
		st.timestamp = timestamp + delay;
		st.damage = damage;
		st.heal = heal;
		st.buffID = buffID;
		st.listIndex = listIndex;
		st.sendType = sendType;
		st.senderIndex = senderIndex;
		st.charID = charID;
		st.skillID = skillID;
		st.costumeBuffID = costumeBuffID;
		st.seq = seq;
		m_listDamage.Add(st);
	}

	public void AddQueueBullet(int delay, int bulletID, Vector3 firePos, Vector3 dir, float distance, Vector3 targetPos, int senderIndex, SAObject.E_OBJECT sendType, int damage, int summonDamage, int heal, int seq,
		List<SAObject.S_Index> searchIndex, bool isDamage, int skillID, int charID, int costumeBuffID, SACSVSkill.E_TARGET target, int buffID, PunTeams.Team senderTeam, int timestamp, Vector3 charPos, int layerMask)
	{
		S_Bullet st = new S_Bullet();
		// Released by _UpdateQueue once timestamp plus delay is reached.
		st.timestamp = timestamp + delay;
		st.bulletID = bulletID;
		st.firePos = firePos;
		st.forward = dir;
		st.distance = distance;
		st.targetPos = targetPos;
		st.senderIndex = senderIndex;
		st.sendType = sendType;
		st.damage = damage;
		st.summonDamage = summonDamage;
		st.heal = heal;
		st.seq = seq;
		st.searchIndex = searchIndex;
		st.isDamage = isDamage;
		st.skillID = skillID;
		st.charID = charID;
		st.costumeBuffID = costumeBuffID;
		st.target = target;
		st.buffID = buffID;
		st.senderTeam = senderTeam;
		st.charPos = charPos;
		st.layerMask = layerMask;
		m_listBullet.Add(st);
	}

	// 총알 생성 (count 만큼 부채꼴로)
	public static void CreateBullet(int bulletID, Vector3 firePos, Vector3 forward, float distance, Vector3 targetPos, int senderIndex, SAObject.E_OBJECT sendType, int damage, int summonDamage, int heal,
		List<SAObject.S_Index> searchIndex, bool isDamage, int skillID, int charID, int costumeBuffID, int seq, SACSVSkill.E_TARGET target, int buffID, PunTeams.Team senderTeam, Vector3 charPos, int layerMask)
	{
		SACSVBullet.S_Data csvBullet = GSingleton<SACSVManager>.Inst.bullet.GetData(bulletID);
		// The count is at least one, and bullets fan out 10° apart around forward: 3 bullets fly
		// at -10°, 0° and 10°.
		int nCount = Mathf.Max(1, csvBullet.count.value);
		for (int i = 0; i < nCount; ++i)
		{
			float fAngle = (i - (nCount - 1) * 0.5f) * 10f;
			Vector3 vDir = Quaternion.Euler(0f, fAngle, 0f) * forward;
			// Only the middle bullet of an odd count aims exactly at targetPos; the rest land
			// distance along their own direction. An even count has no middle bullet.
			Vector3 vTarget = 0 == i * 2 + 1 - nCount ? targetPos : firePos + vDir * distance;
			SAObjectBullet objBullet = SAObjectBullet.Create(bulletID, isDamage ? null : searchIndex, firePos, vDir, distance, vTarget, senderIndex, sendType, charID, damage, summonDamage, heal,
				skillID, costumeBuffID, seq, buffID, target, layerMask, senderTeam, charPos);
			if (null != objBullet)
			{
				// Overrides the flag Create set, so search mode follows isDamage.
				objBullet.isSearch = isDamage;
			}
		}
	}

	//--------------------------------------------------------------------------------------------

	private static List<SAObject.S_Index> _ToIndexList(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			// Empty JSON, or JSON that deserializes to null, gives an empty list.
			return new List<SAObject.S_Index>();
		}
		return JsonConvert.DeserializeObject<List<SAObject.S_Index>>(json) ?? new List<SAObject.S_Index>();
	}

	public static void ApplyDamage(List<SAObject.S_Index> listIndex, SAObject.E_OBJECT sendType, int senderIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, int timestamp)
	{
		// Nothing happens for a null list or for zero or negative damage.
		if (null == listIndex || 0 >= damage)
		{
			return;
		}
		for (int i = 0; i < listIndex.Count; ++i)
		{
			SAObject obj = SAObject.GetIndexTarget(listIndex[i]);
			// Invalid and dead objects are skipped.
			if (SAObject.IsValid(obj) && 0 < obj.hp)
			{
				obj.SetDamage(sendType, senderIndex, charID, skillID, buffID, costumeBuffID, damage, seq, true, timestamp, false, 0);
			}
		}
	}

	public static void ApplyHeal(List<SAObject.S_Index> listIndex, SAObject.E_OBJECT sendType, int senderIndex, int charID, int skillID, int heal, int seq, int timestamp)
	{
		// Nothing happens for a null list or for zero or negative heal, and only valid, living
		// objects are healed.
		if (null == listIndex || 0 >= heal)
		{
			return;
		}
		for (int i = 0; i < listIndex.Count; ++i)
		{
			SAObject obj = SAObject.GetIndexTarget(listIndex[i]);
			if (SAObject.IsValid(obj) && 0 < obj.hp)
			{
				obj.SetHeal(sendType, senderIndex, charID, skillID, 0, 0, heal, seq, true, timestamp);
			}
		}
	}
}

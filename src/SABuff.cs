/*
 * Runs timed and passive buffs on a game object. SABuffManager, a component on that object, builds
 * a buff instance from the buff table row for an id. Timed buffs live in a dictionary keyed by id,
 * with a per-type index of ids. Zero-duration buffs live in a separate passive list. While the
 * component is enabled, its Update passes the network timestamp to each timed buff, which ticks
 * OnUpdate once per whole elapsed second and reports expiry; expired buffs are released and
 * removed after the loop. Any add or remove sets a dirty flag, so the next Update re-sums status
 * from every buff. GetDataList and AddDataList snapshot and restore the buff set, and SAActon
 * forwards tutorial action events.
 */
using System.Collections.Generic;
using UnityEngine;

//==========================================================
public class SABuff
{
	/// <summary>
	/// Object the buff is attached to; the effect and the character-change model are parented to
	/// its tmCache.
	/// </summary>
	protected SAObject					m_objSrc;
	protected SACSVBuff.S_Data			m_stCSV;

	GCryptValue<int>					m_cvItemID;
	/// <summary>
	/// Zero means no end time: Update neither ticks nor expires the buff. Add passes zero for
	/// zero-duration (passive) rows.
	/// </summary>
	GCryptValue<int>					m_cvEndTimestamp;		// 0번 인덱스는 즉발
	/// <summary>
	/// Time of the last whole-second tick; Update advances it in steps of I_SEC_MIL.
	/// </summary>
	GCryptValue<int>					m_cvUpdateTimestamp;
	/// <summary>
	/// Cached effect instance; read it through objEffect, which drops an inactive one and recreates
	/// it.
	/// </summary>
	SAObjectEffect						m_objEffect;
	GCryptValue<float>					m_cvBuffValue;

	/// <summary>
	/// Pooled character-change model; non-null is what makes isChangeChar true.
	/// </summary>
	GameObject							m_goChar;
	Animator							m_animatorChar;

	SACSVBuff.S_Status					m_stStatus;

	/// <summary>
	/// Seconds accumulated since the last end-notice flicker toggle.
	/// </summary>
	float								m_fEndNotice;
	/// <summary>
	/// Timestamp from which the effect starts flickering; zero disables the flicker.
	/// </summary>
	int									m_nEffectNoticeTime;

	//------------------------------------------------------
	public int id																			{ get { return m_stCSV.id.value; } }
	public SACSVBuff.E_TYPE type															{ get { return m_stCSV.type.value; } }
	public bool showAlways																	{ get { return m_stCSV.showAlways.value; } }
	/// <summary>
	/// The setter stores the row's CSV status combined with the assigned value through S_Status's +
	/// operator, rather than replacing it.
	/// </summary>
	public SACSVBuff.S_Status status														{ get { return m_stStatus; } set { m_stStatus = m_stCSV.status + value; } }
	public string prefabEffect																{ get { return m_stCSV.prefabEffect.value; } }

	public int itemID																		{ get { return m_cvItemID.value; } set { m_cvItemID.value = value; } }
	public int endTimestamp
	{
		get { return m_cvEndTimestamp.value; }
		set
		{
			m_cvEndTimestamp.value = value;

			if (0 != endTimestamp)
			{
				// Notice time is the end minus effectNoticeTime seconds, rounded up. For example,
				// an end of 50000, a notice time of 3 and 1000 units per second give 47000.
				m_nEffectNoticeTime = value - Mathf.CeilToInt(m_stCSV.effectNoticeTime.value * EDefine.I_SEC_MIL);

				if (null != objEffect)
				{
					// The effect's lifetime becomes the remaining buff time in seconds, so a
					// refresh extends it. Reading objEffect here may create the effect.
					objEffect.destroyDuration = (value - GSingletonPun<GPhotonManager>.Inst.timeStamp) / (float)EDefine.I_SEC_MIL;
				}
			}
			else
			{
				m_nEffectNoticeTime = 0;
			}

			// Only the local player hears the sound. It plays every time this setter runs,
			// including refreshes and the forced end in Update.
			if (m_objSrc as SAObjectPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				GSingletonMono<GSoundManager>.Inst.Add(m_stCSV.sound.value);
			}
		}
	}
	public int updateTimestamp																{ get { return m_cvUpdateTimestamp.value; } set { m_cvUpdateTimestamp.value = value; } }

	public float buffValue																	{ get { return m_cvBuffValue.value; } set { m_cvBuffValue.value = value; } }
	/// <summary>
	/// Setting both the current and the target alpha applies the value at once instead of fading
	/// toward it.
	/// </summary>
	public float alpha																		{ set { if (null != objEffect) { objEffect.alpha = value; objEffect.alphaTarget = value; } } }

	SAObjectEffect objEffect
	{
		get
		{
			// An inactive effect GameObject is treated as gone, so the next lines can spawn a
			// fresh one.
			if (null != m_objEffect && !m_objEffect.gameObject.activeSelf)
			{
				m_objEffect = null;
			}

			// Without a prefab name this returns null, and callers skip all effect handling.
			if (null == m_objEffect && !string.IsNullOrEmpty(m_stCSV.prefabEffect.value))
			{
				m_objEffect = SAObjectEffect.Create(m_stCSV.prefabEffect.value, m_objSrc.tmCache);
			}

			return m_objEffect;
		}
	}
	public Animator animatorChar															{ get { return m_animatorChar; } }

	public bool isChangeChar																{ get { return null != m_goChar; } }
	public bool isPassive																	{ get { return Mathf.Approximately(m_stCSV.duration.value, 0.0f); } }

	//------------------------------------------------------
	public virtual void Init(SAObject objSrc, SACSVBuff.S_Data csv, int endTimestamp, int itemID)
	{
		m_objSrc = objSrc;
		m_stCSV = csv;
		// Rounds the current time up to the next whole second, even when it is already exact. With
		// 1000 per second, 12345 and 12000 both become 13000, so the first tick comes at 14000.
		updateTimestamp = (GSingletonPun<GPhotonManager>.Inst.timeStamp / (int)EDefine.I_SEC_MIL + 1) * EDefine.I_SEC_MIL; // Roundup
		// Set after m_stCSV, because the setter reads the row and may create the effect under
		// m_objSrc.tmCache.
		this.endTimestamp = endTimestamp;
		this.itemID = itemID;

		if (!string.IsNullOrEmpty(csv.prefabCharChange.value))
		{
			// The model is parented to the object and reset to local identity so it sits exactly
			// on the object.
			if (null != (m_goChar = GSingletonMono<SAPlayManager>.Inst.pool.Add(csv.prefabCharChange.value, true, m_objSrc.tmCache)))
			{
				Transform tm = m_goChar.transform;
				tm.localPosition = Vector3.zero;
				tm.localRotation = Quaternion.identity;
				tm.localScale = Vector3.one;

				m_animatorChar = m_goChar.GetComponent<Animator>();
			}

			// The source is hidden whenever the row names a change prefab, even if the pool
			// returned nothing.
			if (null != m_objSrc)
			{
				m_objSrc.visible = false;
			}
		}

		if (!string.IsNullOrEmpty(m_stCSV.aniTrigger.value))
		{
			// Release later sets CHAR_PARAM_END on the animator for rows that have an aniTrigger.
			m_objSrc.SetEmotion(m_stCSV.aniTrigger.value, true);
		}
	}

	//------------------------------------------------------
	public virtual void Release()
	{
		// Uses the field, not objEffect, so that releasing never spawns a new effect.
		if (null != m_objEffect)
		{
			m_objEffect.Destroy();
			m_objEffect = null;
		}

		// Restores the hidden source and returns the model to the pool under the play manager's
		// tmCache.
		if (null != m_goChar)
		{
			if (null != m_objSrc)
			{
				m_objSrc.visible = true;
			}

			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goChar, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goChar = null;
		}

		m_animatorChar = null;

		if (!string.IsNullOrEmpty(m_stCSV.aniTrigger.value))
		{
			m_objSrc.animator.SetBool(SAObject.CHAR_PARAM_END, true);
		}
	}

	//------------------------------------------------------
	public virtual bool Update(int nowTimestamp)
	{
		if (0 != endTimestamp)
		{
			// Runs one OnUpdate for each whole second elapsed, so a long frame still applies every
			// tick. For example, with updateTimestamp 13000 and now 15500, ticks run at 14000 and
			// 15000, and updateTimestamp ends at 15000.
			while (updateTimestamp + EDefine.I_SEC_MIL <= nowTimestamp)
			{
				updateTimestamp += EDefine.I_SEC_MIL;
				if (!OnUpdate())
				{
					// A false OnUpdate ends the buff now; the check below then stops the loop.
					endTimestamp = nowTimestamp;
				}

				// No ticks are applied past the end time.
				if (endTimestamp <= nowTimestamp)
				{
					break;
				}
			}
		}

		if (null != objEffect)
		{
			if (0 != m_nEffectNoticeTime && m_nEffectNoticeTime <= nowTimestamp)
			{
				// After the notice time, the effect toggles visibility every 0.1 s of smoothed
				// frame time.
				m_fEndNotice += GDateTime.smoothDeltaTime;
				if (0.1f <= m_fEndNotice)
				{
					objEffect.visible = !objEffect.visible;
					m_fEndNotice = 0.0f;
				}
			}

			// Keeps the effect upright in world space whatever the parent's rotation.
			objEffect.tmCache.rotation = Quaternion.identity;
		}

		// A false return makes the manager remove the buff; a zero end time never expires.
		if (0 != endTimestamp && endTimestamp <= nowTimestamp)
		{
			return false;
		}

		return true;
	}

	//------------------------------------------------------
	public virtual bool OnUpdate()
	{
		// The base tick does nothing and keeps the buff alive.
		return true;
	}

	//------------------------------------------------------
	public virtual bool UpdateValue(out int result, int amount)
	{
		// The base passes the whole amount through and reports that nothing was absorbed.
		result = amount;
		return false;
	}

	//------------------------------------------------------
	public virtual bool UpdateValue(int amount)
	{
		return false;
	}
}


//==========================================================
public class SABuffManager : MonoBehaviour
{
	/// <summary>
	/// One localized description entry per timed buff id, exposed through listBuffDesc.
	/// </summary>
	public struct S_Desc
	{
		public int id;
		public string desc;
		public bool isBuff;
	}

	//------------------------------------------------------
	SAObject					m_objSrc;

	Animator					m_animatorChar;

	/// <summary>
	/// Dirty flag set by adds and removes; Update then rebuilds status and clears it.
	/// </summary>
	bool						m_IsUpdateStatus;
	bool						m_IsChangeChar;

	/// <summary>
	/// Buff type to the ids of active timed buffs of that type, in the order they were added.
	/// </summary>
	Dictionary<SACSVBuff.E_TYPE, List<int>>				m_hashType = new Dictionary<SACSVBuff.E_TYPE, List<int>>();
	/// <summary>
	/// At most one timed buff per id; adding the id again refreshes that entry.
	/// </summary>
	Dictionary<int, SABuff>								m_hashData = new Dictionary<int, SABuff>();
	/// <summary>
	/// Zero-duration buffs: never ticked, never expired and never looked up by id, so each add
	/// appends a new entry. Only RemoveAll clears them.
	/// </summary>
	List<SABuff>										m_listPassive = new List<SABuff>();
	/// <summary>
	/// Ids are collected here during enumeration because the dictionary cannot be modified while it
	/// is being enumerated.
	/// </summary>
	GList<int>											m_listRemove = new GList<int>();
	List<SABuff>										m_listRelease = new List<SABuff>();
	List<S_Desc>										m_listBuffDesc = new List<S_Desc>();

	//------------------------------------------------------
	public SACSVBuff.S_Status status														{ get; set; }
	public SACSVBuff.S_Status statusPassive													{ get; set; }
	public SAObject objSrc																	{ get { if (null == m_objSrc) { m_objSrc = GetComponent<SAObject>(); } return m_objSrc; } }
	public Animator animatorChar															{ get { return m_animatorChar; } }

	public bool isChangeChar																{ get { return m_IsChangeChar; } }
	public List<S_Desc> listBuffDesc														{ get { return m_listBuffDesc; } }

	//------------------------------------------------------
	void Awake()
	{
		status = SACSVBuff.S_Status.zero;
		statusPassive = SACSVBuff.S_Status.zero;
	}

	//------------------------------------------------------
	void Update()
	{
		// Rebuilt each frame from the live buffs; the last change-char buff with an animator, in
		// dictionary order, supplies animatorChar.
		m_IsChangeChar = false;
		m_animatorChar = null;

		if (0 < m_hashData.Count)
		{
			m_listRemove.Clear();

			foreach (KeyValuePair<int, SABuff> prData in m_hashData)
			{
				if (null == prData.Value || !prData.Value.Update(GSingletonPun<GPhotonManager>.Inst.timeStamp))
				{
					// Clears the type index and description at once; the actual release happens in
					// Remove after enumeration.
					_RemoveType(prData.Value.type, prData.Value.id);
					m_listRemove.Add(prData.Value.id);
				}
				else
				{
					// Hidden objects get alpha 0 on all buff effects, showAlways buffs get full
					// alpha, and the others follow the object's alpha.
					if (true == objSrc.setVisible)
					{
						if (prData.Value.showAlways)
						{
							prData.Value.alpha = 1.0f;
						}
						else
						{
							prData.Value.alpha = objSrc.alpha;
						}
					}
					else
					{
						prData.Value.alpha = 0.0f;
					}

					if (prData.Value.isChangeChar)
					{
						if (null != prData.Value.animatorChar)
						{
							m_animatorChar = prData.Value.animatorChar;
						}

						m_IsChangeChar = true;
					}
				}
			}

			if (0 < m_listRemove.Count)
			{
				for (int i = 0, length = m_listRemove.Count; i < length; i++)
				{
					Remove(m_listRemove[i]);
				}
				m_listRemove.Clear();
			}
		}

		if (true == m_IsUpdateStatus)
		{

			// maxHP is read before the rebuild so that an increase can be detected afterwards.
			int oldMaxHP = (null != m_objSrc) ?m_objSrc.maxHP : 0;

			status.Clear();
			statusPassive.Clear();

			foreach(KeyValuePair<int, SABuff> _Data in m_hashData)
			{
				// Timed buffs add to status only; passive buffs add to both status and
				// statusPassive.
				status += _Data.Value.status;
			}
		
			for (int i = 0, length = m_listPassive.Count; i < length; i++)
			{
				status += m_listPassive[i].status;
				statusPassive += m_listPassive[i].status;
			}

			if (m_objSrc != null && m_objSrc.maxHP > oldMaxHP)
			{
				// Scales hp by the max-HP ratio only when max HP rises; for example, 100 to 120
				// turns an hp of 50 into 60. A drop leaves hp unchanged.
				float fRate = (float)m_objSrc.maxHP / (float)oldMaxHP;
				 
				m_objSrc.hp = (int)(m_objSrc.hp * fRate);
			}



			m_IsUpdateStatus = false;
		}
	}

	//------------------------------------------------------
	public void RemoveAll()
	{
		m_IsChangeChar = false;

		if (0 < m_hashData.Count)
		{
			m_listRelease.Clear();

			foreach (KeyValuePair<int, SABuff> prData in m_hashData)
			{
				if (null != prData.Value)
				{
					m_listRelease.Add(prData.Value);
				}
			}
			// The dictionary is emptied before any buff is released; the release list holds the
			// buffs meanwhile.
			m_hashData.Clear();

			if (0 < m_listRelease.Count)
			{
				for (int i = 0, length = m_listRelease.Count; i < length; i++)
				{
					m_listRelease[i].Release();
				}
				m_listRelease.Clear();
			}
		}

		m_hashType.Clear();
		m_listRemove.Clear();
		m_listPassive.Clear();
		m_listBuffDesc.Clear();

		// Forces an immediate status rebuild, then disables the component until the next Add.
		m_IsUpdateStatus = true;
		Update();
		enabled = false;
	}

	//------------------------------------------------------
	public bool Add(int id, int itemID = 0)
	{
		if (0 == id)
		{
			return false;
		}

		SACSVBuff.S_Data sData = GSingleton<SACSVManager>.Inst.buff.GetData(id);
		// A duration of zero makes the buff passive, with an end time of 0.
		float fDuration = sData.duration.value;
		float fValue = sData.value.value;
		int endTimestamp = 0;

		if (false == Mathf.Approximately(fDuration, 0.0f))
		{
			// A player whose costume targets this item gets extra duration and value from the
			// costume level.
			if (0 != itemID && SAObject.E_OBJECT.Player == objSrc.type)
			{
				SAObjectPlayer objPlayer = objSrc as SAObjectPlayer;
				if (0 != objPlayer.csvCostume.id.value)
				{
					if (objPlayer.csvCostume.targetItemID.value == itemID)
					{
						fDuration += objPlayer.csvCostumeLevel.incTime.value;
						fValue += objPlayer.csvCostumeLevel.targetApply.value;
					}
				}
			}

			// End time is now plus the duration rounded up; for example, 2.5 s at 1000 per second
			// adds 2500.
			endTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(fDuration * (float)EDefine.I_SEC_MIL);
		}

		return Add(id, itemID, endTimestamp, fValue);
	}

	//------------------------------------------------------
	public bool Add(int id, int itemID, int endTimestamp)
	{
		if (0 == id)
		{
			return false;
		}

		SACSVBuff.S_Data sData = GSingleton<SACSVManager>.Inst.buff.GetData(id);
		// Uses the table value directly, without the costume bonus.
		float buffValue = sData.value.value;

		return Add(id, itemID, endTimestamp, buffValue);
	}

	//------------------------------------------------------
	public bool Add(int id, int itemID, int endTimestamp, float buffValue)
	{
		// Objects with no hp left take no buffs.
		if (0 == id || (null != objSrc && 0 >= objSrc.hp))
		{
			return false;
		}

		SACSVBuff.S_Data sData = GSingleton<SACSVManager>.Inst.buff.GetData(id);
		// Players, monsters and practice objects accept any buff; summons, item boxes, defences
		// and antennas accept only Damage buffs; everything else accepts none.
		switch (objSrc.type)
		{
			case SAObject.E_OBJECT.Player:
			case SAObject.E_OBJECT.Monster:
			case SAObject.E_OBJECT.Practice:
				break;

			case SAObject.E_OBJECT.Summon:
			case SAObject.E_OBJECT.ItemBox:
			case SAObject.E_OBJECT.Defence:
			case SAObject.E_OBJECT.Antenna:
				if (SACSVBuff.E_TYPE.Damage != sData.type.value)
				{
					return false;
				}
				break;

			case SAObject.E_OBJECT.Rocket:
				return false;

			default:
				return false;
		}

		// Passive rows always create a new instance. A timed id that is already active is
		// refreshed with the new end and value, and Add returns false.
		SABuff objBuff = Mathf.Approximately(sData.duration.value, 0.0f) ? null : Find(id);
		bool isNew = true;

		if (null != objBuff)
		{
			objBuff.endTimestamp = endTimestamp;
			objBuff.buffValue = buffValue;
			isNew = false;
		}
		else
		{
			// Stun, direction-inversion and stopping buffs are refused under invincibility or
			// immunity. The check covers only new buffs, not refreshes.
			if (SACSVBuff.E_TYPE.Stun == sData.type.value || SACSVBuff.E_TYPE.InvDir == sData.type.value || sData.status.stop.value)
			{
				if (Has(SACSVBuff.E_TYPE.Invincibility) || Has(SACSVBuff.E_TYPE.Immune))
				{
					return false;
				}
			}

			// Types without a subclass get the plain SABuff with no tick effect.
			switch (sData.type.value)
			{
				case SACSVBuff.E_TYPE.Damage:				objBuff = new SABuffDamage();					break;
				case SACSVBuff.E_TYPE.Heal:					objBuff = new SABuffHeal();						break;
				case SACSVBuff.E_TYPE.Shield:				objBuff = new SABuffShield();					break;
				case SACSVBuff.E_TYPE.Hiding:				objBuff = new SABuffHiding();					break;
				case SACSVBuff.E_TYPE.Vision:				objBuff = new SABuffVision();					break;
				case SACSVBuff.E_TYPE.Ward:					objBuff = new SABuffWard();						break;
				case SACSVBuff.E_TYPE.WardItem:				objBuff = new SABuffWardItem();					break;
				case SACSVBuff.E_TYPE.Invincibility:		objBuff = new SABuffInvincibility();			break;
				default:									objBuff = new SABuff();							break;
			}

			objBuff.Init(objSrc, sData, endTimestamp, itemID);
			objBuff.buffValue = buffValue;

			if (Mathf.Approximately(sData.duration.value, 0.0f))
			{
				m_listPassive.Add(objBuff);
			}
			else
			{
				m_hashData.Add(id, objBuff);
				_AddType(objBuff.type, id);

				// 강제로 스킬 캔슬
				if (objBuff.isChangeChar || sData.type.value == SACSVBuff.E_TYPE.Stun)
				{
					// m_objSrc has already been filled by the objSrc reads above.
					if (m_objSrc.type == SAObject.E_OBJECT.Player )
					{
						SAObjectPlayer objPlayer = m_objSrc as SAObjectPlayer;
						objPlayer.skill.pressSkillID = 0;
						objPlayer.animator.SetBool(SAObject.CHAR_PARAM_SKILLEND, true);
					}
				}
			}

			// Only new buffs mark status dirty; a refresh does not trigger a rebuild.
			m_IsUpdateStatus = true;
		}

		// The costume attack and movement-speed bonus is applied on refreshes too. Without it, the
		// buff's status is rebuilt from its row with a zero status.
		SACSVBuff.S_Status newBuffStatus = SACSVBuff.S_Status.zero;

		if (0 != itemID && SAObject.E_OBJECT.Player == objSrc.type)
		{
			SAObjectPlayer objPlayer = objSrc as SAObjectPlayer;
			if (0 != objPlayer.csvCostume.id.value)
			{
				if (objPlayer.csvCostume.targetItemID.value == itemID)
				{
					newBuffStatus.attackRate.value = objPlayer.csvCostumeLevel.attackRate.value;
					newBuffStatus.movementSpeedRate.value = objPlayer.csvCostumeLevel.movementSpeedRate.value;
				}
			}
		}

		objBuff.status = newBuffStatus;

		// Enabling the component lets Unity call Update, which ticks the buffs.
		enabled = true;
		return isNew;
	}

	//------------------------------------------------------
	public void Remove(int id)
	{
		// Only timed buffs can be removed; passive ones are not in m_hashData.
		SABuff objBuff = Find(id);

		if (null != objBuff)
		{
			objBuff.Release();
			_RemoveType(objBuff.type, id);
			m_hashData.Remove(id);
			m_IsUpdateStatus = true;
		}
	}

	//------------------------------------------------------
	public void Remove(SACSVBuff.E_TYPE type)
	{
		// Removes only the first listed buff of that type.
		SABuff objBuff = Find(type);

		if (null != objBuff)
		{
			Remove(objBuff.id);	
		}
	}

	//------------------------------------------------------
	public bool Has(SACSVBuff.E_TYPE type)
	{
		return null != Find(type);
	}

	//------------------------------------------------------
	public SABuff Find(int id)
	{
		SABuff objBuff = null;
		if (m_hashData.TryGetValue(id, out objBuff))
		{
			return objBuff;
		}

		return null;
	}

	//------------------------------------------------------
	public SABuff Find(SACSVBuff.E_TYPE type)
	{
		List<int> listID = null;
		if (m_hashType.TryGetValue(type, out listID) && 0 < listID.Count)
		{
			// Returns the earliest-added active buff of that type.
			return Find(listID[0]);
		}

		return null;
	}

	//------------------------------------------------------
	public List<SAData.S_Buff> GetDataList()
	{
		// Timed buffs first, then passive ones, whose end time is 0.
		List<SAData.S_Buff> listBuff = new List<SAData.S_Buff>();

		foreach (KeyValuePair<int, SABuff> prData in m_hashData)
		{
			SAData.S_Buff data = new SAData.S_Buff();
			data.id = prData.Key;
			data.itemID = prData.Value.itemID;
			data.buffValue = prData.Value.buffValue;
			data.endTimestamp = prData.Value.endTimestamp;
			listBuff.Add(data);
		}

		for (int i = 0, length = m_listPassive.Count; i < length; i++)
		{
			SAData.S_Buff data = new SAData.S_Buff();
			data.id = m_listPassive[i].id;
			data.itemID = m_listPassive[i].itemID;
			data.buffValue = m_listPassive[i].buffValue;
			data.endTimestamp = m_listPassive[i].endTimestamp;
			listBuff.Add(data);
		}

		return listBuff;
	}

	//------------------------------------------------------
	public void AddDataList(List<SAData.S_Buff> listData)
	{
		// Clears everything first, which also disables the component; the following adds re-enable
		// it.
		RemoveAll();

		if (null == listData)
		{
			return;
		}

		for (int i = 0, length = listData.Count; i < length; i++)
		{
			// The four-argument Add skips the costume duration bonus, because the stored end time
			// and value already hold it. Whether an entry is passive comes from its table row, not
			// from the stored end time.
			Add(listData[i].id, listData[i].itemID, listData[i].endTimestamp, listData[i].buffValue);
		}

		// Applies the restored status and expires any entries whose end time has already passed.
		Update();
	}

	//------------------------------------------------------
	void _AddType(SACSVBuff.E_TYPE type, int id)
	{
		List<int> listID = null;
		if (!m_hashType.TryGetValue(type, out listID))
		{
			listID = new List<int>();
			m_hashType.Add(type, listID);
		}

		listID.Add(id);

		// Desc 추가
		if (_GetSelBuffDesc(id) == -1)
		{
			SACSVBuff.S_Data sData = GSingleton<SACSVManager>.Inst.buff.GetData(id);
			if (!string.IsNullOrEmpty(sData.buffDesc.value))
			{
				S_Desc desc;
				desc.id = id;
				desc.desc = Localization.Get(sData.buffDesc.value);
				desc.isBuff = sData.isBuff.value;
				m_listBuffDesc.Add(desc);
			}
		}
	}

	/// <summary>
	/// Linear search for the id's description index, or -1 if it is absent.
	/// </summary>
	int _GetSelBuffDesc(int id)
	{
		for (int i = 0, length = m_listBuffDesc.Count; i < length; i++)
		{
			if (m_listBuffDesc[i].id == id)
			{
				return i;
			}
		}

		return -1;
	}

	//------------------------------------------------------
	void _RemoveType(SACSVBuff.E_TYPE type, int id)
	{
		List<int> listID = null;
		if (m_hashType.TryGetValue(type, out listID))
		{
			// The description is dropped only when the type has an entry in the index.
			int i = _GetSelBuffDesc(id);
			if (i != -1)
			{
				m_listBuffDesc.RemoveAt(i);
			}
			listID.Remove(id);
			// Empty lists are removed so that Find by type returns null.
			if (0 == listID.Count)
			{
				m_hashType.Remove(type);
			}
		}
	}

	//------------------------------------------------------
}


//==========================================================
public class SABuffDamage : SABuff
{
	//--------------------------------------------------
	public override bool OnUpdate()
	{
		// A missing source ends the buff.
		if (null == m_objSrc)
		{
			return false;
		}

		// Each tick deals the row's value, not buffValue, as damage, attributed to a Player source
		// with index 0.
		m_objSrc.SetDamage(	SAObject.E_OBJECT.Player,				//eObjectSrc,
							0,										//index,                    // 가해자 인덱스
							0,										//type,                     // 스킬 타입
							0,										//categoryID,               // 스킬 카테고리 아이디
							0,										//skillID,                  // 스킬 아이디
							0,										//level,					// 스킬 레벨
							(int)m_stCSV.value.value,				//damage,                   // 최종 데미지
							0,										//totalSplitDmg,			// 무시된 데미지
							true,									//directHit,                // 직격 여부
							0,										//critical,                 // 0이면 치명타 데미지가 아니다.
							false,									//weakSpot,					// 약점 여부
							0);										//finishingBlowKillCount);	// 마무리 공격으로 죽인 횟수


		// Spawns a separate one-shot effect on every tick, in addition to the persistent one.
		SAObjectEffect.Create(prefabEffect, m_objSrc.tmCache);

		return base.OnUpdate();
	}
}

//==========================================================
public class SABuffHeal : SABuff
{
	//--------------------------------------------------
	public override bool OnUpdate()
	{
		if (null == m_objSrc)
		{
			return false;
		}

		int amount = 0;
		// With targetApply, the value is a fraction of max HP; for example, 0.05 of 2000 heals
		// 100. Otherwise it is a flat amount.
		if (m_stCSV.targetApply.value)
		{
			amount = (int)(m_stCSV.value.value * m_objSrc.maxHP);
		}
		else
		{
			amount = (int)m_stCSV.value.value;
		}

		m_objSrc.SetHeal(	SAObject.E_OBJECT.Player,			// eObjectSrc,
							0,									// index, Heal은 발동 주체가 없음
							0,									// type,
							0,									// categoryID,
							0,									// skillID,
							0,									// level,
							amount,								// damage,
							0,									// totalSplitDmg,
							true,								// directHit,
							0);									// critical


		SAObjectEffect.Create(prefabEffect, m_objSrc.tmCache);

		return base.OnUpdate();
	}
}


//==========================================================
public class SABuffHiding : SABuff
{
	//--------------------------------------------------
	public override void Init(SAObject objSrc, SACSVBuff.S_Data csv, int endTimestamp, int itemID)
	{
		base.Init(objSrc, csv, endTimestamp, itemID);

		if (null != m_objSrc)
		{
			// Teammates still see the hider at half opacity; everyone else sees nothing.
			if (SAPlayManager.IsSameTeam(m_objSrc.index))
			{
				m_objSrc.alphaRateTarget = 0.5f;
			}
			else
			{
				m_objSrc.alphaRateTarget = 0.0f;
			}
		}
	}

	//--------------------------------------------------
	public override void Release()
	{
		if(null != m_objSrc)
		{
			// Restores full opacity before the base release.
			m_objSrc.alphaRateTarget = 1.0f;
		}

		base.Release();
	}
}


//==========================================================
public class SABuffShield : SABuff
{
	//--------------------------------------------------
	public override void Init(SAObject objSrc, SACSVBuff.S_Data csv, int endTimestamp, int itemID)
	{
		base.Init(objSrc, csv, endTimestamp, itemID);
	}

	//--------------------------------------------------
	public override bool OnUpdate()
	{
		// The shield ends on the next tick once it has been depleted.
		return (0.0f < buffValue);
	}

	//--------------------------------------------------
	public override bool UpdateValue(out int result, int amount)
	{
		// An empty shield absorbs nothing and passes the whole amount on.
		if (buffValue == 0.0f)
		{
			result = amount;
			return false;
		}

		int value = 0;
		// With targetApply, buffValue is a fraction of max HP: 0.1 of 1000 is 100 points, and a
		// hit of 40 leaves 60, stored as 0.06.
		if (m_stCSV.targetApply.value)
		{
			value = (int)(buffValue * m_objSrc.maxHP);
		}
		else
		{
			value = (int)buffValue;
		}
		value -= amount;

		// Any excess is passed on; for example, a flat shield of 100 hit for 130 gives a result of
		// 30 and becomes 0.
		if (0 <= value)
		{
			result = 0;
		}
		else
		{
			result = -value;
		}

		value = Mathf.Max(value, 0);
		if (m_stCSV.targetApply.value)
		{
			buffValue = (float)value / m_objSrc.maxHP;
		}
		else
		{
			buffValue = value;
		}

		return true;
	}

	//--------------------------------------------------
	public override bool UpdateValue(int amount)
	{
		// Same absorption as above, but the overflow is discarded.
		if (buffValue == 0.0f)
		{
			return false;
		}

		int value = 0;
		if (m_stCSV.targetApply.value)
		{
			value = (int)(buffValue * m_objSrc.maxHP);
		}
		else
		{
			value = (int)buffValue;
		}
		value -= amount;

		value = Mathf.Max(value, 0);
		if (m_stCSV.targetApply.value)
		{
			buffValue = (float)value / m_objSrc.maxHP;
		}
		else
		{
			buffValue = value;
		}

		return true;
	}
}

//==========================================================
public class SABuffInvincibility : SABuff
{
	/// <summary>
	/// Seconds since the last renderer toggle.
	/// </summary>
	private float m_fFlickerTime;
	private bool m_IsVisible = true;
	//--------------------------------------------------

	public override void Release()
	{
		base.Release();

		// Restores the renderer, which may have been left hidden mid-flicker.
		if (null != m_objSrc)
		{
			m_objSrc.visibleRenderer = true;
		}
	}


	//--------------------------------------------------
	public override bool Update(int nowTimestamp)
	{
		if (null == m_objSrc)
		{
			return false;
		}
		
		// Toggles the renderer every 0.1 s of raw frame time for the buff's whole life, before the
		// base tick.
		m_fFlickerTime += GDateTime.deltaTime;

		if (m_fFlickerTime >= 0.1f)
		{
			m_IsVisible = !m_IsVisible;
			m_objSrc.visibleRenderer = m_IsVisible;
			m_fFlickerTime = 0;
		}
		return base.Update(nowTimestamp);
	}
}

//==========================================================
public class SABuffVision : SABuff
{
	//--------------------------------------------------
	public override void Init(SAObject objSrc, SACSVBuff.S_Data csv, int endTimestamp, int itemID)
	{
		base.Init(objSrc, csv, endTimestamp, itemID);

		// Plays the vision overlay only for the local player; Release plays it in reverse.
		if (null != m_objSrc && GSingletonMono<SAPlayManager>.Inst.myPlayer == m_objSrc)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayVision>().PlayForward();
		}
	}

	//--------------------------------------------------
	public override void Release()
	{
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer == m_objSrc)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayVision>().PlayReserve();
		}

		base.Release();
	}
}


//==========================================================
public class SABuffWard : SABuff
{
}

//==========================================================
public class SABuffWardItem : SABuff
{
	//--------------------------------------------------
	public override bool Update(int nowTimestamp)
	{
		// Re-asserted every frame while the buff lives, for the currently targeted player only.
		if (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget == m_objSrc)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem = true;
		}

		return base.Update(nowTimestamp);
	}

	//--------------------------------------------------
	public override void Release()
	{
		// Hides minimap items again when the buff leaves the targeted player.
		if (GSingletonMono<SAPlayManager>.Inst.objPlayerTarget == m_objSrc)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showItem = false;
		}

		base.Release();
	}
}

//==========================================================
public class SAActon
{
	// 튜토리얼에서 완료 조건으로 사용될 액션 목록
	public enum E_TYPE
	{
		None = 0,
		CutScene,					//  1 컷씬 재생됨

		// 전투 액션
		PlayerKill,					//  2
		MonterKill,					//  3 몬스터를 특정 몬스터 테이블 ID 상관없이 잡은 경우
		NormalAttack,				//  4 기본스킬을 사용한 경우
		ChargeSkill,				//  5 강공격을 사용한 경우
		WeaponSkill,				//  6 디바이스 스킬을 사용한 경우
		CharSkill,					//  7 캐릭터에게 매칭된 스킬을 사용한 경우
		UseCannon,					//  8 기지 포탑이 있는 방에 들어간 경우
		GetItem,					//  9 아이템을 습득한 경우

		// 미니맵 상 방과 연관된 액션
		RepairAtenna,				// 10 안테나를 수리한 경우
		RepairDefence,				// 11 방어막을 수리한 경우 또는 생성한 경우
		DestroyItemBox,				// 12 아이템 박스를 파괴한 경우
		DestroyAtenna,				// 13 안테나를 파괴한 경우
		DestroyDefence,				// 14 방어막을 파괴한 경우

		// 로비
		GetLikePoint,				// 15 로비에서 라이크 퐁인트 받아간 경우
		InputLikePoint,				// 16 로비에서 라이크 퐁인트 입력한 경우

		// 디바이스
		WeaponSelect,				// 17 디바이스 무기 선택

		MoveRoom,					// 18 방 진입
		Clicked,					// 19 Clicked = Tap

		// 튜토리얼 선언 화면
		Lobby,						// 20
		InGame,						// 21
		UserInfo,					// 22
		ArenaGrade,					// 23 Grade = 순위
		CharMenu,					// 24
		CharLevelupMenu,			// 25
		CostumeMenu,				// 26
		WeaponMenu,					// 27
		WeaponLevelUpMenu,			// 28
		Shop,						// 29
		ModeSelect,					// 30
		BattleSchool,				// 31
		TeamBattle,					// 32
		TeamMake,					// 33
		Friend,						// 34
		SettingRoom,				// 35

		CharLevelUp,				// 36
		WeaponLevelUp,				// 37
		CostumeLevelUp,				// 38
		JoinRoom,					// 39
		NicknameInput,				// 40

		/// <summary>
		/// Continues the sequence at 41.
		/// </summary>
		Delay,

		KillWithDevil,
		InGameEntered,

		/// <summary>
		/// Equals the number of entries before it, 44, because the values run in sequence from 0.
		/// </summary>
		Total,
	}

	//--------------------------------------------------
	public static void Log(E_TYPE type, int id = 0, int value = 0)
	{
		// Forwards the action with its id and value to the tutorial manager's condition check.
		GSingletonMono<SATutorialManager>.Inst.UpdateTerms(type, id, value);
	}
}

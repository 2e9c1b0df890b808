/*
 * Holds one character's basic attack, weapon skill and character skill, the MP and SP they spend,
 * and the aiming indicator for the skill being aimed. Init stores the IDs, works out the longest
 * reach and the SP cap, and reclamps both pools. LoadUI turns on Update, which refills MP one
 * point at a time while the owner lives. SetUIType picks or reuses a pooled indicator, UpdateInput
 * steers it until LockSelectUI, ResetUI hides it, and ReleaseSelectUI or Destroy returns it to the
 * pool.
 */
using UnityEngine;

// 캐릭터의 스킬 슬롯 (기본/무기/캐릭터 스킬, MP/SP, 조준 UI)
public class SAPlayerSkillSlot : MonoBehaviour
{
	public const float MP_FILL_TIME = 2f;

	private GCryptValue<int> m_cvMP;
	private GCryptValue<int> m_cvSP;
	private SAObjectSkillUI m_objSelectUI;
	private SACSVSkill.S_Data m_csvSelect;
	private float m_fSelectCharSize;
	/// <summary>
	/// While true, UpdateInput ignores input, so the locked direction and position stay until
	/// SetUIType or ResetUI clears the lock.
	/// </summary>
	private bool m_IsLockSelectUI;

	public SAObject objSrc { get; set; }

	public int attackID { get; private set; }
	public int attackLevel { get; private set; }
	public int chargeLevel { get; private set; }
	public int weaponSkillID { get; private set; }
	public int weaponSkillLevel { get; private set; }
	public int charSkillID { get; private set; }
	public int charSkillLevel { get; private set; }
	public int costumeBuffID { get; private set; }
	public SACSVSkill.E_TARGET costumeTarget { get; private set; }

	public float maxDistance { get; private set; }
	public int maxMP { get; set; }
	public int maxSP { get; set; }
	public float mpFillTime { get; private set; }
	public Vector3 uiDir { get; private set; }
	public Vector3 uiPos { get; private set; }
	public float uiDuration { get; set; }

	public int mp
	{
		get { return m_cvMP.value; }
		// A negative maxMP is treated as 0, so the pool then stays at 0.
		set { m_cvMP.value = Mathf.Clamp(value, 0, Mathf.Max(0, maxMP)); }
	}

	public int sp
	{
		get { return m_cvSP.value; }
		set { m_cvSP.value = Mathf.Clamp(value, 0, Mathf.Max(0, maxSP)); }
	}

	public void Init(int charSkillID, int charSkillLevel, int weaponSkillID, int weaponSkillLevel, int attackID, int attackLevel, int chargeLevel, int costumeBuffID, SACSVSkill.E_TARGET costumeTarget)
	{
		this.charSkillID = charSkillID;
		this.charSkillLevel = charSkillLevel;
		this.weaponSkillID = weaponSkillID;
		this.weaponSkillLevel = weaponSkillLevel;
		this.attackID = attackID;
		this.attackLevel = attackLevel;
		this.chargeLevel = chargeLevel;
		this.costumeBuffID = costumeBuffID;
		this.costumeTarget = costumeTarget;

		SACSVManager csv = GSingleton<SACSVManager>.Inst;
		// Reach is the largest of the three skills' distances, and an empty slot counts as 0.
		maxDistance = Mathf.Max(_GetDistance(attackID), Mathf.Max(_GetDistance(weaponSkillID), _GetDistance(charSkillID)));
		// The SP cap is the character skill's cost with a floor of 1, so a cost of 0 still gives
		// maxSP 1; without a character skill the cap is 0.
		maxSP = 0 != charSkillID ? Mathf.Max(1, csv.skill.GetData(charSkillID).mp.value) : 0;
		// These self-assignments run the setters again, so the stored values are clamped to caps
		// that may have just changed.
		sp = sp;
		mp = mp;
	}

	private float _GetDistance(int skillID)
	{
		if (0 == skillID)
		{
			return 0f;
		}
		float fDistance = GSingleton<SACSVManager>.Inst.skill.GetData(skillID).distance.value;
		// A table distance of 0 or less falls back to the owner's weapon reach, so objSrc must be
		// set before Init for that fallback to apply.
		return 0f < fDistance ? fDistance : (null != objSrc ? objSrc.weaponAttackDistance : 0f);
	}

	// 스킬 사용 UI 준비 (MP 회복 시작)
	public void LoadUI()
	{
		enabled = true;
		mpFillTime = 0f;
	}

	void Update()
	{
		// With no owner, a dead owner or a full pool, refilling stops and any partial progress is
		// dropped.
		if (null == objSrc || 0 >= objSrc.hp || mp >= maxMP)
		{
			mpFillTime = 0f;
			return;
		}
		// One MP comes in per MP_FILL_TIME seconds, so a 0.5 s frame adds 0.25; at 1 the timer
		// resets to 0 and does not keep any overshoot.
		mpFillTime += GDateTime.smoothDeltaTime / MP_FILL_TIME;
		if (1f <= mpFillTime)
		{
			mpFillTime = 0f;
			++mp;
		}
	}

	public bool IsUse(int skillID)
	{
		if (0 == skillID)
		{
			return false;
		}
		// Besides the three slot IDs, the basic attack's pressSkillID is accepted, so its strong
		// attack is only usable while that basic attack is equipped.
		if (skillID != attackID && skillID != weaponSkillID && skillID != charSkillID)
		{
			// 기본 공격의 강공격
			if (0 == attackID || GSingleton<SACSVManager>.Inst.skill.GetData(attackID).pressSkillID.value != skillID)
			{
				return false;
			}
		}

		SACSVSkill.S_Data csv = GSingleton<SACSVManager>.Inst.skill.GetData(skillID);
		// Character skills spend SP and all other skills spend MP, each checked against the
		// skill's mp cost.
		return csv.isCharSkill.value ? sp >= csv.mp.value : mp >= csv.mp.value;
	}

	//--------------------------------------------------------------------------------------------
	// 조준 UI

	public void SetUIType(SACSVSkill.S_Data csv, SACSVSkillLevel.S_Data csvLevel, float charSize)
	{
		m_csvSelect = csv;
		m_fSelectCharSize = charSize;
		m_IsLockSelectUI = false;
		uiDir = null != objSrc ? objSrc.tmCache.forward : Vector3.forward;
		uiPos = Vector3.zero;

		// An indicator built for a different skill goes back to the pool; one for the same skill
		// is reused.
		if (null != m_objSelectUI && m_objSelectUI.skillID != csv.id.value)
		{
			ReleaseSelectUI();
		}
		if (null == m_objSelectUI && null != objSrc && false == string.IsNullOrEmpty(csv.prefabIndicator.value))
		{
			if (null != (m_objSelectUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectSkillUI>(csv.prefabIndicator.value, false, objSrc.tmCache)))
			{
				m_objSelectUI.objSrc = objSrc;
				m_objSelectUI.tmCache.localPosition = Vector3.zero;
				m_objSelectUI.tmCache.localRotation = Quaternion.identity;
				if (null != m_objSelectUI.tmScale)
				{
					// The ring scale is the larger of body size and skill range, so size 1.5 and
					// distance 4 give (4, 1, 4).
					float fScale = Mathf.Max(charSize, csv.distance.value);
					m_objSelectUI.tmScale.localScale = new Vector3(fScale, 1f, fScale);
				}
			}
		}
		if (null != m_objSelectUI)
		{
			m_objSelectUI.Show(true, csv.id.value, 0f);
		}
	}

	// dir : 조준 방향, posRate : 위치 지정 스킬의 거리 비율
	public void UpdateInput(SACSVSkill.E_UI_INPUT uiInput, Vector3 dir, Vector3 posRate)
	{
		if (m_IsLockSelectUI || null == objSrc)
		{
			return;
		}
		dir.y = 0f;
		// Near-zero input keeps the previous direction instead of normalising a zero vector.
		if (0.001f < dir.sqrMagnitude)
		{
			uiDir = dir.normalized;
		}

		if (SACSVSkill.E_UI_INPUT.UIPos == uiInput)
		{
			posRate.y = 0f;
			// posRate is a fraction of the skill range on the ground plane, so (0.5, 0, 0) with
			// distance 6 puts the target 3 units along x.
			uiPos = objSrc.tmCache.position + posRate * Mathf.Max(0f, m_csvSelect.distance.value);
			if (null != m_objSelectUI)
			{
				m_objSelectUI.tmCache.position = uiPos;
			}
		}
		else if (null != m_objSelectUI && 0.001f < uiDir.sqrMagnitude)
		{
			m_objSelectUI.tmCache.rotation = Quaternion.LookRotation(uiDir, Vector3.up);
		}
	}

	public void LockSelectUI()
	{
		m_IsLockSelectUI = true;
	}

	public void ResetUI(bool IsSendClear, bool IsIgnoreActionReady)
	{
		m_IsLockSelectUI = false;
		if (null != m_objSelectUI)
		{
			m_objSelectUI.Show(false);
		}
		// Without IsSendClear, the last aim can still be read after the indicator is hidden.
		if (IsSendClear)
		{
			uiDir = Vector3.zero;
			uiPos = Vector3.zero;
		}
		if (false == IsIgnoreActionReady && null != objSrc && null != objSrc.animator)
		{
			objSrc.animator.SetBool("SkillEnd", true);
		}
	}

	// 조준 UI 가 다 사라지면 풀로 되돌린다
	public void ReleaseSelectUI()
	{
		if (null != m_objSelectUI)
		{
			// The owner link is cleared before pooling, and the object is reparented under the
			// play manager.
			m_objSelectUI.objSrc = null;
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objSelectUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objSelectUI = null;
		}
	}

	public void Destroy()
	{
		ReleaseSelectUI();
		mpFillTime = 0f;
		m_IsLockSelectUI = false;
		// Disabling stops Update, so MP does not refill again until LoadUI.
		enabled = false;
	}
}

/*
 * Fills three skill slots with pooled SAUISkillItem rows, one under each slot transform, from the
 * table rows of the chosen character and weapon. Setting charID or weaponID first takes the level
 * SAUserManager gives, or SAUIWaitRoomSelect's fixedLevel when that is not 0. It then reads the
 * skill id and skill level from that level's row. Each set hides the row already in the slot
 * before putting in a new one.
 */
using UnityEngine;

/// <summary>
/// Skills of the character and weapon chosen in the match settings: the character skill, and the
/// weapon's attack and skill (none for weapon 0).
/// </summary>
public class SAUIWaitRoomSkillList : GUIBase
{
	public Transform tmCharSkill;
	public Transform tmAttack;
	public Transform tmWeaponSkill;

	private SAUISkillItem m_uiCharSkill;
	private SAUISkillItem m_uiAttack;
	private SAUISkillItem m_uiWeaponSkill;

	public int charID
	{
		set
		{
			int nLevel = _GetLevel(GSingletonMono<SAUserManager>.Inst.GetCharLevel(value, 1));
			SACSVCharacter.S_Data csvChar = GSingleton<SACSVManager>.Inst.character.GetData(value);
			SACSVCharacterLevel.S_Data csvCharLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData(value, nLevel);
			_SetItem(ref m_uiCharSkill, tmCharSkill, csvChar.skillID.value, csvCharLevel.skillLevel.value);
		}
	}

	public int weaponID
	{
		set
		{
			if (0 == value)
			{
				_SetItem(ref m_uiAttack, tmAttack, 0, 0);
				_SetItem(ref m_uiWeaponSkill, tmWeaponSkill, 0, 0);
				return;
			}

			int nLevel = _GetLevel(GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value, 1));
			SACSVWeapon.S_Data csvWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(value);
			SACSVWeaponLevel.S_Data csvWeaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(value, nLevel);
			_SetItem(ref m_uiAttack, tmAttack, csvWeapon.defaultAttackID.value, csvWeaponLevel.normalSkillLevel.value);
			_SetItem(ref m_uiWeaponSkill, tmWeaponSkill, csvWeapon.skillID.value, csvWeaponLevel.skillLevel.value);
		}
	}

	private int _GetLevel(int level)
	{
		int nFixedLevel = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>().fixedLevel;
		return 0 != nFixedLevel ? nFixedLevel : level;
	}

	/// <summary> Puts a skill row under the slot, or clears the slot for skill 0. </summary>
	private void _SetItem(ref SAUISkillItem uiItem, Transform tmSlot, int skillID, int skillLevel)
	{
		if (null != uiItem)
		{
			uiItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			// The field is cleared before the skill 0 check, so a slot set to skill 0 stays empty
			// and a later set does not hide the same row twice.
			uiItem = null;
		}

		if (0 == skillID)
			return;

		uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUISkillItem>(E_SHOW_TYPE.Default);
		uiItem.parent = tmSlot;
		// The id goes in before level and isUI, because level looks up its row by id and isUI
		// reads the name from the row that id loaded.
		uiItem.id = skillID;
		uiItem.level = skillLevel;
		uiItem.isUI = true;
		uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
	}
}

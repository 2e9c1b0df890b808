using UnityEngine;

/// <summary>
/// A skill's icon, as a button of the match HUD or, with isUI, as an entry with its name in the
/// match settings. Setting id and level loads the skill's table rows.
/// </summary>
public class SAUISkillItem : GUIBase
{
	public UISprite uiSpriteIcon;
	public UILabel uiLabelName;
	public GameObject goInfo;

	private GCryptValue<int> m_cvID;
	private GCryptValue<int> m_cvLevel;

	public SACSVSkill.S_Data csv { get; private set; }
	public SACSVSkillLevel.S_Data csvLevel { get; private set; }

	public int chargeLevel { get; set; }
	public int costumeBuffID { get; set; }
	public SACSVSkill.E_TARGET costumeTarget { get; set; }

	public int id
	{
		get { return m_cvID.value; }
		set
		{
			m_cvID.value = value;
			csv = GSingleton<SACSVManager>.Inst.skill.GetData(value);
			uiSpriteIcon.spriteName = csv.icon.value;
		}
	}

	public int level
	{
		get { return m_cvLevel.value; }
		set
		{
			m_cvLevel.value = value;
			csvLevel = GSingleton<SACSVManager>.Inst.skillLevel.GetData(id, value);
		}
	}

	public bool isUI
	{
		set
		{
			goInfo.SetActive(value);
			if (value)
				uiLabelName.text = Localization.Get(csv.name.value);
		}
	}
}

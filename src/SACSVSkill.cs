using System.Collections.Generic;

/// <summary>
/// Skill table keyed by id. The per-hit columns (damage_effect_1 to damage_effect_3 and so on)
/// are read by the hit's index, so each array always has MAX_HIT entries, blank ones "".
/// </summary>
public class SACSVSkill : GCSVParser
{
	/// <summary>
	/// Who the skill's hits reach: nobody but the user, enemies, or everyone.
	/// </summary>
	public enum E_TARGET
	{
		None = 0,
		Enemy,
		Both,
		Total
	}

	/// <summary>
	/// None fires on touch; PressDown fires on pressing; PressDownUp aims while held and fires on
	/// release.
	/// </summary>
	public enum E_PRESS_TYPE
	{
		None = 0,
		PressDown,
		PressDownUp,
		Total
	}

	/// <summary>
	/// How the skill is aimed on the pad: not at all, at a position, or in a direction.
	/// </summary>
	public enum E_UI_INPUT
	{
		None = 0,
		UIPos,
		UIRot,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> name;
		public GCryptValue<string> icon;
		public GCryptValue<E_TARGET> target;
		public GCryptValue<E_PRESS_TYPE> pressType;
		public GCryptValue<E_UI_INPUT> uiInput;
		public GCryptValue<int> pressSkillID;
		public GCryptValue<float> pressSkillTime;
		public GCryptValue<float> pressApplyDelay;
		public GCryptValue<float> distance;
		public GCryptValue<float> limitTime;
		public GCryptValue<float> castTime;
		public GCryptValue<int> mp;
		public GCryptValue<bool> isCharSkill;
		public GCryptValue<bool> enableMovingReady;
		public GCryptValue<bool> enableMovingUse;
		public GCryptValue<bool> isHitAnimation;
		public GCryptValue<string> beamPrefab;
		public GCryptValue<string> prefabIndicator;
		public GCryptValue<string> pullHitEffect;
		public GCryptValue<string> pushHitEffect;
		public GCryptValue<string>[] useEffect;
		public GCryptValue<string>[] useSound;
		public GCryptValue<string>[] damageEffect;
		public GCryptValue<string>[] damageSound;
	};

	public const int MAX_HIT = 3;
	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVSkill()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVSkill()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.name.value = GetItem_Str(hashValue, "name");
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.target.value = GetItem_Enum<E_TARGET>(hashValue, "target");
		data.pressType.value = GetItem_Enum<E_PRESS_TYPE>(hashValue, "press_type");
		data.uiInput.value = GetItem_Enum<E_UI_INPUT>(hashValue, "ui_input");
		data.pressSkillID.value = GetItem_Int(hashValue, "press_skill_id");
		data.pressSkillTime.value = GetItem_Float(hashValue, "press_skill_time");
		data.pressApplyDelay.value = GetItem_Float(hashValue, "press_apply_delay");
		data.distance.value = GetItem_Float(hashValue, "distance");
		data.limitTime.value = GetItem_Float(hashValue, "limit_time");
		data.castTime.value = GetItem_Float(hashValue, "cast_time");
		data.mp.value = GetItem_Int(hashValue, "mp");
		data.isCharSkill.value = GetItem_Bool(hashValue, "is_char_skill");
		data.enableMovingReady.value = GetItem_Bool(hashValue, "enable_moving_ready");
		data.enableMovingUse.value = GetItem_Bool(hashValue, "enable_moving_use");
		data.isHitAnimation.value = GetItem_Bool(hashValue, "is_hit_animation");
		data.beamPrefab.value = GetItem_Str(hashValue, "beam_prefab");
		data.prefabIndicator.value = GetItem_Str(hashValue, "prefab_indicator");
		data.pullHitEffect.value = GetItem_Str(hashValue, "pull_hit_effect");
		data.pushHitEffect.value = GetItem_Str(hashValue, "push_hit_effect");
		data.useEffect = _GetHit(hashValue, "use_effect_");
		data.useSound = _GetHit(hashValue, "use_sound_");
		data.damageEffect = _GetHit(hashValue, "damage_effect_");
		data.damageSound = _GetHit(hashValue, "damage_sound_");

		m_hashList.Add(data.id.value, data);
	}

	private GCryptValue<string>[] _GetHit(Dictionary<string, string> hashValue, string prefix)
	{
		GCryptValue<string>[] arrValue = new GCryptValue<string>[MAX_HIT];
		for (int i = 0; i < MAX_HIT; ++i)
		{
			arrValue[i].value = GetItem_Str(hashValue, prefix + (i + 1).ToString());
		}
		return arrValue;
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		return new S_Data();
	}
}

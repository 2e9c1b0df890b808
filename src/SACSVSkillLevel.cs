using System.Collections.Generic;

/// <summary>
/// Skill levels keyed by skill id and level. damage_1 to damage_3 and heal_1 to heal_3 are the
/// skill's hits in order; the arrays end at the last hit with a damage or heal cell filled, so a
/// one-hit skill needs damage_1 (0 for a pure heal). A hit may also place summon_id and give
/// buff_id.
/// </summary>
public class SACSVSkillLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> level;
		public GCryptValue<int> bulletID;
		public GCryptValue<int> summonID;
		public GCryptValue<int> buffID;
		public GCryptValue<int>[] damage;
		public GCryptValue<int>[] heal;
	};

	/// <summary>
	/// Outer key is skill id, inner key is level.
	/// </summary>
	private Dictionary<int, Dictionary<int, S_Data>> m_hashList;

	public Dictionary<int, Dictionary<int, S_Data>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVSkillLevel()
	{
		m_hashList = new Dictionary<int, Dictionary<int, S_Data>>();

		SetCallback(OnCallback);
	}

	~SACSVSkillLevel()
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
		data.level.value = GetItem_Int(hashValue, "level");
		data.bulletID.value = GetItem_Int(hashValue, "bullet_id");
		data.summonID.value = GetItem_Int(hashValue, "summon_id");
		data.buffID.value = GetItem_Int(hashValue, "buff_id");

		int nHit = 0;
		for (int i = 1; i <= SACSVSkill.MAX_HIT; ++i)
		{
			string suffix = i.ToString();
			if (0 < GetItem_Str(hashValue, "damage_" + suffix).Length || 0 < GetItem_Str(hashValue, "heal_" + suffix).Length)
			{
				nHit = i;
			}
		}
		data.damage = new GCryptValue<int>[nHit];
		data.heal = new GCryptValue<int>[nHit];
		for (int i = 0; i < nHit; ++i)
		{
			string suffix = (i + 1).ToString();
			data.damage[i].value = GetItem_Int(hashValue, "damage_" + suffix);
			data.heal[i].value = GetItem_Int(hashValue, "heal_" + suffix);
		}

		Dictionary<int, S_Data> hashLevel;
		if (!m_hashList.TryGetValue(data.id.value, out hashLevel))
		{
			hashLevel = new Dictionary<int, S_Data>();
			m_hashList.Add(data.id.value, hashLevel);
		}
		hashLevel.Add(data.level.value, data);
	}

	/// <summary>
	/// A missing pair gives a row with no hits (empty arrays), so nothing is dealt.
	/// </summary>
	public S_Data GetData(int id, int level)
	{
		Dictionary<int, S_Data> hashLevel;
		S_Data value;

		if (m_hashList.TryGetValue(id, out hashLevel) && hashLevel.TryGetValue(level, out value))
		{
			return value;
		}

		value = new S_Data();
		value.damage = new GCryptValue<int>[0];
		value.heal = new GCryptValue<int>[0];
		return value;
	}
}

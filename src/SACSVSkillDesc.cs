using System.Collections.Generic;

/// <summary>
/// Skill descriptions keyed by skill id and level; desc is a localization key whose text may
/// hold {0} for value.
/// </summary>
public class SACSVSkillDesc : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> level;
		public GCryptValue<string> desc;
		public GCryptValue<float> value;
	};

	/// <summary>
	/// Outer key is skill id, inner key is level.
	/// </summary>
	private Dictionary<int, Dictionary<int, S_Data>> m_hashList;

	public Dictionary<int, Dictionary<int, S_Data>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVSkillDesc()
	{
		m_hashList = new Dictionary<int, Dictionary<int, S_Data>>();

		SetCallback(OnCallback);
	}

	~SACSVSkillDesc()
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
		data.desc.value = GetItem_Str(hashValue, "desc");
		data.value.value = GetItem_Float(hashValue, "value");

		Dictionary<int, S_Data> hashLevel;
		if (!m_hashList.TryGetValue(data.id.value, out hashLevel))
		{
			hashLevel = new Dictionary<int, S_Data>();
			m_hashList.Add(data.id.value, hashLevel);
		}
		hashLevel.Add(data.level.value, data);
	}

	public S_Data GetData(int id, int level)
	{
		Dictionary<int, S_Data> hashLevel;
		S_Data value;

		if (m_hashList.TryGetValue(id, out hashLevel) && hashLevel.TryGetValue(level, out value))
		{
			return value;
		}
		return new S_Data();
	}
}

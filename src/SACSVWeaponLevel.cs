using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Weapon levels keyed by weapon id and level (1 up): the piece cost of the next level and the
/// levels of the weapon's basic attack, charged attack and skill.
/// </summary>
public class SACSVWeaponLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> level;
		/// <summary>
		/// Pieces needed to go up from this level; 0 at the last level.
		/// </summary>
		public GCryptValue<int> pieceAmount;
		public GCryptValue<int> skillLevel;
		public GCryptValue<int> normalSkillLevel;
		public GCryptValue<int> chargeSkillLevel;
	};

	/// <summary>
	/// Outer key is id, inner key is level.
	/// </summary>
	private Dictionary<int, Dictionary<int, S_Data>> m_hashList;
	private Dictionary<int, int> m_hashMaxLevel;

	public Dictionary<int, Dictionary<int, S_Data>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVWeaponLevel()
	{
		m_hashList = new Dictionary<int, Dictionary<int, S_Data>>();
		m_hashMaxLevel = new Dictionary<int, int>();

		SetCallback(OnCallback);
	}

	~SACSVWeaponLevel()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
		m_hashMaxLevel.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.level.value = GetItem_Int(hashValue, "level");
		data.pieceAmount.value = GetItem_Int(hashValue, "piece_amount");
		data.skillLevel.value = GetItem_Int(hashValue, "skill_level");
		data.normalSkillLevel.value = GetItem_Int(hashValue, "normal_skill_level");
		data.chargeSkillLevel.value = GetItem_Int(hashValue, "charge_skill_level");

		Dictionary<int, S_Data> hashLevel;
		if (!m_hashList.TryGetValue(data.id.value, out hashLevel))
		{
			hashLevel = new Dictionary<int, S_Data>();
			m_hashList.Add(data.id.value, hashLevel);
		}
		hashLevel.Add(data.level.value, data);

		int nMaxLevel;
		m_hashMaxLevel.TryGetValue(data.id.value, out nMaxLevel);
		m_hashMaxLevel[data.id.value] = Mathf.Max(nMaxLevel, data.level.value);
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

	/// <summary>
	/// The highest level listed for id, or 0 for an id with no rows.
	/// </summary>
	public int GetMaxLevel(int id)
	{
		int nMaxLevel;

		m_hashMaxLevel.TryGetValue(id, out nMaxLevel);
		return nMaxLevel;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Costume levels keyed by costume id and level (0 = not yet made): the piece cost of the next
/// level and the bonuses the costume gives to buffs from its target item.
/// </summary>
public class SACSVCostumeLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> level;
		/// <summary>
		/// Pieces needed to go up from this level; 0 at the last level.
		/// </summary>
		public GCryptValue<int> pieceAmount;
		/// <summary>
		/// Seconds added to the target item's buff.
		/// </summary>
		public GCryptValue<float> incTime;
		/// <summary>
		/// Added to the target item's buff value.
		/// </summary>
		public GCryptValue<float> targetApply;
		public GCryptValue<float> attackRate;
		public GCryptValue<float> movementSpeedRate;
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

	public SACSVCostumeLevel()
	{
		m_hashList = new Dictionary<int, Dictionary<int, S_Data>>();
		m_hashMaxLevel = new Dictionary<int, int>();

		SetCallback(OnCallback);
	}

	~SACSVCostumeLevel()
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
		data.incTime.value = GetItem_Float(hashValue, "inc_time");
		data.targetApply.value = GetItem_Float(hashValue, "target_apply");
		data.attackRate.value = GetItem_Float(hashValue, "attack_rate");
		data.movementSpeedRate.value = GetItem_Float(hashValue, "movement_speed_rate");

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

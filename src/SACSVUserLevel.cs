using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// User level table keyed by level. total_exp is the experience at which the level starts and
/// need_exp the experience the level spans.
/// </summary>
public class SACSVUserLevel : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> level;
		public GCryptValue<int> totalExp;
		public GCryptValue<int> needExp;
		public GCryptValue<float> boxOpenDesc;
		public GCryptValue<int> boxGoldInc;
		public GCryptValue<int> boxCharInc;
		public GCryptValue<int> boxWeaponInc;
	};

	private Dictionary<int, S_Data> m_hashList;
	private int m_nMinLevel = int.MaxValue;
	private int m_nMaxLevel = int.MinValue;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVUserLevel()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVUserLevel()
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

		data.level.value = GetItem_Int(hashValue, "level");
		data.totalExp.value = GetItem_Int(hashValue, "total_exp");
		data.needExp.value = GetItem_Int(hashValue, "need_exp");
		data.boxOpenDesc.value = GetItem_Float(hashValue, "box_open_desc");
		data.boxGoldInc.value = GetItem_Int(hashValue, "box_gold_inc");
		data.boxCharInc.value = GetItem_Int(hashValue, "box_char_inc");
		data.boxWeaponInc.value = GetItem_Int(hashValue, "box_weapon_inc");

		m_hashList.Add(data.level.value, data);

		m_nMinLevel = Mathf.Min(m_nMinLevel, data.level.value);
		m_nMaxLevel = Mathf.Max(m_nMaxLevel, data.level.value);
	}

	public S_Data GetData(int level)
	{
		S_Data value;

		if (m_hashList.TryGetValue(level, out value))
		{
			return value;
		}
		return new S_Data();
	}

	public int GetLevel(int exp)
	{
		return GetLevel(m_nMinLevel, exp);
	}

	/// <summary>
	/// The last level, from curLevel up, whose total_exp is not above exp. Example: total_exp
	/// 0/100/300 for levels 1/2/3 and exp 150 give level 2.
	/// </summary>
	public int GetLevel(int curLevel, int exp)
	{
		for (int nLevel = Mathf.Max(curLevel, m_nMinLevel); nLevel <= m_nMaxLevel; ++nLevel)
		{
			if (exp < GetData(nLevel).totalExp.value)
			{
				return Mathf.Max(m_nMinLevel, nLevel - 1);
			}
		}
		return m_nMaxLevel;
	}
}

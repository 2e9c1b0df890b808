using System.Collections.Generic;

/// <summary>
/// Weighted pick: each value is drawn in proportion to its weight, through UnityEngine.Random, so
/// a seeded sequence (Random.InitState) picks the same values on every client.
/// </summary>
public class GRandom
{
	private struct S_Data
	{
		public int weight;
		public int value;
	}

	private List<S_Data> m_listData = new List<S_Data>();
	private int m_nTotalWeight = 0;

	public void Add(int weight, int value)
	{
		if (0 >= weight)
			return;

		S_Data data;
		data.weight = weight;
		data.value = value;
		m_listData.Add(data);
		m_nTotalWeight += weight;
	}

	/// <summary>
	/// 0 when nothing with a weight was added.
	/// </summary>
	public int value
	{
		get
		{
			if (0 >= m_nTotalWeight)
				return 0;

			int nPick = UnityEngine.Random.Range(0, m_nTotalWeight);
			for (int i = 0; i < m_listData.Count; ++i)
			{
				if (nPick < m_listData[i].weight)
					return m_listData[i].value;
				nPick -= m_listData[i].weight;
			}
			return m_listData[m_listData.Count - 1].value;
		}
	}
}

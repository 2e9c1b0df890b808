using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps each table with its TextAsset path under Resources. A table is parsed once: either on its
/// first Load(table), or by the step-wise Load() the loading scene calls once a frame.
/// </summary>
public class GCSVManager
{
	private Dictionary<GCSVParser, string> m_hashPath = new Dictionary<GCSVParser, string>();
	private List<GCSVParser> m_listTable = new List<GCSVParser>();
	private int m_nLoadIndex = 0;

	public void Add(GCSVParser csv, string resPath)
	{
		if (m_hashPath.ContainsKey(csv))
		{
			return;
		}
		m_hashPath.Add(csv, resPath);
		m_listTable.Add(csv);
	}

	public void Load(GCSVParser csv)
	{
		string resPath;
		if (csv.isLoaded || !m_hashPath.TryGetValue(csv, out resPath))
		{
			return;
		}

		TextAsset txtAsset = Resources.Load<TextAsset>(resPath);
		if (null == txtAsset)
		{
			Debug.LogError(string.Format("GCSVManager: no table at {0}", resPath));
			csv.Parse(string.Empty);
			return;
		}
		csv.Parse(txtAsset.text);
	}

	/// <summary>
	/// Loads the next table not yet loaded; false once none remain.
	/// </summary>
	public bool Load()
	{
		while (m_nLoadIndex < m_listTable.Count)
		{
			GCSVParser csv = m_listTable[m_nLoadIndex++];
			if (!csv.isLoaded)
			{
				Load(csv);
				return true;
			}
		}
		return false;
	}
}

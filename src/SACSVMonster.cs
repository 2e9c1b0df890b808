/*
 * Reads monster rows through GCSVParser: the constructor registers OnCallback, each call copies
 * one row's id, name, prefab, hp and movement_speed columns into an S_Data stored by id, GetData
 * reads them back and Release empties the table.
 */
using System.Collections.Generic;

/// <summary>
/// Monsters keyed by id; name is a localization key.
/// </summary>
public class SACSVMonster : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> name;
		public GCryptValue<string> prefab;
		public GCryptValue<int> hp;
		public GCryptValue<float> movementSpeed;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVMonster()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVMonster()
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
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.hp.value = GetItem_Int(hashValue, "hp");
		data.movementSpeed.value = GetItem_Float(hashValue, "movement_speed");

		// Add throws on an id already stored, so each monster id may appear in one row only.
		m_hashList.Add(data.id.value, data);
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

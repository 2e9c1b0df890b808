/*
 * Loads item box rows into S_Data records keyed by id, each holding up to ten item id and rate
 * pairs. OnCallback, registered in the constructor, reads columns item_id_1 to item_id_10 and
 * item_rate_1 to item_rate_10. It feeds each pair with a nonzero id into a GRandom built for that
 * record. GetRandomData returns that object's value for a box id.
 */
using Photon;
using System.Collections.Generic;
using UnityEngine;

public class SACSVInGameItemBox : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> prefab;
		public GCryptValue<float> size;
		public GCryptValue<int> hp;
		public GCryptValue<int>[] itemID;
		public GCryptValue<int>[] itemRate;
		public GCryptValue<string> destroySound;
		public GRandom random;
	};

	private const int MAX_ITEM = 10;
	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVInGameItemBox()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVInGameItemBox()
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
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.size.value = GetItem_Float(hashValue, "size");
		data.hp.value = GetItem_Int(hashValue, "hp");
		data.itemID = new GCryptValue<int>[MAX_ITEM];
		data.itemRate = new GCryptValue<int>[MAX_ITEM];
		data.random = new GRandom();

		for (int i = 0; i < MAX_ITEM; i++)
		{
			string suffix = (i + 1).ToString();
			data.itemID[i].value = GetItem_Int(hashValue, "item_id_" + suffix);
			data.itemRate[i].value = GetItem_Int(hashValue, "item_rate_" + suffix);

			// Id 0 marks an empty slot: its rate is still stored in itemRate but is never added to
			// random.
			if (0 != data.itemID[i].value)
			{
				data.random.Add(data.itemRate[i].value, data.itemID[i].value);
			}
		}
		data.destroySound.value = GetItem_Str(hashValue, "itembox_sound");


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

	public int GetRandomData(int id)
	{
		// Id 0 returns 0 without a lookup.
		if (0 == id)
		{
			return 0;
		}
		return GetData(id).random.value;
	}
}

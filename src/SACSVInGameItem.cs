/*
 * Turns rows of the in-game item table into S_Data records kept in a dictionary keyed by id. The
 * constructor registers OnCallback with the GCSVParser base, and each call reads one row's named
 * columns through the base GetItem_ helpers, builds a record and adds it. GetData and the hashList
 * property are the read side, and Release empties the dictionary after the base release.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVInGameItem : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> prefab;
		public GCryptValue<float> size;
		public GCryptValue<float> hp;
		public GCryptValue<int> mp;
		public GCryptValue<int> sp;
		public GCryptValue<int> buffID;
		public GCryptValue<int> buffIDEnemy;
		public GCryptValue<string> name;
		public GCryptValue<float> regenSpeed;
		public GCryptValue<bool> weaponChange;
		/// <summary>
		/// Two entries, filled from columns buff_id1 and buff_id2; this is separate from buffID,
		/// which comes from the column buff_id.
		/// </summary>
		public GCryptValue<int>[] weaponChangeRandomBuffID;
		/// <summary>
		/// Three entries: indexes 0 and 1 come from buff_rate1 and buff_rate2, and index 2 comes
		/// from weapon_change_rate, so this array is one longer than weaponChangeRandomBuffID.
		/// </summary>
		public GCryptValue<int>[] weaponChangeRandomRate;
		public GCryptValue<string> icon;
		public GCryptValue<string> desc;
		public GCryptValue<string> sound;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVInGameItem()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVInGameItem()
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
		data.hp.value = GetItem_Float(hashValue, "hp");
		data.mp.value = GetItem_Int(hashValue, "mp");
		data.sp.value = GetItem_Int(hashValue, "sp");
		data.buffID.value = GetItem_Int(hashValue, "buff_id");
		data.buffIDEnemy.value = GetItem_Int(hashValue, "buff_id_enemy");
		data.name.value = GetItem_Str(hashValue, "name");
		data.regenSpeed.value = GetItem_Float(hashValue, "regen_speed");
		data.weaponChange.value = GetItem_Bool(hashValue, "weapon_change");

		const int MAX_RANDOM = 2;

		data.weaponChangeRandomBuffID = new GCryptValue<int>[MAX_RANDOM];
		data.weaponChangeRandomRate = new GCryptValue<int>[MAX_RANDOM + 1];
		for (int i = 0; i < MAX_RANDOM; i++)
		{
			string suffix = (i + 1).ToString();
			data.weaponChangeRandomBuffID[i].value = GetItem_Int(hashValue, "buff_id" + suffix);
			data.weaponChangeRandomRate[i].value = GetItem_Int(hashValue, "buff_rate" + suffix);
		}
		data.weaponChangeRandomRate[MAX_RANDOM].value = GetItem_Int(hashValue, "weapon_change_rate");

		data.icon.value = GetItem_Str(hashValue, "icon");
		data.desc.value = GetItem_Str(hashValue, "desc");
		data.sound.value = GetItem_Str(hashValue, "sound");

		// Dictionary.Add throws ArgumentException when a second row carries an id already stored,
		// so ids must be unique across the table.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// An unknown id yields a default record whose two arrays are null, so check the id before
		// indexing them.
		return new S_Data();
	}
}

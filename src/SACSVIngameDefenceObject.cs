/*
 * Reads the defence object table into S_Data records, one per row, stored in a dictionary keyed by
 * id. The constructor hands OnCallback to the GCSVParser base, and OnCallback copies each column
 * of a row into the matching field and adds the record. GetData returns a stored record, or a
 * default one for an unknown id. Release runs the base release before clearing the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class SACSVIngameDefenceObject : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		/// <summary>
		/// hp, damage and summonDamage are read as integers; the distances, delays and regenTime
		/// are read as floats.
		/// </summary>
		public GCryptValue<int> hp;
		public GCryptValue<int> damage;
		public GCryptValue<float> searchDistance;
		public GCryptValue<float> attackDistance;
		public GCryptValue<int> bulletID;
		public GCryptValue<int> summonID;
		public GCryptValue<int> summonDamage;
		public GCryptValue<float> wakeDelay;
		public GCryptValue<float> hideDelay;
		public GCryptValue<float> attackDelay;
		public GCryptValue<float> regenTime;
		public GCryptValue<string> prefab;
		public GCryptValue<float> size;
		/// <summary>
		/// The three sound fields read columns with a defence_ prefix: defence_up_sound,
		/// defence_destroy_sound and defence_attack_sound.
		/// </summary>
		public GCryptValue<string> wakeUpSound;
		public GCryptValue<string> destroySound;
		public GCryptValue<string> attackSound;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVIngameDefenceObject()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVIngameDefenceObject()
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
		data.hp.value = GetItem_Int(hashValue, "hp");
		data.damage.value = GetItem_Int(hashValue, "damage");
		data.searchDistance.value = GetItem_Float(hashValue, "search_distance");
		data.attackDistance.value = GetItem_Float(hashValue, "attack_distance");
		data.bulletID.value = GetItem_Int(hashValue, "bullet_id");
		data.summonID.value = GetItem_Int(hashValue, "summon_id");
		data.summonDamage.value = GetItem_Int(hashValue, "summon_damage");
		data.wakeDelay.value = GetItem_Float(hashValue, "wake_delay");
		data.hideDelay.value = GetItem_Float(hashValue, "hide_delay");
		data.attackDelay.value = GetItem_Float(hashValue, "attack_delay");
		data.regenTime.value = GetItem_Float(hashValue, "regen_time");
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.size.value = GetItem_Float(hashValue, "size");
		data.wakeUpSound.value = GetItem_Str(hashValue, "defence_up_sound");
		data.destroySound.value = GetItem_Str(hashValue, "defence_destroy_sound");
		data.attackSound.value = GetItem_Str(hashValue, "defence_attack_sound");

		// A repeated id makes Dictionary.Add throw ArgumentException, and that row is not stored.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// To tell a missing id from a stored record, check hashList.ContainsKey first.
		return new S_Data();
	}
}

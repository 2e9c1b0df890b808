/*
 * Parses summon rows into S_Data entries keyed by id. The constructor registers OnCallback with
 * the parser through SetCallback. Each row reaches OnCallback as a dictionary from column name to
 * cell text, which it reads column by column into one struct and adds to m_hashList. GetData looks
 * an id up, and Release, which the finalizer also calls, empties the table after the base release.
 */
using System.Collections.Generic;

/// <summary>
/// Summons keyed by id: a Bomb goes off once after its delay, an Area hits what stands in it
/// every damage_delay seconds, an Object stands as an obstacle with its own hp. Times are in
/// seconds.
/// </summary>
public class SACSVSummon : GCSVParser
{
	/// <summary>
	/// Bomb is 1, so Area is 2 and Object is 3; Total is 4, one past Object.
	/// </summary>
	public enum E_TYPE
	{
		Bomb = 1,
		Area,
		Object,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<string> prefab;
		public GCryptValue<int> hp;
		public GCryptValue<float> size;
		public GCryptValue<bool> charCollision;
		public GCryptValue<float> duration;
		/// <summary>
		/// Summons one sender may have at once; 0 for no limit.
		/// </summary>
		public GCryptValue<int> maxCount;
		public GCryptValue<int> buffID;
		public GCryptValue<float> damageStartDelay;
		public GCryptValue<float> damageDelay;
		public GCryptValue<string> destructionEffect;
		public GCryptValue<float> myCameraShakeTime;
		public GCryptValue<float> cameraShakeTime;
		public GCryptValue<float> pullSpeedRate;
		public GCryptValue<string> pullHitEffect;
		public GCryptValue<float> pushMoveDistance;
		public GCryptValue<float> pushMoveTime;
		public GCryptValue<float> pushMaxHeight;
		public GCryptValue<string> pushHitEffect;
		public GCryptValue<bool> pushLoop;
	};

	/// <summary>
	/// Only OnCallback fills this and only Release empties it. hashList returns this same instance
	/// rather than a copy, so callers holding it also see later rows and the clearing.
	/// </summary>
	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVSummon()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVSummon()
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
		data.type.value = GetItem_Enum<E_TYPE>(hashValue, "type");
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.hp.value = GetItem_Int(hashValue, "hp");
		data.size.value = GetItem_Float(hashValue, "size");
		data.charCollision.value = GetItem_Bool(hashValue, "char_collision");
		data.duration.value = GetItem_Float(hashValue, "duration");
		data.maxCount.value = GetItem_Int(hashValue, "max_count");
		data.buffID.value = GetItem_Int(hashValue, "buff_id");
		data.damageStartDelay.value = GetItem_Float(hashValue, "damage_start_delay");
		data.damageDelay.value = GetItem_Float(hashValue, "damage_delay");
		data.destructionEffect.value = GetItem_Str(hashValue, "destruction_effect");
		data.myCameraShakeTime.value = GetItem_Float(hashValue, "my_camera_shake_time");
		data.cameraShakeTime.value = GetItem_Float(hashValue, "camera_shake_time");
		data.pullSpeedRate.value = GetItem_Float(hashValue, "pull_speed_rate");
		data.pullHitEffect.value = GetItem_Str(hashValue, "pull_hit_effect");
		data.pushMoveDistance.value = GetItem_Float(hashValue, "push_move_distance");
		data.pushMoveTime.value = GetItem_Float(hashValue, "push_move_time");
		data.pushMaxHeight.value = GetItem_Float(hashValue, "push_max_height");
		data.pushHitEffect.value = GetItem_Str(hashValue, "push_hit_effect");
		data.pushLoop.value = GetItem_Bool(hashValue, "push_loop");

		// Dictionary.Add throws on a repeated id, so each id may appear in only one row.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// An unknown id gives a default-constructed S_Data instead of throwing. Callers that need
		// to know whether an id exists can test hashList, which is the same dictionary.
		return new S_Data();
	}
}

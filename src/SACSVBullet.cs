using System.Collections.Generic;

/// <summary>
/// Bullets keyed by id. A bullet with max_height above 0 flies in an arc; count bullets leave at
/// once, and continuous_attack_count volleys follow each other continuous_attack_delay seconds
/// apart. The effect columns other than prefab name sounds.
/// </summary>
public class SACSVBullet : GCSVParser
{
	/// <summary>
	/// Index: the hits go to the targets searched when the attack was made. Hit: the bullet hits
	/// what it meets on its way.
	/// </summary>
	public enum E_SEARCH_TYPE
	{
		Index = 1,
		Hit,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> prefab;
		public GCryptValue<E_SEARCH_TYPE> searchType;
		public GCryptValue<float> speed;
		public GCryptValue<float> size;
		public GCryptValue<int> count;
		public GCryptValue<float> maxHeight;
		public GCryptValue<int> continuousAttackCount;
		public GCryptValue<float> continuousAttackDelay;
		/// <summary>
		/// Seconds before a weapon's bullet is ready again after firing.
		/// </summary>
		public GCryptValue<float> regenTime;
		public GCryptValue<string> pushHitEffect;
		public GCryptValue<string> pullHitEffect;
		public GCryptValue<string> wallEffect;
		public GCryptValue<string> destinationEffect;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVBullet()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVBullet()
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
		data.searchType.value = GetItem_Enum<E_SEARCH_TYPE>(hashValue, "search_type");
		data.speed.value = GetItem_Float(hashValue, "speed");
		data.size.value = GetItem_Float(hashValue, "size");
		data.count.value = GetItem_Int(hashValue, "count");
		data.maxHeight.value = GetItem_Float(hashValue, "max_height");
		data.continuousAttackCount.value = GetItem_Int(hashValue, "continuous_attack_count");
		data.continuousAttackDelay.value = GetItem_Float(hashValue, "continuous_attack_delay");
		data.regenTime.value = GetItem_Float(hashValue, "regen_time");
		data.pushHitEffect.value = GetItem_Str(hashValue, "push_hit_effect");
		data.pullHitEffect.value = GetItem_Str(hashValue, "pull_hit_effect");
		data.wallEffect.value = GetItem_Str(hashValue, "wall_effect");
		data.destinationEffect.value = GetItem_Str(hashValue, "destination_effect");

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

	/// <summary>
	/// The bullet's search type; isHit is true when the bullet hits what it meets (Hit).
	/// </summary>
	public static E_SEARCH_TYPE GetSearchType(int id, out bool isHit)
	{
		E_SEARCH_TYPE eType = GSingleton<SACSVManager>.Inst.bullet.GetData(id).searchType.value;
		isHit = (E_SEARCH_TYPE.Hit == eType);
		return eType;
	}
}

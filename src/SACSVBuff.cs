using System.Collections.Generic;

/// <summary>
/// Buffs keyed by id. duration is in seconds, 0 for a passive buff that lasts until removed.
/// The rate columns are fractions added to the owner's stats (0.1 = +10%).
/// </summary>
public class SACSVBuff : GCSVParser
{
	public enum E_TYPE
	{
		/// <summary>
		/// Only changes stats.
		/// </summary>
		Status = 1,
		Damage,
		Heal,
		Shield,
		Hiding,
		Vision,
		Ward,
		WardItem,
		Invincibility,
		Stun,
		InvDir,
		Immune,
		Total
	}

	/// <summary>
	/// Stat changes, summed over buffs with +. A class, so Clear empties the instance its owner
	/// holds; zero gives a new one each time.
	/// </summary>
	public class S_Status
	{
		public GCryptValue<bool> stop;
		public GCryptValue<float> attackRate;
		public GCryptValue<float> movementSpeedRate;
		public GCryptValue<float> attackSpeedRate;
		public GCryptValue<float> damageRate;
		public GCryptValue<float> hpRecoveryRate;
		public GCryptValue<float> maxHPRate;

		public static S_Status zero
		{
			get { return new S_Status(); }
		}

		public void Clear()
		{
			stop.value = false;
			attackRate.value = 0f;
			movementSpeedRate.value = 0f;
			attackSpeedRate.value = 0f;
			damageRate.value = 0f;
			hpRecoveryRate.value = 0f;
			maxHPRate.value = 0f;
		}

		/// <summary>
		/// A null side counts as zero.
		/// </summary>
		public static S_Status operator +(S_Status a, S_Status b)
		{
			S_Status result = new S_Status();
			if (null != a)
			{
				result._Add(a);
			}
			if (null != b)
			{
				result._Add(b);
			}
			return result;
		}

		private void _Add(S_Status other)
		{
			stop.value = stop.value || other.stop.value;
			attackRate.value += other.attackRate.value;
			movementSpeedRate.value += other.movementSpeedRate.value;
			attackSpeedRate.value += other.attackSpeedRate.value;
			damageRate.value += other.damageRate.value;
			hpRecoveryRate.value += other.hpRecoveryRate.value;
			maxHPRate.value += other.maxHPRate.value;
		}
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<bool> showAlways;
		public S_Status status;
		public GCryptValue<float> duration;
		/// <summary>
		/// The buff's amount: damage or heal per second, shield points, and so on.
		/// </summary>
		public GCryptValue<float> value;
		/// <summary>
		/// value is a fraction of the owner's max HP instead of points.
		/// </summary>
		public GCryptValue<bool> targetApply;
		public GCryptValue<string> prefabEffect;
		/// <summary>
		/// Seconds before the end at which the effect starts to warn.
		/// </summary>
		public GCryptValue<float> effectNoticeTime;
		public GCryptValue<string> sound;
		public GCryptValue<string> prefabCharChange;
		public GCryptValue<string> aniTrigger;
		/// <summary>
		/// Localization key of the text shown while the buff runs; blank for none.
		/// </summary>
		public GCryptValue<string> buffDesc;
		public GCryptValue<bool> isBuff;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVBuff()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVBuff()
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
		data.showAlways.value = GetItem_Bool(hashValue, "show_always");

		data.status = new S_Status();
		data.status.stop.value = GetItem_Bool(hashValue, "stop");
		data.status.attackRate.value = GetItem_Float(hashValue, "attack_rate");
		data.status.movementSpeedRate.value = GetItem_Float(hashValue, "movement_speed_rate");
		data.status.attackSpeedRate.value = GetItem_Float(hashValue, "attack_speed_rate");
		data.status.damageRate.value = GetItem_Float(hashValue, "damage_rate");
		data.status.hpRecoveryRate.value = GetItem_Float(hashValue, "hp_recovery_rate");
		data.status.maxHPRate.value = GetItem_Float(hashValue, "max_hp_rate");

		data.duration.value = GetItem_Float(hashValue, "duration");
		data.value.value = GetItem_Float(hashValue, "value");
		data.targetApply.value = GetItem_Bool(hashValue, "target_apply");
		data.prefabEffect.value = GetItem_Str(hashValue, "prefab_effect");
		data.effectNoticeTime.value = GetItem_Float(hashValue, "effect_notice_time");
		data.sound.value = GetItem_Str(hashValue, "sound");
		data.prefabCharChange.value = GetItem_Str(hashValue, "prefab_char_change");
		data.aniTrigger.value = GetItem_Str(hashValue, "ani_trigger");
		data.buffDesc.value = GetItem_Str(hashValue, "buff_desc");
		data.isBuff.value = GetItem_Bool(hashValue, "is_buff");

		m_hashList.Add(data.id.value, data);
	}

	/// <summary>
	/// An unknown id gives default values with a zero status.
	/// </summary>
	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}

		value = new S_Data();
		value.status = S_Status.zero;
		return value;
	}
}

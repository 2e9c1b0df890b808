/*
 * Reads config rows through GCSVParser: the constructor registers OnCallback, and each call stores
 * one row's value column, wrapped in a GCryptValue<float>, under the E_TYPE parsed from its type
 * column. GetData returns the plain float, and Release empties the table.
 */
using System.Collections.Generic;

/// <summary>
/// Game settings as one number per key; the type column names the key.
/// </summary>
public class SACSVConfig : GCSVParser
{
	public enum E_TYPE
	{
		DAILY_BOX_OPEN_GAUGE = 1,
		DAILY_BOX_RESET,
		DAILY_BOX_GRADE,
		DAILY_BOX_KILL_GAUGE,
		DAILY_BOX_WIN_GAUGE_PERCENT,
		DAILY_BOX_LOSE_GAUGE_PERCENT,
		BLACKOUT_GOLD_REWARD_LIMIT,
		BLACKOUT_SEARCH_TIME_LIMIT,
		BLACKOUT_SEARCH_EXTEND_TIME,
		BLACKOUT_SETTING_ENTER_TIME,
		BLACKOUT_SETTING_WAIT_TIME,
		MATCH_SEARCH_TIME_LIMIT,
		MATCH_TIME_SETTING_ENTER_WAIT,
		MATCH_TIME_SETTING_WAIT,
		CRITERIA_MIN,
		CASH_PER_MIN,
		FRIEND_MAX,
		FRIEND_RECV_MAX,
		FRIEND_SEND_MAX,
		FRIEND_BLOCK_MAX,
		SHOP_PIECE_CHAR_AMOUNT,
		SHOP_PIECE_CHAR_PRICE,
		SHOP_PIECE_WEAPON_AMOUNT,
		SHOP_PIECE_WEAPON_PRICE,
		Total
	}

	private Dictionary<E_TYPE, GCryptValue<float>> m_hashList;

	public Dictionary<E_TYPE, GCryptValue<float>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVConfig()
	{
		m_hashList = new Dictionary<E_TYPE, GCryptValue<float>>();

		SetCallback(OnCallback);
	}

	~SACSVConfig()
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
		GCryptValue<float> value = new GCryptValue<float>();
		value.value = GetItem_Float(hashValue, "value");

		// Add throws ArgumentException on a type already stored, so each E_TYPE key may appear in
		// one row only.
		m_hashList.Add(GetItem_Enum<E_TYPE>(hashValue, "type"), value);
	}

	/// <summary>
	/// A key with no row reads 0.
	/// </summary>
	public float GetData(E_TYPE type)
	{
		GCryptValue<float> value;

		if (m_hashList.TryGetValue(type, out value))
		{
			return value.value;
		}
		// So a missing setting cannot be told apart from one set to 0.
		return 0f;
	}
}

/*
 * Maps each E_ID event to a sound name. OnCallback parses a row's id column as E_ID and stores its
 * sound column under that key, and GetData reads the name back.
 */
using System.Collections.Generic;

/// <summary>
/// Sound resource names of the UI and match events, keyed by event.
/// </summary>
public class SACSVSystemSound : GCSVParser
{
	/// <summary>
	/// BASIC_BUTTON is 1 and each later member is one more, so ROCKET_BOOM is 25 and Total is 26.
	/// </summary>
	public enum E_ID
	{
		BASIC_BUTTON = 1,
		POPUP,
		ETC_POPUP,
		ETC_POPUP_CLOSE,
		MENU_IN,
		LEVEL_UP_PROGRESS,
		MODE_SELECT_BUTTON,
		MODE_BATTLE_SCHOOL,
		MODE_TEAM,
		MODE_TEAM_MATCH,
		BOX_OPEN,
		BOX_REWARD_FLY,
		BOX_GET_REWARD,
		BOX_GET_POTIN,
		LIKE_PROGRESS,
		LIKE_COMPLETE,
		LIKE_GET,
		INGAME_COUNTDOWN,
		INGAME_WARNING,
		GAME_WIN,
		GAME_LOSE,
		GAME_DRAW,
		ROCKET_COUNTDOWN,
		ROCKET_FIRE,
		ROCKET_BOOM,
		Total
	}

	private Dictionary<E_ID, GCryptValue<string>> m_hashList;

	public Dictionary<E_ID, GCryptValue<string>> hashList
	{
		get { return m_hashList; }
	}

	public SACSVSystemSound()
	{
		m_hashList = new Dictionary<E_ID, GCryptValue<string>>();

		SetCallback(OnCallback);
	}

	~SACSVSystemSound()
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
		GCryptValue<string> sound = new GCryptValue<string>();
		sound.value = GetItem_Str(hashValue, "sound");

		// Dictionary.Add throws when two rows name the same event, so each event has at most one
		// sound.
		m_hashList.Add(GetItem_Enum<E_ID>(hashValue, "id"), sound);
	}

	/// <summary>
	/// An event with no row gives "", which plays nothing.
	/// </summary>
	public string GetData(E_ID id)
	{
		GCryptValue<string> sound;

		if (m_hashList.TryGetValue(id, out sound))
		{
			return sound.value;
		}
		return string.Empty;
	}
}

/*
 * Reads voice rows through GCSVParser: the constructor registers OnCallback, and each call turns
 * one row into an S_Data stored by id. The single like_up column is read straight; every other
 * kind of line goes through _GetVoice, which gathers its numbered columns. GetData reads entries
 * back, and Release empties the table.
 */
using System.Collections.Generic;

/// <summary>
/// Voice lines per character id. Each kind of line has up to MAX_VOICE columns (select_char_1 to
/// select_char_3 and so on); blank cells are left out, so an array may be empty.
/// </summary>
public class SACSVCharacterVoice : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> likeUp;
		public GCryptValue<string>[] selectChar;
		public GCryptValue<string>[] selectWeapon;
		public GCryptValue<string>[] gameStart;
		public GCryptValue<string>[] death;
		public GCryptValue<string>[] destroyObject;
		public GCryptValue<string>[] win;
		public GCryptValue<string>[] lose;
	};

	private const int MAX_VOICE = 3;
	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVCharacterVoice()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVCharacterVoice()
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
		data.likeUp.value = GetItem_Str(hashValue, "like_up");
		data.selectChar = _GetVoice(hashValue, "select_char_");
		data.selectWeapon = _GetVoice(hashValue, "select_weapon_");
		data.gameStart = _GetVoice(hashValue, "game_start_");
		data.death = _GetVoice(hashValue, "death_");
		data.destroyObject = _GetVoice(hashValue, "destroy_object_");
		data.win = _GetVoice(hashValue, "win_");
		data.lose = _GetVoice(hashValue, "lose_");

		m_hashList.Add(data.id.value, data);
	}

	/// <summary>
	/// Tries columns prefix+1 up to prefix+MAX_VOICE in order; for prefix "win_" with only win_3
	/// filled, the result is a one-entry array holding win_3, so an array index no longer matches
	/// the column number.
	/// </summary>
	private GCryptValue<string>[] _GetVoice(Dictionary<string, string> hashValue, string prefix)
	{
		List<GCryptValue<string>> listVoice = new List<GCryptValue<string>>();
		for (int i = 1; i <= MAX_VOICE; ++i)
		{
			string sound = GetItem_Str(hashValue, prefix + i.ToString());
			if (!string.IsNullOrEmpty(sound))
			{
				listVoice.Add(new GCryptValue<string>(sound));
			}
		}
		// A row with all of its cells blank for this prefix gives an empty array, not null.
		return listVoice.ToArray();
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

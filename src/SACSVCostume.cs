using System.Collections.Generic;

/// <summary>
/// Costume table keyed by id; each costume belongs to one character (char_id). A costume whose
/// target_item_id matches the in-match item that gave a buff strengthens that buff.
/// </summary>
public class SACSVCostume : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> charID;
		public GCryptValue<string> name;
		public GCryptValue<string> icon;
		public GCryptValue<string> prefab;
		public GCryptValue<string> select_sound;
		public GCryptValue<int> targetItemID;
	};

	private Dictionary<int, S_Data> m_hashList;
	private Dictionary<int, List<int>> m_hashChar;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVCostume()
	{
		m_hashList = new Dictionary<int, S_Data>();
		m_hashChar = new Dictionary<int, List<int>>();

		SetCallback(OnCallback);
	}

	~SACSVCostume()
	{
		Release();
	}

	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
		m_hashChar.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.charID.value = GetItem_Int(hashValue, "char_id");
		data.name.value = GetItem_Str(hashValue, "name");
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.select_sound.value = GetItem_Str(hashValue, "select_sound");
		data.targetItemID.value = GetItem_Int(hashValue, "target_item_id");

		m_hashList.Add(data.id.value, data);

		List<int> listID;
		if (!m_hashChar.TryGetValue(data.charID.value, out listID))
		{
			listID = new List<int>();
			m_hashChar.Add(data.charID.value, listID);
		}
		listID.Add(data.id.value);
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
	/// The character's costume ids in table order, or null when it has none.
	/// </summary>
	public List<int> GetDataList(int charID)
	{
		List<int> listID;

		if (m_hashChar.TryGetValue(charID, out listID))
		{
			return listID;
		}
		return null;
	}
}

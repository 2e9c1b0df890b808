using System.Collections.Generic;

/// <summary>
/// Emoticons keyed by id. A row with text shows that text to the team; a row without shows the
/// icon sprite and plays ani_trigger on the character.
/// </summary>
public class SACSVEmoticon : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> icon;
		public GCryptValue<string> text;
		public GCryptValue<string> aniTrigger;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVEmoticon()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVEmoticon()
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
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.text.value = GetItem_Str(hashValue, "text");
		data.aniTrigger.value = GetItem_Str(hashValue, "ani_trigger");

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
}

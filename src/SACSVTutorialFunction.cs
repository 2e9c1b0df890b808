using System.Collections.Generic;

/// <summary>
/// What a tutorial step does as it starts, keyed by id: show or hide the UI named by param,
/// spawn monster value, or lock or unlock the player's input.
/// </summary>
public class SACSVTutorialFunction : GCSVParser
{
	public enum E_TYPE
	{
		ShowUI = 1,
		HideUI,
		SpawnMonster,
		LockInput,
		UnlockInput,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<int> value;
		public GCryptValue<string> param;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVTutorialFunction()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVTutorialFunction()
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
		data.value.value = GetItem_Int(hashValue, "value");
		data.param.value = GetItem_Str(hashValue, "param");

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

using System.Collections.Generic;

/// <summary>
/// Tutorials keyed by id (the id the server keeps once one is done). A tutorial starts on the
/// start action (such as entering a screen) once prev_id is done, and runs its steps from
/// tutorial_id in SACSVTutorial.
/// </summary>
public class SACSVTutorialTerms : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> prevID;
		public GCryptValue<SAActon.E_TYPE> startType;
		public GCryptValue<int> startID;
		public GCryptValue<int> tutorialID;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVTutorialTerms()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVTutorialTerms()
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
		data.prevID.value = GetItem_Int(hashValue, "prev_id");
		data.startType.value = GetItem_Enum<SAActon.E_TYPE>(hashValue, "start_type");
		data.startID.value = GetItem_Int(hashValue, "start_id");
		data.tutorialID.value = GetItem_Int(hashValue, "tutorial_id");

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

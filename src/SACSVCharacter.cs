/*
 * Loads character rows through GCSVParser: the constructor registers OnCallback, and each call
 * copies one row's columns into an S_Data of GCryptValue fields stored by id. GetData reads
 * entries back and Release empties the table.
 */
using System.Collections.Generic;

/// <summary>
/// Character table keyed by id; name is a localization key, icon a texture under
/// UI/Textures/Char.
/// </summary>
public class SACSVCharacter : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> name;
		public GCryptValue<string> icon;
		public GCryptValue<string> prefab;
		public GCryptValue<float> size;
		public GCryptValue<int> mp;
		public GCryptValue<float> movementSpeed;
		public GCryptValue<float> rotationSpeed;
		public GCryptValue<int> skillID;
		public GCryptValue<string> runEffect;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVCharacter()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVCharacter()
	{
		// The finalizer calls Release, which also runs the base class's Release.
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
		data.name.value = GetItem_Str(hashValue, "name");
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.size.value = GetItem_Float(hashValue, "size");
		data.mp.value = GetItem_Int(hashValue, "mp");
		data.movementSpeed.value = GetItem_Float(hashValue, "movement_speed");
		data.rotationSpeed.value = GetItem_Float(hashValue, "rotation_speed");
		data.skillID.value = GetItem_Int(hashValue, "skill_id");
		data.runEffect.value = GetItem_Str(hashValue, "run_effect");

		// Add throws ArgumentException when the id is already stored, so each character id must
		// appear in one row only.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// An unknown id gives default(S_Data) instead of throwing, so callers get no error for a
		// missing row.
		return new S_Data();
	}
}

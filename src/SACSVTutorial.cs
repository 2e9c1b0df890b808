using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tutorial steps keyed by id, chained by next_id (0 ends the tutorial). A step runs its
/// function, shows its message, and, when filled, points at target_ui or at pos in the world;
/// it ends after action_count of its action (SAActon), or on a tap with click_bg. format is the
/// progress text key ({0}/{1}).
/// </summary>
public class SACSVTutorial : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<int> nextID;
		public GCryptValue<int> functionID;
		public GCryptValue<string> text;
		public GCryptValue<string> icon;
		public GCryptValue<string> targetUI;
		public Vector3 pos;
		public GCryptValue<string> prefabPoint;
		public GCryptValue<bool> clickBG;
		public GCryptValue<string> format;
		public GCryptValue<SAActon.E_TYPE> actionType;
		public GCryptValue<int> actionID;
		public GCryptValue<int> actionCount;
	};

	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	public SACSVTutorial()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVTutorial()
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
		data.nextID.value = GetItem_Int(hashValue, "next_id");
		data.functionID.value = GetItem_Int(hashValue, "function_id");
		data.text.value = GetItem_Str(hashValue, "text");
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.targetUI.value = GetItem_Str(hashValue, "target_ui");
		data.pos.x = GetItem_Float(hashValue, "pos_x");
		data.pos.y = GetItem_Float(hashValue, "pos_y");
		data.pos.z = GetItem_Float(hashValue, "pos_z");
		data.prefabPoint.value = GetItem_Str(hashValue, "prefab_point");
		data.clickBG.value = GetItem_Bool(hashValue, "click_bg");
		data.format.value = GetItem_Str(hashValue, "format");
		data.actionType.value = GetItem_Enum<SAActon.E_TYPE>(hashValue, "action_type");
		data.actionID.value = GetItem_Int(hashValue, "action_id");
		data.actionCount.value = GetItem_Int(hashValue, "action_count");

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

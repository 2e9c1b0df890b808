/*
 * Parses weapon rows into S_Data entries keyed by id. OnCallback, registered in the constructor,
 * copies each column of a row into one struct and adds it to m_hashList. GetData reads an entry
 * back, and Release, which the finalizer also runs, clears the table after the base release.
 */
using System.Collections.Generic;

/// <summary>
/// Weapon table keyed by id. movement_speed is a rate added to the character's speed (0.1 = 10%
/// faster); the attack columns give the basic attack's reach.
/// </summary>
public class SACSVWeapon : GCSVParser
{
	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> name;
		public GCryptValue<string> icon;
		public GCryptValue<string> prefabLeft;
		public GCryptValue<string> prefabRight;
		public GCryptValue<string> prefabBullet;
		public GCryptValue<string> aniControl;
		public GCryptValue<float> movementSpeed;
		public GCryptValue<float> attackDistance;
		public GCryptValue<float> attackAngle;
		public GCryptValue<float> attackStartAngleWidth;
		public GCryptValue<int> defaultAttackID;
		public GCryptValue<int> skillID;
	};

	/// <summary>
	/// OnCallback fills this row by row, and hashList returns this same instance rather than a
	/// copy.
	/// </summary>
	private Dictionary<int, S_Data> m_hashList;

	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList; }
	}

	/// <summary>
	/// SetCallback hands OnCallback to the base parser, so the table fills only as rows are parsed
	/// after construction.
	/// </summary>
	public SACSVWeapon()
	{
		m_hashList = new Dictionary<int, S_Data>();

		SetCallback(OnCallback);
	}

	~SACSVWeapon()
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
		data.name.value = GetItem_Str(hashValue, "name");
		data.icon.value = GetItem_Str(hashValue, "icon");
		data.prefabLeft.value = GetItem_Str(hashValue, "prefab_left");
		data.prefabRight.value = GetItem_Str(hashValue, "prefab_right");
		data.prefabBullet.value = GetItem_Str(hashValue, "prefab_bullet");
		data.aniControl.value = GetItem_Str(hashValue, "ani_control");
		data.movementSpeed.value = GetItem_Float(hashValue, "movement_speed");
		data.attackDistance.value = GetItem_Float(hashValue, "attack_distance");
		data.attackAngle.value = GetItem_Float(hashValue, "attack_angle");
		data.attackStartAngleWidth.value = GetItem_Float(hashValue, "attack_start_angle_width");
		data.defaultAttackID.value = GetItem_Int(hashValue, "default_attack_id");
		data.skillID.value = GetItem_Int(hashValue, "skill_id");

		// A second row with the same id makes Dictionary.Add throw, so ids must be unique.
		m_hashList.Add(data.id.value, data);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// An id with no row gives a default-constructed S_Data instead of throwing.
		return new S_Data();
	}
}

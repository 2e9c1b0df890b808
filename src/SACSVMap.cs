/*
 * Loads map rows into S_Data records keyed by id and tracks the largest max_user value across the
 * rows read. OnCallback, registered in the constructor, fills each record from named columns,
 * parsing type, mode and join into the three enums and the two defence lists from numbered
 * columns. It then stores the record and raises maxUser. S_Data.GetDefenceID reads those lists per
 * team, GetData looks up a record, and the static GetMapNameID maps an id to a text key.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVMap : GCSVParser
{
	/// <summary>
	/// Members start at 1, so the enum default 0 names no member; Total is one past the last real
	/// member, which makes it 4 here.
	/// </summary>
	public enum E_TYPE
	{
		Blackout = 1,
		Antenna,
		Practice,
		Total
	}

	public enum E_MODE
	{
		FreeForAll = 1,
		Team,
		Total
	}

	/// <summary>
	/// As with the other enums, numbering starts at 1, and Total is 3.
	/// </summary>
	public enum E_JOIN
	{
		Join = 1,
		JoinWait,
		Total
	}

	public struct S_Data
	{
		public GCryptValue<int> id;
		public GCryptValue<string> prefab;
		public GCryptValue<string> scene;
		public GCryptValue<E_TYPE> type;
		public GCryptValue<E_MODE> mode;
		public GCryptValue<E_JOIN> join;
		public GCryptValue<float> limitTime;
		public GCryptValue<float> startDelay;
		public GCryptValue<int> target;
		public GCryptValue<string> prefabBlock;
		/// <summary>
		/// size and scrollSize are plain Vector2 values, not GCryptValue wrappers, and are filled
		/// one component at a time from the _x and _y columns.
		/// </summary>
		public Vector2 size;
		public Vector2 scrollSize;
		public GCryptValue<string> prefabAntennaRed;
		public GCryptValue<string> prefabAntennaBlue;
		public GCryptValue<string> prefabAntennaDestroy;
		public GCryptValue<int> atennaHP;
		public GCryptValue<float> atennaSize;
		public GCryptValue<float> viewPeriod;
		public GCryptValue<int> viewPoint;
		public GCryptValue<string> prefabTowerRed;
		public GCryptValue<string> prefabTowerBlue;
		public GCryptValue<string> prefabTowerDestroy;
		public GCryptValue<int> towerHP;
		/// <summary>
		/// Five entries each, from columns defence_red_1 to defence_red_5 and defence_blue_1 to
		/// defence_blue_5; only OnCallback allocates these arrays.
		/// </summary>
		public GCryptValue<int>[] defenceRed;
		public GCryptValue<int>[] defenceBlue;
		public GCryptValue<int> itemBoxID;
		public GCryptValue<float> itemBoxPeriod;
		public GCryptValue<int> towerScore;
		public GCryptValue<int> defenceScore;
		public GCryptValue<string> antennaInstallSound;
		public GCryptValue<string> antennaDestroySound;
		public GCryptValue<string> getBlockSound;
		public GCryptValue<string> prefabLike;
		public GCryptValue<float> antennaRegenTime;
		public GCryptValue<float> autoViewPeriod;
		public GCryptValue<int> autoViewPoint;
		public GCryptValue<float> autoViewRange;
		public GCryptValue<float> hpItemPeriod;
		public GCryptValue<int> hpItemID;
		public GCryptValue<int> weaponItemID;
		public GCryptValue<float> rocketActiveTime;
		public GCryptValue<float> rocketRespawnTime;
		public GCryptValue<int> rocketDamage;
		public GCryptValue<int> rockectBulletID;
		public GCryptValue<int> minUser;
		public GCryptValue<int> maxUser;
		public GCryptValue<string> prefabCloseRoomFX;
		public GCryptValue<float> zoomStartPos;
		public GCryptValue<float> zoomEndPos;
		public GCryptValue<float> zoomDistance;

		/// <summary>
		/// Returns the entry at a zero-based index of the team's list, or -1 for a negative index,
		/// an index at or past the list length (5), or a team other than red and blue. For example,
		/// red with index 2 returns the value from defence_red_3. The arrays exist only on records
		/// built by OnCallback.
		/// </summary>
		public int GetDefenceID(PunTeams.Team team, int index)
		{
			switch (team)
			{
			case PunTeams.Team.red:
				if (0 > index || defenceRed.Length <= index)
				{
					return (-1);
				}
				return defenceRed[index].value;

			case PunTeams.Team.blue:
				if (0 > index || defenceBlue.Length <= index)
				{
					return (-1);
				}
				return defenceBlue[index].value;

			default:
				return (-1);
			}
		}
	};

	private Dictionary<int, S_Data> m_hashList;

	/// <summary>
	/// Running maximum of max_user over loaded rows. It starts at int.MinValue, so the first row's
	/// value replaces it, and it stays int.MinValue while no row has been read.
	/// </summary>
	private GCryptValue<int> m_cvMaxUser;

	public SACSVMap()
	{
		m_hashList = new Dictionary<int, S_Data>();

		// Set through the property so the starting value goes into m_cvMaxUser.
		maxUser = int.MinValue;

		SetCallback(OnCallback);
	}

	public int maxUser
	{
		get { return m_cvMaxUser.value; }
		set { m_cvMaxUser.value = value; }
	}

	~SACSVMap()
	{
		Release();
	}

	/// <summary>
	/// Clears the records but leaves maxUser at its last value.
	/// </summary>
	public override void Release()
	{
		base.Release();
		m_hashList.Clear();
	}

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data data = new S_Data();

		data.id.value = GetItem_Int(hashValue, "id");
		data.prefab.value = GetItem_Str(hashValue, "prefab");
		data.scene.value = GetItem_Str(hashValue, "scene");
		data.type.value = GetItem_Enum<SACSVMap.E_TYPE>(hashValue, "type");
		data.mode.value = GetItem_Enum<SACSVMap.E_MODE>(hashValue, "mode");
		data.join.value = GetItem_Enum<SACSVMap.E_JOIN>(hashValue, "join");
		data.limitTime.value = GetItem_Float(hashValue, "limit_time");
		data.startDelay.value = GetItem_Float(hashValue, "start_delay");
		data.target.value = GetItem_Int(hashValue, "target");
		data.prefabBlock.value = GetItem_Str(hashValue, "prefab_block");
		data.size.x = GetItem_Float(hashValue, "size_x");
		data.size.y = GetItem_Float(hashValue, "size_y");
		data.scrollSize.x = GetItem_Float(hashValue, "scroll_size_x");
		data.scrollSize.y = GetItem_Float(hashValue, "scroll_size_y");
		data.prefabAntennaRed.value = GetItem_Str(hashValue, "prefab_antenna_red");
		data.prefabAntennaBlue.value = GetItem_Str(hashValue, "prefab_antenna_blue");
		data.prefabAntennaDestroy.value = GetItem_Str(hashValue, "prefab_antenna_destroy");
		data.atennaHP.value = GetItem_Int(hashValue, "antenna_hp");
		data.atennaSize.value = GetItem_Float(hashValue, "antenna_size");
		data.viewPeriod.value = GetItem_Float(hashValue, "view_period");
		data.viewPoint.value = GetItem_Int(hashValue, "view_point");
		data.prefabTowerRed.value = GetItem_Str(hashValue, "prefab_tower_red");
		data.prefabTowerBlue.value = GetItem_Str(hashValue, "prefab_tower_blue");
		data.prefabTowerDestroy.value = GetItem_Str(hashValue, "prefab_tower_destroy");
		data.towerHP.value = GetItem_Int(hashValue, "tower_hp");
		// The red and blue loops differ only in how the suffix is written; both produce suffixes 1
		// to 5.
		data.defenceRed = new GCryptValue<int>[5];
		for (int i = 0; i < data.defenceRed.Length; i++)
		{
			string suffix = (1 + i).ToString();
			data.defenceRed[i].value = GetItem_Int(hashValue, "defence_red_" + suffix);
		}
		data.defenceBlue = new GCryptValue<int>[5];
		for (int i = 0; i < data.defenceBlue.Length; i++)
		{
			string suffix = (i + 1).ToString();
			data.defenceBlue[i].value = GetItem_Int(hashValue, "defence_blue_" + suffix);
		}
		data.itemBoxID.value = GetItem_Int(hashValue, "item_box_id");
		data.itemBoxPeriod.value = GetItem_Float(hashValue, "item_box_period");
		data.towerScore.value = GetItem_Int(hashValue, "tower_score");
		data.defenceScore.value = GetItem_Int(hashValue, "defence_score");
		data.antennaInstallSound.value = GetItem_Str(hashValue, "antenna_install_sound");
		data.antennaDestroySound.value = GetItem_Str(hashValue, "antenna_destroy_sound");
		data.getBlockSound.value = GetItem_Str(hashValue, "get_block_sound");

		data.prefabLike.value = GetItem_Str(hashValue, "prefab_like");
		data.antennaRegenTime.value = GetItem_Float(hashValue, "antenna_regen_time");
		data.autoViewPeriod.value = GetItem_Float(hashValue, "auto_view_period");
		data.autoViewPoint.value = GetItem_Int(hashValue, "auto_view_point");
		data.autoViewRange.value = GetItem_Float(hashValue, "auto_view_range");

		data.hpItemPeriod.value = GetItem_Float(hashValue, "hp_item_period");
		data.hpItemID.value = GetItem_Int(hashValue, "hp_item_id");
		data.weaponItemID.value = GetItem_Int(hashValue, "weapon_item_id");

		data.rocketActiveTime.value = GetItem_Float(hashValue, "rocket_active_time");
		data.rocketRespawnTime.value = GetItem_Float(hashValue, "rocket_respawn_time");
		data.rocketDamage.value = GetItem_Int(hashValue, "rocket_damage");
		data.rockectBulletID.value = GetItem_Int(hashValue, "rocket_bullet_id");

		data.minUser.value = GetItem_Int(hashValue, "min_user");
		data.maxUser.value = GetItem_Int(hashValue, "max_user");

		data.prefabCloseRoomFX.value = GetItem_Str(hashValue, "prefab_close_room_fx");

		data.zoomStartPos.value = GetItem_Float(hashValue, "zoom_start_pos");
		data.zoomEndPos.value = GetItem_Float(hashValue, "zoom_end_pos");
		data.zoomDistance.value = GetItem_Float(hashValue, "zoom_distance");

		m_hashList.Add(data.id.value, data);
		// Runs after Add, so a row whose duplicate id makes Add throw does not raise maxUser. For
		// rows with max_user 4, 8 and 6, the result is 8.
		maxUser = Mathf.Max(maxUser, data.maxUser.value);
	}

	public S_Data GetData(int id)
	{
		S_Data value;

		if (m_hashList.TryGetValue(id, out value))
		{
			return value;
		}
		// Unknown ids give a default record whose defence arrays are null.
		return new S_Data();
	}

	public static string GetMapNameID(int id)
	{
		// Only ids 1 and 2 have a text key; any other id returns string.Empty.
		switch (id)
		{
		case 1: return "TEXT_TEAM_MAKE_INVITE_DEATH_MATCH";
		case 2: return "TEXT_TEAM_MAKE_INVITE_ANTTENA";
		}
		return string.Empty;
	}
}

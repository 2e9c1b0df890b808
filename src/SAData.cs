/*
 * Declares plain data classes that together describe a whole room. S_Room holds int-keyed score
 * and count tables, lists and index-keyed tables of players, objects and items, and a few
 * counters. Entries placed in the world derive from S_Transform, which flattens position and
 * rotation into float fields, with Get and Set helpers to convert them. Every timestamp field is
 * an int.
 */
using System.Collections.Generic;
using UnityEngine;

// 늦게 들어온 사용자에게 보내는 방 정보 (JSON)
public class SAData
{
	public class S_Transform
	{
		public float px, py, pz;
		/// <summary>
		/// rw defaults to 1, so an untouched transform reads back as the identity rotation
		/// (0,0,0,1) rather than an all-zero quaternion.
		/// </summary>
		public float rx, ry, rz, rw = 1f;

		public void SetPos(Vector3 pos) { px = pos.x; py = pos.y; pz = pos.z; }
		public Vector3 GetPos() { return new Vector3(px, py, pz); }
		public void SetRot(Quaternion rot) { rx = rot.x; ry = rot.y; rz = rot.z; rw = rot.w; }
		/// <summary>
		/// GetRot rebuilds the quaternion from the stored components as they are, without
		/// normalising them.
		/// </summary>
		public Quaternion GetRot() { return new Quaternion(rx, ry, rz, rw); }
	}

	public class S_Antenna
	{
		public PunTeams.Team team;
		public int createTimestamp;
		public int destroyTimestamp;
		public int updateTimestamp;
		public int hp;
		public int repairTimestamp;
		public SAObjectAntenna.E_STATE state;
	}

	public class S_BlackoutRoom
	{
		/// <summary>
		/// Each instance starts with exactly four flags, all false.
		/// </summary>
		public bool[] isDoorOpen = new bool[4];
	}

	public class S_Blackout
	{
		public int closeTimestamp;
		public int selectRoomIndex;
		public int selectDoorIndex;
		/// <summary>
		/// This field starts null, unlike the door array in S_BlackoutRoom, which is created with
		/// each instance.
		/// </summary>
		public Dictionary<int, S_BlackoutRoom> hashBlackoutRoom;
		public int lastRoomIndex;
		public int lastDoorIndex;
		public int lastCloseTimestamp;
	}

	public class S_Defence
	{
		public int index;
		public int repairEndTimestamp;
		public int wakeTimestamp;
		public int hp;
	}

	public class S_HealItem
	{
		public int itemID;
		public int createItemTimestamp;
	}

	/// <summary>
	/// Inherits the flattened position and rotation from S_Transform, like the other world-placed
	/// entries below.
	/// </summary>
	public class S_ItemBox : S_Transform
	{
		public int index;
		public int itemBoxID;
		public int itemID;
		public int hp;
		public int createItemBoxTimestamp;
		public int posIndex;
	}

	public class S_Rocket : S_Transform
	{
		public int index;
		public int activeTimestamp;
		public int respawnTimestamp;
		public int targetIndex;
		public int playerIndex;
	}

	public class S_Like : S_Transform
	{
		public int index;
		public int point;
		public int destroyTimestamp;
	}

	public class S_Monster : S_Transform
	{
		public int index;
		public int id;
		public int hp;
		public int randomSeedCount;
	}

	public class S_Summon : S_Transform
	{
		public int index;
		public SAObject.E_OBJECT sendType;
		public int senderIndex;
		public int id;
		public int hp;
		public int createTimestamp;
		public int charID;
		public int skillID;
		public int costumeBuffID;
		public int damage;
		public int heal;
	}

	public class S_WeaponItem : S_Transform
	{
		public int index;
		public int itemID;
		public int posIndex;
	}

	public class S_Buff
	{
		public int id;
		public int itemID;
		public float buffValue;
		public int endTimestamp;
	}

	public class S_RandomItem
	{
		public int buffID;
		public int itemID;
		public int timestamp;
	}

	public class S_DeathTime
	{
		public int playerID;
		public int rank;
		public byte[] szNick;
		public int charID;
		public int charLevel;
		public int weaponID;
		public int weaponLevel;
		public int killCount;
		public int deathTimestamp;
	}

	// 플레이어 한명의 상태
	public class S_Player : S_Transform
	{
		public int index;
		public int hp;
		public int mp;
		public int sp;
		public int likePoint;
		public int repairItemID;
		public int respawnTimestamp;
		public int weaponID;
		public int weaponLevel;
		public int getWeaponChangeItemCount;
		public bool enableWeaponChange;
		/// <summary>
		/// Both lists start null, because no initializer creates them.
		/// </summary>
		public List<S_Buff> listBuff;
		public List<S_RandomItem> listRandomItem;
	}

	// 방 전체 상태
	public class S_Room
	{
		/// <summary>
		/// None of these tables or lists is created here, so a fresh S_Room has them all null until
		/// they are assigned.
		/// </summary>
		public Dictionary<int, int> hashScore;
		public Dictionary<int, int> hashKillCount;
		public Dictionary<int, int> hashDeathCount;
		public Dictionary<int, int> hashLikeInputCount;
		public List<S_DeathTime> listDeathTime;
		public List<S_Player> listPlayer;
		public List<S_Antenna> listAntenna;
		public List<S_Defence> listDefence;
		public List<S_HealItem> listHealItem;
		public List<S_ItemBox> listItemBox;
		public List<S_Rocket> listRocket;
		public S_Blackout blackout;
		public Dictionary<int, S_Like> hashLike;
		public Dictionary<int, S_Monster> hashMonster;
		public Dictionary<int, S_Summon> hashSummon;
		public Dictionary<int, S_WeaponItem> hashWeaponItem;
		public int likeAllocIndex;
		public int weaponItemAllocIndex;
		public int likeBoxNextTimestamp;
	}
}

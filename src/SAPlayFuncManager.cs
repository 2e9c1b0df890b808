/*
 * Holds in-game feature switches and the item box item ID, and puts them back to their defaults in
 * Awake, right after the base singleton setup, and again whenever Reset is called.
 */
using UnityEngine;

// 튜토리얼/디버그용 인게임 기능 스위치
public class SAPlayFuncManager : GSingletonMono<SAPlayFuncManager>
{
	public bool enableAntennaRepairTime { get; set; }
	public bool enableDefenceAttack { get; set; }
	public bool enableAntennaInvincibility { get; set; }
	public bool enableAntennaLike { get; set; }
	public bool enableCloseRoomTime { get; set; }
	public bool enableCreateLikePoint { get; set; }
	public bool enableRespawnHealBox { get; set; }
	public bool enableRespawnItemBox { get; set; }
	public bool enableRespawnWeaponItem { get; set; }
	public bool enableUseRocket { get; set; }
	public bool useCharName { get; set; }
	public int itemBoxItemID { get; set; }

	public override void Awake()
	{
		base.Awake();
		Reset();
	}

	/// <summary>
	/// Restores the defaults. Invincibility and the character-name switch start off, and every
	/// other switch starts on. An item ID of 0 is the default. Unity also calls a method named
	/// Reset on a component when it is reset in the editor.
	/// </summary>
	public void Reset()
	{
		enableAntennaRepairTime = true;
		enableDefenceAttack = true;
		enableAntennaInvincibility = false;
		enableAntennaLike = true;
		enableCloseRoomTime = true;
		enableCreateLikePoint = true;
		enableRespawnHealBox = true;
		enableRespawnItemBox = true;
		enableRespawnWeaponItem = true;
		enableUseRocket = true;
		useCharName = false;
		itemBoxItemID = 0;
	}
}

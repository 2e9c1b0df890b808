/*
 * Counts how many characters, costumes and weapons the player can unlock or level up, by comparing
 * levels and piece amounts from SAUserManager with the level tables in SACSVManager. Each of the
 * four counts is cached in a field and guarded by one bit of m_eUpdateState. While the bit is set,
 * the next read of that property rescans the tables, stores the result and clears the bit; later
 * reads return the cached number. Assigning updateFlags replaces the whole state and reports its
 * set bits to callbackUpdate.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public sealed class SAItemCountManager : GSingletonMono<SAItemCountManager>
{
	#region Fields (static - private)
	/// <summary>
	/// The first four members double as dirty bits for the cached counts. Shop and Friend are not
	/// single bits, so HasFlag on them is true only when every bit they contain is set.
	/// </summary>
	[FlagsAttribute] public enum E_FLAG : byte { None = 0, NewCostume = 1<<0, Char = 1<<1, Costume = 1<<2, Weapon = 1<<3,
													Shop = 22, Friend = 50, Total = NewCostume | Char | Costume | Weapon,
													Piece = 1<<4, CompShop = 1<<5, CompTutorial = 1<<6, CompShopBG = 1<<7,}
						/// <summary>
						/// Filled on first use by allFlag from Enum.GetValues and reused after
						/// that.
						/// </summary>
						static	  E_FLAG[]				g_listEnumFlags				= null;
	//========================================================================================
	#endregion
	#region Fields (public)
			public	Action<E_FLAG>						callbackUpdate				= null;
	//========================================================================================
	#endregion
	#region Fields (private)
			  E_FLAG		m_eUpdateState					= E_FLAG.Total;
			  /// <summary>
			  /// Cached results of the count properties; each is valid only while its bit in
			  /// m_eUpdateState is clear.
			  /// </summary>
			  int			m_nNewCostumeCount				= 0;
			  int			m_nLevelUpCharCount				= 0;
			  int			m_nLevelUpCostumeCount			= 0;
			  int			m_nLevelUpWeaponCount			= 0;
	//========================================================================================
	#endregion
	#region Properties (get - public)
	public	E_FLAG			updateFlags							{get{return m_eUpdateState;}
																	// The full value is stored first, and the loop then
																	// works on the local copy. Enum.GetValues returns
																	// members in ascending order, so None is passed
																	// first (HasFlag of zero is always true), then each
																	// single bit that is set. XOR strips each reported
																	// member from the copy, so composite members such as
																	// Total are tested only after their bits are gone.
																	// Example: Char | Weapon calls back None, Char,
																	// Weapon.
																	set{m_eUpdateState = value;
																		if(null != callbackUpdate)
																		{
																			for(int i = 0, count = allFlag.Length;i < count;++i)
																			{
																				if(value.HasFlag(allFlag[i]))
																				{
																					value ^= allFlag[i];
																					callbackUpdate(allFlag[i]);
																				}
																			}
																		}
																	}}

	public	static E_FLAG[]			allFlag								{get{if(null == g_listEnumFlags){g_listEnumFlags = (E_FLAG[])Enum.GetValues(typeof(E_FLAG));} return g_listEnumFlags;}}

	/// <summary>
	/// Reading this recomputes both counts when their bits are set.
	/// </summary>
	public	int				creatorNoticeCount					{get
																	{
																	return levelUpCharCount
																			+ levelUpCostumeCount;
																	}}

	public	int				newCostumeCount						{get
																	{
																	// Counts locked costumes (level 0) of owned
																	// characters (level above 0) whose held pieces reach
																	// the level-0 cost. Example: 25 pieces against a
																	// cost of 20 adds one.
																	if(false == m_eUpdateState.HasFlag(E_FLAG.NewCostume))
																		return m_nNewCostumeCount;

																	int count = 0;
																	foreach(var pair in GSingleton<SACSVManager>.Inst.character.hashList)
																	{
																		int charID = pair.Key;
																		if(0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID))
																		{
																			List<int> listCostumeID = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
																			for(int i = 0;i < listCostumeID.Count;++i)
																			{
																				int costumeID = listCostumeID[i];
																				if(0 == GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costumeID) // 코스튬 잠겨있음
																				&& GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(costumeID) >= GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, 0).pieceAmount.value)
																				{
																					++count;
																				}
																			}
																		}
																	}

																	// XOR clears the bit here because the guard above
																	// has already confirmed it is set; later reads then
																	// take the cached value.
																	m_eUpdateState ^= E_FLAG.NewCostume;
																	m_nNewCostumeCount = count;

																	return m_nNewCostumeCount;
																	}}

	public	int				levelUpCharCount					{get
																	{
																	// Counts owned characters below their max level
																	// whose pieces cover the cost at their current
																	// level; the max-level test runs before the cost
																	// lookup.
																	if(false == m_eUpdateState.HasFlag(E_FLAG.Char))
																		return m_nLevelUpCharCount;

																	int count = 0;
																	foreach(var pair in GSingleton<SACSVManager>.Inst.character.hashList)
																	{
																		int charID = pair.Key;
																		if(0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) // 캐릭터 잠겨있음
																		&& GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(charID) != GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID) // 현제 레벨이 최대 레벨이 아님
																		&& GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(charID) >= GSingleton<SACSVManager>.Inst.characterLevel.GetData(charID, GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID)).pieceAmount.value)
																		{
																			++count;
																		}
																	}

																	m_eUpdateState ^= E_FLAG.Char;
																	m_nLevelUpCharCount = count;

																	return m_nLevelUpCharCount;
																	}}

	public	int				levelUpCostumeCount					{get
																	{
																	// Level 0 passes the 0 <= test, so a locked costume
																	// with enough pieces is counted here as well as in
																	// newCostumeCount, and creatorNoticeCount includes
																	// it.
																	if(false == m_eUpdateState.HasFlag(E_FLAG.Costume))
																		return m_nLevelUpCostumeCount;

																	int count = 0;
																	foreach(var pair in GSingleton<SACSVManager>.Inst.character.hashList)
																	{
																		int charID = pair.Key;
																		if(0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(charID)) // 캐릭터가 잠겨있음
																		{
																			List<int> listCostumeID = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);
																			for(int i = 0;i < listCostumeID.Count;++i)
																			{
																				int costumeID = listCostumeID[i];
																				int costumeLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costumeID);
																				int maxCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(costumeID);
																				// The piece check compares against the cost listed at
																				// the costume's current level.
																				if(0 <= costumeLevel // 코스튬이 잠김
																				&& costumeLevel < maxCostumeLevel // 현제 레벨이 최대 레벨이 아님
																				&& GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(costumeID) >= GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costumeID, costumeLevel).pieceAmount.value)
																				{
																					++count;
																				}
																			}
																		}
																	}

																	m_eUpdateState ^= E_FLAG.Costume;
																	m_nLevelUpCostumeCount = count;

																	return m_nLevelUpCostumeCount;
																	}}

	public	int				levelUpWeaponCount					{get
																	{
																	// Weapons are not filtered by an ownership level. A
																	// weapon whose cost at its current level is 0 is
																	// excluded by the last test.
																	if(false == m_eUpdateState.HasFlag(E_FLAG.Weapon))
																		return m_nLevelUpWeaponCount;

																	int count = 0;
																	foreach(var pair in GSingleton<SACSVManager>.Inst.weapon.hashList)
																	{
																		int weaponID = pair.Key;
																		if(GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(weaponID) != GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID) // 현제 레벨이 최대 레벨이 아님
																		&& GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(weaponID) >= GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID)).pieceAmount.value
																		&& 0 != GSingleton<SACSVManager>.Inst.weaponLevel.GetData(weaponID, GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(weaponID)).pieceAmount.value)
																		{
																			++count;
																		}
																	}

																	m_eUpdateState ^= E_FLAG.Weapon;
																	m_nLevelUpWeaponCount = count;

																	return m_nLevelUpWeaponCount;
																	}}

	/// <summary>
	/// Read live from SAFriendManager, with no flag or cache.
	/// </summary>
	public	int				friendResponseCount					{get{return GSingletonMono<SAFriendManager>.Inst.listResponse.Count;}}

	public	bool			isFreePieceSoldOut					{get
																	{
																	// Looks only at shop piece slot 0; with no data
																	// there the result is false.
																	SAUserManager.S_ShopPiece data = GSingletonMono<SAUserManager>.Inst.GetShopPiece(0);
																	return null != data ? data.buyComplete : false;
																	}}
	//========================================================================================
	#endregion
	#region Methods (public)
	public	int	GetCostumeNoticeCount(int charID)
	{
		// Computed fresh on each call, with no ownership check and no cache. A costume counts when
		// its pieces cover the cost at its current level and that level is not its max. Returns -1
		// when charID has no costume list, which sets that case apart from 0.
		int count = 0;
		List<int> listCostume = GSingleton<SACSVManager>.Inst.costume.GetDataList(charID);

		if(null == listCostume) return -1;

		for(int i = 0, countCostume = listCostume.Count;i < countCostume;++i)
		{
			int costume = listCostume[i];
			if(GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(costume) >= GSingleton<SACSVManager>.Inst.costumeLevel.GetData(costume, GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(listCostume[i])).pieceAmount.value
			&& GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(costume) != GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costume))
			{
				++count;
			}
		}

		return count;
	}
	//========================================================================================
	#endregion
}
//##################################################################################################################

/*
 * Holds reward ranges per box in a two-level table, with arena grade as the outer key and box
 * grade as the inner key. Each row carries a gold range, a rate and min/max pair for cash, and a
 * rate, new-item rate and min/max for weapons, characters and costumes. OnCallback creates the
 * inner dictionary for an arena grade the first time that grade appears, then inserts the row.
 * GetData finds a row only when both keys match.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVBoxReward : GCSVParser
{
    #region 자료 구조
    
    /// <summary>
    /// Values are copied as-is from integer columns with no checks here, so a min above its max or
    /// any rate value passes through unchanged.
    /// </summary>
    public struct S_Data
    {
		public GCryptValue<int>	        arenaGrade;
		public GCryptValue<int>	        boxGrade;

		public GCryptValue<int>	        goldMin;
		public GCryptValue<int>	        goldMax;
		
		public GCryptValue<int>	        cashRate;
		public GCryptValue<int>	        cashMin;
		public GCryptValue<int>	        cashMax;

		public GCryptValue<int>	        weaponRate;
		public GCryptValue<int>	        newWeaponRate;
		public GCryptValue<int>	        weaponMin;
		public GCryptValue<int>	        weaponMax;

		public GCryptValue<int>	        characterRate;
		public GCryptValue<int>	        newCharacterRate;
		public GCryptValue<int>	        characterMin;
		public GCryptValue<int>	        characterMax;

		public GCryptValue<int>	        costumeRate;
		public GCryptValue<int>	        newCostumeRate;
		public GCryptValue<int>	        costumeMin;
		public GCryptValue<int>	        costumeMax;
    }
	
    #endregion 자료 구조
		
    #region 변수 - Property
    
    private Dictionary<int, Dictionary<int, S_Data>> m_hashList   	= new Dictionary<int, Dictionary<int, S_Data>>();

    public SACSVBoxReward() { SetCallback(new FuncNode(OnCallback), null); }
    /// <summary>
    /// Exposes the live nested dictionaries, so callers see rows added later and the clearing done
    /// by Release.
    /// </summary>
    public Dictionary<int, Dictionary<int, S_Data>> hashList
	{
		get { return m_hashList;}
	}

    ~SACSVBoxReward()              { Release(); }
    public override void Release()  { base.Release(); m_hashList.Clear(); }

	#endregion 변수 - property

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		//< 변수 선언
		S_Data kData	        = new S_Data();
		kData.arenaGrade.value = GetItem_Int(hashValue, "arena_grade");
		kData.boxGrade.value = GetItem_Int(hashValue, "box_grade");

		kData.goldMin.value = GetItem_Int(hashValue, "gold_min");
		kData.goldMax.value = GetItem_Int(hashValue, "gold_max");

		kData.cashRate.value = GetItem_Int(hashValue, "cash_rate");
		kData.cashMin.value = GetItem_Int(hashValue, "cash_min");
		kData.cashMax.value = GetItem_Int(hashValue, "cash_max");

		kData.weaponRate.value = GetItem_Int(hashValue, "weapon_rate");
		kData.newWeaponRate.value = GetItem_Int(hashValue, "new_weapon_rate");
		kData.weaponMin.value = GetItem_Int(hashValue, "weapon_min");
		kData.weaponMax.value = GetItem_Int(hashValue, "weapon_max");

		kData.characterRate.value = GetItem_Int(hashValue, "character_rate");
		kData.newCharacterRate.value = GetItem_Int(hashValue, "new_character_rate");
		kData.characterMin.value = GetItem_Int(hashValue, "character_min");
		kData.characterMax.value = GetItem_Int(hashValue, "character_max");

		kData.costumeRate.value = GetItem_Int(hashValue, "costume_rate");
		kData.newCostumeRate.value = GetItem_Int(hashValue, "new_costume_rate");
		kData.costumeMin.value = GetItem_Int(hashValue, "costume_min");
		kData.costumeMax.value = GetItem_Int(hashValue, "costume_max");
		//< 변수 선언

		Dictionary<int, S_Data> hashData = null;
		// Creating the inner dictionary lazily lets rows for one arena grade appear anywhere in
		// the file.
		if (!m_hashList.TryGetValue(kData.arenaGrade.value, out hashData))
		{
			hashData = new Dictionary<int, S_Data>();
			m_hashList.Add(kData.arenaGrade.value, hashData);
		}
		// A repeated pair of arena grade and box grade throws here, because the inner Add rejects
		// duplicate keys.
		hashData.Add(kData.boxGrade.value, kData);
	}

    public S_Data GetData(int arenaGrade, int boxGrade)
    {
		Dictionary<int, S_Data> hashGrade = null;
		S_Data kResult;
        // The && skips the inner lookup when the arena grade is absent, and a miss at either level
        // gives a default S_Data.
        if (m_hashList.TryGetValue(arenaGrade, out hashGrade) && hashGrade.TryGetValue(boxGrade, out kResult))
        {
            return kResult;
        }

		return new S_Data();
    }
}

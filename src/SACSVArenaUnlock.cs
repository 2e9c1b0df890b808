/*
 * Groups unlock rows by arena grade, each grade holding a list of entries with an E_TYPE and an
 * id. OnCallback, registered in the constructor, appends each row to its grade's list and creates
 * the list the first time a grade appears.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVArenaUnlock : GCSVParser
{
	public enum E_TYPE
	{
		Character	= 1,
		Costume		= 2,
		Weapon		= 3,

		Total
	}

    #region 자료 구조
    
    public struct S_Data
    {
		public GCryptValue<int>		arenaGrade;
		public GCryptValue<E_TYPE>	unlockType;
		public GCryptValue<int>     unlockID;
	}
	
	#endregion 자료 구조
		
	#region 변수 - Property
    
	private Dictionary<int, List<S_Data>>	m_hashList   	= new Dictionary<int, List<S_Data>>();

	public SACSVArenaUnlock()        { SetCallback(new FuncNode(OnCallback), null); }
	public Dictionary<int, List<S_Data>> hashList
	{
		get { return m_hashList;}
	}

    ~SACSVArenaUnlock()              { Release(); }
    public override void Release()  { base.Release(); m_hashList.Clear(); }

	#endregion 변수 - property

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		//< 변수 선언
		S_Data kData	    = new S_Data();
		kData.arenaGrade.value = GetItem_Int(hashValue, "arena_grade");
		kData.unlockType.value = GetItem_Enum<E_TYPE>(hashValue, "unlock_type");
		kData.unlockID.value = GetItem_Int(hashValue, "unlock_id");
		//< 변수 선언

		List<S_Data> kList = null;
		if( !m_hashList.TryGetValue(kData.arenaGrade.value, out kList) )
		{
			kList = new List<S_Data>();
			m_hashList.Add(kData.arenaGrade.value, kList);
		}
        // Rows keep their file order inside a grade's list, and repeated rows are kept.
        kList.Add(kData);
	}

    /// <summary>
    /// Returns the stored list itself, so a caller's changes alter the table; a grade with no rows
    /// gives null.
    /// </summary>
    public List<S_Data> GetData(int arenaGrade)
    {
		List<S_Data> kResult = null;
		if (m_hashList.TryGetValue(arenaGrade, out kResult))
        {
            return kResult;
        }

		return null;
    }
}

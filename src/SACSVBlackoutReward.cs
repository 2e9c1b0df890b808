/*
 * Keeps a gold amount per id from each parsed row, keyed by id, and GetData returns a default
 * S_Data for unknown ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVBlackoutReward : GCSVParser
{
	#region 자료 구조

	public struct S_Data
	{ 
		public GCryptValue<int>	id;
        public GCryptValue<int>	gold;
	}
	
	#endregion 자료 구조
		
	#region 변수 - Property
    
    private Dictionary<int, S_Data>	m_hashList   	= new Dictionary<int, S_Data>();

	public SACSVBlackoutReward()        { SetCallback(new FuncNode(OnCallback), null); }
	public Dictionary<int,S_Data> hashList
	{
		get { return m_hashList;}
	}

    ~SACSVBlackoutReward()              { Release(); }
    /// <summary>
    /// Clears the base parser state first and then the table; the finalizer also calls it.
    /// </summary>
    public override void Release()  { base.Release(); m_hashList.Clear(); }

	#endregion 변수 - property

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data kData	    = new S_Data();
        
        kData.id.value = GetItem_Int(hashValue, "id");
        kData.gold.value = GetItem_Int(hashValue, "gold");

        // Dictionary.Add throws if two rows share an id, so ids must be unique in the source.
        m_hashList.Add(kData.id.value, kData);
	}

    public S_Data GetData(int id)
    {
		S_Data kResult;
		if (m_hashList.TryGetValue(id, out kResult))
        {
            return kResult;
        }

		return new S_Data();
    }

}

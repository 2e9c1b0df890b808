/*
 * Stores box definitions keyed by grade, each with an open time, icon, name and prefab string read
 * from one parsed row. The constructor registers OnCallback with the base parser, and OnCallback
 * fills the dictionary. GetData looks up a grade and falls back to a default S_Data.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVBoxInfo : GCSVParser
{
	public enum E_BOX_STATE
	{
		Open,
		Ads,
		Cash,

		Total
	}

    #region 자료 구조
    
    public struct S_Data
    {
		public GCryptValue<int>	    grade;
        public GCryptValue<int>     openTime;
        public GCryptValue<string>  icon;
        public GCryptValue<string>  name;
        public GCryptValue<string>  prefab;
	}
	
	#endregion 자료 구조
		
	#region 변수 - Property
    
    private Dictionary<int, S_Data>    m_hashList   	= new Dictionary<int, S_Data>();

	public SACSVBoxInfo()        { SetCallback(new FuncNode(OnCallback), null); }
	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList;}
	}

    ~SACSVBoxInfo()              { Release(); }
    public override void Release()  { base.Release(); m_hashList.Clear(); }

	#endregion 변수 - property

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data kData	    = new S_Data();
		kData.grade.value = GetItem_Int(hashValue, "grade");
		kData.openTime.value = GetItem_Int(hashValue, "open_time");
		kData.icon.value = GetItem_Str(hashValue, "icon");
		kData.name.value = GetItem_Str(hashValue, "name");
		kData.prefab.value = GetItem_Str(hashValue, "prefab");

        // Grade is the only key, so a repeated grade makes Dictionary.Add throw on that row.
        m_hashList.Add(kData.grade.value, kData);
	}

    public S_Data GetData(int grade)
    {
		S_Data kResult;
		if (m_hashList.TryGetValue(grade, out kResult))
        {
            return kResult;
        }

		return new S_Data();
    }
}

/*
 * Loads arena grade rows into a dictionary keyed by grade, tracks the lowest and highest grade
 * seen, and maps a point total to the highest grade whose needed points it reaches. Rows arrive
 * through OnCallback, which the constructor registers with the base parser.
 */
using UnityEngine;
using System.Collections.Generic;

public class SACSVArenaGrade : GCSVParser
{
    #region 자료 구조
    
    public struct S_Data
    {
		public GCryptValue<int>	    arenaGrade;
        public GCryptValue<int>     needPoint;
        public GCryptValue<string>  icon;
        public GCryptValue<string>  name;
		public GCryptValue<string>  iconScore;
        public GCryptValue<string>  iconBG;
	}
	
	#endregion 자료 구조
		
	#region 변수 - Property
    
    private Dictionary<int, S_Data>    m_hashList   	= new Dictionary<int, S_Data>();
	/// <summary>
	/// These start inverted so the first row sets both; with no rows they keep these extremes and
	/// GetGradeLevel returns int.MinValue.
	/// </summary>
	private int 						m_nMinGrade 	= int.MaxValue;
	private int 						m_nMaxGrade 	= int.MinValue;

	public SACSVArenaGrade()        { SetCallback(new FuncNode(OnCallback), null); }
	public Dictionary<int, S_Data> hashList
	{
		get { return m_hashList;}
	}

    ~SACSVArenaGrade()              { Release(); }
    public override void Release()  { base.Release(); m_hashList.Clear(); }

	#endregion 변수 - property

	public void OnCallback(Dictionary<string, string> hashValue)
	{
		S_Data kData	    = new S_Data();
		kData.arenaGrade.value = GetItem_Int(hashValue, "arena_grade");
		kData.needPoint.value = GetItem_Int(hashValue, "need_point");
		kData.icon.value = GetItem_Str(hashValue, "icon");
		kData.name.value = GetItem_Str(hashValue, "name");
		kData.iconScore.value = GetItem_Str(hashValue, "icon_score");
        kData.iconBG.value = GetItem_Str(hashValue, "iconBG");

        // Dictionary.Add throws on a repeated arena_grade.
        m_hashList.Add(kData.arenaGrade.value, kData);

		m_nMinGrade = Mathf.Min(m_nMinGrade, kData.arenaGrade.value);
		m_nMaxGrade = Mathf.Max(m_nMaxGrade, kData.arenaGrade.value);
	}

    public S_Data GetData(int arenaGrade)
    {
		S_Data kResult;
		if (m_hashList.TryGetValue(arenaGrade, out kResult))
        {
            return kResult;
        }

		// A missing grade yields a default-constructed S_Data, not null.
		return new S_Data();
    }

	public int GetGradeLevel(int point)
	{
		return GetGradeLevel(m_nMinGrade, point);
	}

	/// <summary>
	/// Walks up from nowGrade and returns the grade before the first one whose needPoint exceeds
	/// point. With needPoint 0, 100 and 300 for grades 1 to 3, point 150 stops at grade 3 and
	/// returns 2, and point 500 ends the loop and returns 3.
	/// </summary>
	public int GetGradeLevel(int nowGrade, int point)
	{
		for (int nTemp = nowGrade; nTemp <= m_nMaxGrade; ++nTemp)
		{
			var kData = GetData(nTemp);
			
			if (point < kData.needPoint.value)
			{
				return nTemp - 1;
			}
		}

		return m_nMaxGrade;
	}
}

/*
 * A friend ranking row that shows rank, nickname, level and win points with a grade icon, and
 * marks the row that belongs to the logged-in player.
 */
using UnityEngine;

public class SAUIFriendRankItem : SAUIFriendItemBase
{
	public GameObject goMeMarker;
	public UILabel uiLabelRank;

	private int m_nLevel;
	private string m_strNickname = string.Empty;
	
	//! 데이터
	public override SAFriendManager.S_Data data
	{
        get { return base.data; }
		set
        {
            base.data = value;
            if(null != base.data)
            {
                // The marker is shown only when the row's uid equals `SAWeb.UID`; null data leaves
                // the marker as it was.
                goMeMarker.SetActive(base.data.uid == SAWeb.UID);
			}
		}
	}

	//! 닉네임
	public string nickname
    {
        set
        {
            uiLabelName.text = value.ToString();
        }
    }

    //! 랭킹
	public int rank
    {
        set
        {
            uiLabelRank.text = value.ToString();
			// The rank is zero-padded to three digits, so rank 7 becomes "007" and object names
			// sort in rank order for ranks under 1000.
			gameObject.name = value.ToString("000");
        }
    }

	//! 승점
	public int winPoint
    {
        set
        {
			// Both the label and the grade lookup use the clamped value, so 123456 shows as 99999.
			// `currWinPoint` does the same without the clamp.
			int _value = Mathf.Min(value, 99999);
			
            uiLabelWinPoint.text = _value.ToString();
            
            int level = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(_value);
            SACSVArenaGrade.S_Data data = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(level);
            uiSpriteGrade.spriteName = data.icon.value;
        }
    }

	//! 현재 승점 ( 계급을 동적 갱신 )
	public int currWinPoint
	{
		set
		{
			uiLabelWinPoint.text = value.ToString();
			int level = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(value);
			SACSVArenaGrade.S_Data csv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(level);
			uiSpriteGrade.spriteName = csv.icon.value;
		}
	}

	//! 레벨
	public int level
	{
		set
		{
			m_nLevel = value;
			uiLabelUserLevel.text = "Lv." + m_nLevel.ToString();
		}
	}
}

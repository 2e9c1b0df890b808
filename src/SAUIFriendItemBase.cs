/// <summary>
/// Base of the friend and ranking rows: binds a user record by uid and shows its name, level,
/// win point and arena grade.
/// </summary>
public class SAUIFriendItemBase : GUIBase
{
	public UILabel uiLabelName;
	public UILabel uiLabelWinPoint;
	public UILabel uiLabelUserLevel;
	public UISprite uiSpriteGrade;

	private string m_strUID = string.Empty;
	private SAFriendManager.S_Data m_stData;

	/// <summary> Setting the uid binds the record SAFriendManager holds for it (null when none). </summary>
	public string uid
	{
		get { return m_strUID; }
		set
		{
			m_strUID = value;
			data = GSingletonMono<SAFriendManager>.Inst.FindData(value);
		}
	}

	public virtual SAFriendManager.S_Data data
	{
		get { return m_stData; }
		set
		{
			m_stData = value;
			if (null == m_stData)
				return;

			uiLabelName.text = m_stData.nickName;
			uiLabelUserLevel.text = string.Format("Lv.{0}", GSingleton<SACSVManager>.Inst.userLevel.GetLevel(m_stData.exp));
			uiLabelWinPoint.text = m_stData.winPoint.ToString();
			int nGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(m_stData.winPoint);
			uiSpriteGrade.spriteName = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(nGrade).icon.value;
		}
	}
}

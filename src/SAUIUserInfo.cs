/// <summary>
/// The player's profile popup: nickname, level and experience, arena grade and win point, wins
/// and average rank. expInc, when positive, is shown as the gain on the experience line.
/// </summary>
public class SAUIUserInfo : GUIBase
{
	public UILabel uiLabelNickName;
	public UILabel uiLabelLevel;
	public UILabel uiLabelExp;
	public UIProgressBar uiProgressBarExp;
	public UILabel uiLabelWinPoint;
	public UISprite uiSpriteGrade;
	public UILabel uiLabelWinCount;
	public UILabel uiLabelAvgRank;

	public int expInc { get; set; }

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		// Both calls run on show and on hide, but only after base.Show succeeded. The fade layer
		// counts this popup as one of its owners.
		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIUserInfo>(this, IsShow, ePopup, true);

		if (IsShow)
		{
			SAUserManager user = GSingletonMono<SAUserManager>.Inst;
			int nLevel = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(user.exp);
			var csvLevel = GSingleton<SACSVManager>.Inst.userLevel.GetData(nLevel);
			// Experience within the level is the total minus the level row's totalExp. Example:
			// exp 1250, totalExp 1000 and needExp 500 give "250 / 500" and a bar of 0.5. An expInc
			// of 30 turns the text into "250 / 500 (+30)".
			int nCurExp = user.exp - csvLevel.totalExp.value;

			uiLabelNickName.text = user.nickName;
			uiLabelLevel.text = string.Format("Lv.{0}", nLevel);
			uiLabelExp.text = 0 < expInc
				? string.Format("{0:N0} / {1:N0} (+{2:N0})", nCurExp, csvLevel.needExp.value, expInc)
				: string.Format("{0:N0} / {1:N0}", nCurExp, csvLevel.needExp.value);
			// A needExp of zero or less shows a full bar rather than dividing by it.
			uiProgressBarExp.value = 0 < csvLevel.needExp.value ? (float)nCurExp / csvLevel.needExp.value : 1f;

			int nGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(user.winPoint);
			uiSpriteGrade.spriteName = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(nGrade).icon.value;
			uiLabelWinPoint.text = user.winPoint.ToString();
			uiLabelWinCount.text = user.winCount.ToString();
			// One decimal place, so an average of 3.456 shows as "3.5".
			uiLabelAvgRank.text = string.Format("{0:0.0}", user.avgRank);
		}
		return true;
	}

	public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE), false);
	}
}

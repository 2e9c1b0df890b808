using UnityEngine;

/// <summary>
/// Intro screen. Showing it starts tweenAlpha, which fades the screen out and then disables
/// itself; SASceneIntro moves on once that has happened and loading is done.
/// </summary>
public class SAUISceneIntro : GUIBase
{
	public TweenAlpha tweenAlpha;

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			tweenAlpha.ResetToBeginning();
			tweenAlpha.PlayForward();
		}
		return true;
	}
}

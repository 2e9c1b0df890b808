/// <summary>
/// Level-up effect over the screen; it plays its tweens on show and hides itself after duration
/// seconds.
/// </summary>
public class SAUILevelUpFX : GUIBase
{
	public float duration = 2f;

	private UITweener[] m_uiTween;

	public override void Awake()
	{
		base.Awake();

		m_uiTween = GetComponentsInChildren<UITweener>(true);
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		CancelInvoke("_OnInvokeHide");
		if (IsShow)
		{
			for (int i = 0; i < m_uiTween.Length; ++i)
			{
				m_uiTween[i].ResetToBeginning();
				m_uiTween[i].PlayForward();
			}
			Invoke("_OnInvokeHide", duration);
		}
		return true;
	}

	private void _OnInvokeHide()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}
}

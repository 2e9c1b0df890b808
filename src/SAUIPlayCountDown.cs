/*
 * Counts leftTime down in 0.1 s ticks, showing rounded-up whole seconds and replaying every child
 * tween each tick. At zero it hides, which cancels the repeating call.
 */
using UnityEngine;

public class SAUIPlayCountDown : GUIBase
{
	// Inspector
	public UILabel uiLabelCount;
	// gs
	public float leftTime { get; set; }
	// local
	private UITweener[] m_uiTween;

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override void Awake()
	{
		base.Awake();
		m_uiTween = GetComponentsInChildren<UITweener>();
	}

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		// The first tick waits leftTime minus its rounded value, e.g. 3.3 waits 0.3 s and first
		// shows 4.
		if(IsShow)
			InvokeRepeating(nameof(_OnInvokeCountDown), leftTime - Mathf.Round(leftTime), 0.1f);
		else
			CancelInvoke();
		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	// sync method

	// method
	private void _OnInvokeCountDown()
	{
		if(0f >= leftTime)
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		else
		{
			uiLabelCount.text = Mathf.CeilToInt(leftTime).ToString();
			for (int i = 0; i < m_uiTween.Length; ++i)
			{
				m_uiTween[i].ResetToBeginning();
				m_uiTween[i].PlayForward();
			}
		}
		leftTime -= 0.1f;
	}
}

/*
 * Floating localized repair-time text pinned to a world target. Create takes an instance from the
 * GUIManager pool, sets its anchor and text, and shows it. Show restarts every child tween
 * gathered in Awake, and the alpha tween's end event hides it again.
 */
using UnityEngine;

public class SAUIObjectRepairTime : GUIBase
{
	// Inspector
	public UILabel uiLabelValue;
	public GUIWorldToScreen uiWorldToScreen;
	// local
	private UITweener[] m_tween;

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override void Awake()
	{
		base.Awake();
		// Gathered once, so tweens added to children later are not replayed.
		m_tween = GetComponentsInChildren<UITweener>();
	}

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		if (IsShow)
		{
			for (int i = 0; i < m_tween.Length; ++i)
			{
				m_tween[i].ResetToBeginning();
				m_tween[i].PlayForward();
			}
		}
		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	// link UI callback

	// method UITweenAlpha	// event.Inspector
	public void OnEndTweenAlpha()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	///////////////////////////////////////////////////////////////////////////
	// custom

	// method
	public static void Create(Transform target, float value, Vector3 wolrdLocalPos)
	{
		SAUIObjectRepairTime uiObjectRepairTime = GSingletonMono<GUIManager>.Inst.GetPool<SAUIObjectRepairTime>(E_SHOW_TYPE.Default);
		uiObjectRepairTime.uiWorldToScreen.wolrdLocalPos = wolrdLocalPos;
		uiObjectRepairTime.uiWorldToScreen.target = target;
		// The localized entry is a format string that takes value as its first argument.
		uiObjectRepairTime.uiLabelValue.text = string.Format(Localization.Get("TEXT_INGAME_OBJECT_REPAIR_TIME"), value);
		uiObjectRepairTime.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
	}
}

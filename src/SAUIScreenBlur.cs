using UnityEngine;

/// <summary>
/// Blurred copy of a camera's view behind an owner panel. With IsTween the blur fades in to
/// amount over duration seconds; otherwise it is set at once.
/// </summary>
public class SAUIScreenBlur : GUIBase
{
	public UIWidget uiWidgetBlur;
	public float duration = 0.5f;

	private GUIBase m_uiOwner;
	private float m_fAmount = 1f;
	private float m_fTime = 0f;

	public void Show(bool IsShow, Camera camera, GUIBase owner, bool IsTween = false, float amount = 1f)
	{
		if (IsShow)
		{
			m_uiOwner = owner;
			m_fAmount = amount;
			m_fTime = IsTween ? 0f : duration;
			uiWidgetBlur.alpha = IsTween ? 0f : amount;
			Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		}
		else if (m_uiOwner == owner || null == m_uiOwner)
		{
			m_uiOwner = null;
			Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	void Update()
	{
		if (m_fTime < duration)
		{
			m_fTime += Time.deltaTime;
			uiWidgetBlur.alpha = Mathf.Lerp(0f, m_fAmount, 0f < duration ? Mathf.Clamp01(m_fTime / duration) : 1f);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// Screen mask with a rectangular hole over a target. dir starts the hole's animation: Forward
/// closes it from the full screen down to RECT_SIZE, Reverse opens it back; callbackEnd reports
/// the end. The target is a UI transform (isUI) or a world one seen through the main camera.
/// </summary>
public class GUIGuideRect : MonoBehaviour
{
	public enum E_DIR
	{
		Forward,
		Reverse,
	}

	public UIWidget uiWidgetRect;
	public float duration = 0.5f;
	public float RECT_SIZE = 200f;

	private E_DIR m_eDir = E_DIR.Forward;
	private float m_fTime = 0f;
	private bool m_IsPlay = false;

	public bool isUI { get; set; }
	public Vector3 localPos { get; set; }
	public Transform target { get; set; }
	public Action<E_DIR> callbackEnd { get; set; }

	public E_DIR dir
	{
		get { return m_eDir; }
		set
		{
			m_eDir = value;
			m_fTime = 0f;
			m_IsPlay = true;
			_UpdateRect(0f);
		}
	}

	void LateUpdate()
	{
		_UpdatePosition();
		if (!m_IsPlay)
			return;

		m_fTime += Time.deltaTime;
		float fRate = 0f < duration ? Mathf.Clamp01(m_fTime / duration) : 1f;
		_UpdateRect(fRate);
		if (1f <= fRate)
		{
			m_IsPlay = false;
			if (null != callbackEnd)
				callbackEnd(m_eDir);
		}
	}

	private void _UpdateRect(float rate)
	{
		float fFull = Mathf.Max(Screen.width, Screen.height) * 2f;
		float fFrom = E_DIR.Forward == m_eDir ? fFull : RECT_SIZE;
		float fTo = E_DIR.Forward == m_eDir ? RECT_SIZE : fFull;
		int nSize = Mathf.RoundToInt(Mathf.Lerp(fFrom, fTo, rate));
		uiWidgetRect.width = nSize;
		uiWidgetRect.height = nSize;
	}

	private void _UpdatePosition()
	{
		if (null == target)
			return;

		if (isUI)
		{
			uiWidgetRect.transform.position = target.position;
		}
		else
		{
			Camera camMain = Camera.main;
			Camera camUI = GUIManager.uiCameraMain;
			if (null == camMain || null == camUI)
				return;
			Vector3 vPos = camUI.ViewportToWorldPoint(camMain.WorldToViewportPoint(target.position));
			vPos.z = uiWidgetRect.transform.position.z;
			uiWidgetRect.transform.position = vPos;
		}
		uiWidgetRect.transform.localPosition += localPos;
	}
}

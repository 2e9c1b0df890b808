using System;
using UnityEngine;

/// <summary>
/// Touch pad of the match HUD: the move pad, or a skill button that can be dragged to aim. NGUI's
/// press and drag give dir (within the unit circle of maxDistanceDir pixels) and posRate (the
/// same on the ground, for aimed positions). A skill button's press and release go on to
/// SAUIPlayInput.
/// </summary>
public class SAUIPlayDPad : MonoBehaviour
{
	public enum E_TYPE
	{
		Absolute,	// 위치 지정 (끈 길이 = 거리)
		Rotate,		// 방향만

		Total
	}

	public E_TYPE type = E_TYPE.Rotate;
	public float maxDistanceDir = 60f;
	/// <summary> Dragging farther than this (0 = never) cancels the press. </summary>
	public float cancelDistance = 0f;
	public Transform tmThumb;
	public GameObject goDir;

	private Vector2 m_vDrag = Vector2.zero;
	private bool m_IsPressed = false;
	private bool m_IsShowDir = false;
	private bool m_IsEnabled = true;

	public Vector2 dir { get; set; }
	public Vector3 posRate { get; set; }
	public Action callbackCancel { get; set; }

	public bool isPressed
	{
		set
		{
			m_IsPressed = value;
			goDir.SetActive(m_IsPressed && m_IsShowDir);
		}
	}

	public bool isShowDir
	{
		set
		{
			m_IsShowDir = value;
			goDir.SetActive(m_IsPressed && m_IsShowDir);
		}
	}

	public bool isEnabled
	{
		set { m_IsEnabled = value; }
	}

	public void Reset()
	{
		m_vDrag = Vector2.zero;
		dir = Vector2.zero;
		posRate = Vector3.zero;
		tmThumb.localPosition = Vector3.zero;
	}

	public void OnPress(bool isPress)
	{
		if (isPress == m_IsPressed)
			return;

		isPressed = isPress;
		Reset();

		SAUIPlayInput uiInput = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>();
		if (this == uiInput.uiPlayDPadDir)
			return;

		if (isPress)
			uiInput.OnPressSkill(transform);
		else
			uiInput.OnUnpressSkill(transform);
	}

	void OnDrag(Vector2 delta)
	{
		if (!m_IsPressed || !m_IsEnabled)
			return;

		m_vDrag += delta;
		if (0f < cancelDistance && cancelDistance <= m_vDrag.magnitude)
		{
			Action callback = callbackCancel;
			isPressed = false;
			Reset();
			if (null != callback)
				callback();
			return;
		}

		Vector2 vDrag = Vector2.ClampMagnitude(m_vDrag, maxDistanceDir);
		tmThumb.localPosition = new Vector3(vDrag.x, vDrag.y, 0f);

		// Rotate keeps only the direction; Absolute keeps the length as the distance.
		Vector2 vDir = 0f < maxDistanceDir ? vDrag / maxDistanceDir : Vector2.zero;
		if (E_TYPE.Rotate == type && 0.0001f < vDir.sqrMagnitude)
			vDir.Normalize();
		dir = vDir;

		if (E_TYPE.Absolute == type && null != SACamera.Inst)
			posRate = SACamera.Inst.xAxis * vDir.x + SACamera.Inst.yAxis * vDir.y;
		else
			posRate = Vector3.zero;
	}
}

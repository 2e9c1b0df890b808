// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, SpringPosition, AnimationOrTween): they run over their duration on the frame loop, then disable themselves and call onFinished.
using System.Collections.Generic;
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool m_started;
	float m_startTime;
	float m_factor;
	float m_sign = 1f;

	public AnimationOrTween.Direction direction { get { return m_sign < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

	static float Now(bool unscaled) { return unscaled ? Time.unscaledTime : Time.time; }

	protected virtual void Update()
	{
		float now = Now(ignoreTimeScale);
		if (!m_started)
		{
			m_started = true;
			m_startTime = now + delay;
		}
		if (now < m_startTime) return;
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		m_factor += duration > 0f ? m_sign * delta / duration : m_sign;

		if (style == Style.Loop)
		{
			if (m_factor > 1f) m_factor -= Mathf.Floor(m_factor);
			else if (m_factor < 0f) m_factor -= Mathf.Floor(m_factor);
		}
		else if (style == Style.PingPong)
		{
			if (m_factor > 1f) { m_factor = 2f - m_factor; m_sign = -m_sign; }
			else if (m_factor < 0f) { m_factor = -m_factor; m_sign = -m_sign; }
			m_factor = Mathf.Clamp01(m_factor);
		}

		if (style == Style.Once && (m_sign > 0f ? m_factor >= 1f : m_factor <= 0f))
		{
			m_factor = Mathf.Clamp01(m_factor);
			Sample(m_factor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(m_factor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		float v = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
			case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
		}
		// The curve is used only when one with keys is set, and none is by default, while NGUI
		// always runs the factor through its curve, which has a non-null default.
		if (animationCurve != null && animationCurve.length > 0) v = animationCurve.Evaluate(v);
		OnUpdate(v, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }
	void Play(bool forward)
	{
		m_sign = forward ? 1f : -1f;
		if (!enabled)
		{
			m_started = false;
			enabled = true;
		}
	}

	public void Toggle()
	{
		m_sign = m_factor > 0f ? -m_sign : 1f;
		enabled = true;
	}

	public void ResetToBeginning()
	{
		m_started = false;
		m_factor = m_sign < 0f ? 1f : 0f;
		Sample(m_factor, false);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float m_alpha = 1f;

	UIRect target { get { return GetComponent<UIRect>() ?? GetComponentInChildren<UIRect>(); } }

	public float value
	{
		get { UIRect r = target; return r != null ? r.alpha : m_alpha; }
		set { m_alpha = value; UIRect r = target; if (r != null) r.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

}

/// <summary> Springs its object's position toward target each frame, then disables itself there. </summary>
public class SpringPosition : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;

	Vector3 position
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Vector3 p = Vector3.Lerp(position, target, 1f - Mathf.Exp(-strength * delta));
		if ((p - target).sqrMagnitude < 0.01f)
		{
			position = target;
			enabled = false;
		}
		else position = p;
	}

}

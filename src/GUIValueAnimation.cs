/*
 * Animates a displayed number from its current value to a target over duration, shaped by
 * animationCurve, and writes it to a label, a progress bar or both each frame. Setting target
 * restarts the coroutine while enabled. OnEnable starts it only when value and target differ, and
 * the coroutine disables the component when it finishes, so a target set while disabled waits for
 * the next enable. Setting value jumps at once without animating.
 */
using UnityEngine;
using System;
using System.Collections;



public class GUIValueAnimation : MonoBehaviour
{
    public enum E_TYPE
    {
        Number,
        Time,
        Percent,

        Total,
    }

    public AnimationCurve       animationCurve;
    public UILabel              uiLabelValue;
    public UIProgressBar        uiProgressValue;
    public float startDelay;
    public float duration;
    public E_TYPE type;

    public bool unscaleTime = true;

    public string stringFormat = string.Empty; // e.g. "Total {0}" - Unity3D UpdateLabel will format the value to the label text as "Total 2000"

    private float m_fValue = 0f;
    private float m_fTarget = 0f;
    private float m_fProgressBarTotal = 0f;

    public Action<float>        callbackChanged {get;set;}

    /// <summary>
    /// In progress-bar mode, these are subtracted from the value for the bar and for the label.
    /// </summary>
    public float progressBarStart {get;set;}
    public float valueStart {get;set;}
    public float progressBarTotal {
        get {
            return this.m_fProgressBarTotal;
        }
        // Setting the total resets progressBarStart, so set the start after the total.
        set {
            this.m_fProgressBarTotal = value;
            this.progressBarStart = 0f;
        }
    }
    public float value {
        // Jumps straight to the value with no animation and clears valueStart.
        set {
            m_fValue = value;
            m_fTarget = value;

            valueStart = 0f;
        }
    }
    public float target
    {
        get { return m_fTarget; }
        set
        {
            m_fTarget = value;
            // When disabled, the change waits for the next OnEnable.
            if (base.enabled)
            {
                OnEnable();
            }
        }
    }

    private void OnEnable()
    {
        if (m_fValue != m_fTarget)
        {
            base.StopAllCoroutines();
            base.StartCoroutine(OnPlay());
        }
    }

	private void OnDisable()
	{
		base.StopAllCoroutines();
	}

    private IEnumerator OnPlay()
    {
        float fTime = 0f;
        float fBegin = m_fValue;

        _UpdateLabel();

        if (0f < startDelay)
        {
            yield return StartCoroutine(GUIManager.OnDelay(this.startDelay));
        }

        float t;

        while (true)
        {
            // t runs from 0 to 1 over duration, then passes through the curve; the loop ends on
            // the frame the curved t reaches 1. Elapsed time is the chosen delta times
            // GUIManager.TIME_SCALE.
            t = Mathf.Clamp01(fTime / duration);

            if( null != animationCurve )
                t = animationCurve.Evaluate(t);

            m_fValue = Mathf.Lerp(fBegin, m_fTarget, t);

            fTime += ((unscaleTime) ? Time.unscaledDeltaTime : Time.deltaTime) * GUIManager.TIME_SCALE;

            _UpdateLabel();

            if (callbackChanged != null)
                callbackChanged(m_fValue);

            if (1f <= t)
            {
                break;
            }
            yield return null;
        }

        // Snaps to the exact target and disables the component.
        m_fValue = m_fTarget;
        this.enabled = false;
    }

    private void _UpdateLabel()
    {
        string format = string.Empty;

        // Progress-bar mode, e.g. value 150, both starts 0 and total 200 show "150/200" with the
        // bar at 0.75. Here stringFormat receives the value and the total as {0} and {1}.
        if (null != uiProgressValue && 0f < progressBarTotal)
        {
            if (null != uiLabelValue)
            {
                if (!string.IsNullOrEmpty(this.stringFormat))
                {
                    this.uiLabelValue.text = string.Format(this.stringFormat, m_fValue - this.valueStart, this.progressBarTotal);
                }
                else
                {
                    this.uiLabelValue.text = string.Format("{0:F0}/{1:F0}", m_fValue - this.valueStart, this.progressBarTotal);
                }
            }

            this.uiProgressValue.value = Mathf.Clamp01((m_fValue - this.progressBarStart) / this.progressBarTotal);
        }
        else
        {
            switch (type)
            {
                case E_TYPE.Number:
                    {
                        format = "N0";
                    }
                    break;

                // Returns early, so stringFormat is not applied to time text; the value is rounded
                // up to a whole number before formatting.
                case E_TYPE.Time:
                    {
						if( null != uiLabelValue)
							uiLabelValue.text = GUIManager.TimeToString( Mathf.CeilToInt(m_fValue) );
                    }
                    return;

                case E_TYPE.Percent:
                    {
                        // Shows two decimals only when the fraction is at least 0.01: 12.5 prints
                        // 12.50, while 12.004 prints 12.
                        if (0.01f <= m_fValue - (int)m_fValue)
                        {
                            format = "F2";
                        }
                        else
                        {
                            format = "N0";
                        }
                    }
                    break;
            }

            if (null != uiLabelValue)
            {
                // stringFormat receives the already formatted number as {0}.
                if (!string.IsNullOrEmpty(this.stringFormat))
                {
                    uiLabelValue.text = string.Format(this.stringFormat, m_fValue.ToString(format));
                }
                else
                {
                    uiLabelValue.text = m_fValue.ToString(format);
                }
            }
        }
    }
}

/*
 * One message line: SetText recolors, activates and restarts the show tweens while rearming the
 * fade tween disabled; OnEndTweenShow plays the fade and OnEndTweenClose hides the object.
 */
using UnityEngine;

public class SAUIPlayMessageItem : MonoBehaviour
{
	public TweenAlpha tweenAlpha;
	public UITweener[] tweenActive;
	public UILabel uiLabelMessage;

	private float m_fTweenAlphaDelay;

	private void Awake()
	{
		// Keeps the configured fade delay so SetText can restore it after CloseDoor zeroes it.
		m_fTweenAlphaDelay = tweenAlpha.delay;
		uiLabelMessage.text = string.Empty;
	}

	public void SetText(string message, Color color)
	{
		uiLabelMessage.color = color;
		uiLabelMessage.text = message;

		gameObject.SetActive(true);

		for (int i = 0; i < tweenActive.Length; i++)
		{
			tweenActive[i].ResetToBeginning();
			tweenActive[i].PlayForward();
		}

		tweenAlpha.delay = m_fTweenAlphaDelay;
		tweenAlpha.ResetToBeginning();
		tweenAlpha.enabled = false;
	}

	public void OnEndTweenShow()
	{
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
	}

	public void OnEndTweenClose()
	{
		gameObject.SetActive(false);
	}
}

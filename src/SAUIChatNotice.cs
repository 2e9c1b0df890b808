/*
 * Shows one chat notice at a time with a slide and fade. SetText is ignored while m_IsEnabled is
 * false. The end of the forward position tween schedules OnEndMessage after duration seconds, and
 * the end of the reverse tween hides the message and accepts SetText again.
 */
using UnityEngine;

public class SAUIChatNotice : GUIBase
{
  public UILabel uiLabelMessage;
  public TweenAlpha tweenAlpha;
  public TweenPosition tweenPosition;
  public GUILinkLabelOnClick uiLinkLabelOnClick;
  public GameObject goMessage;

  public float duration = 3f;

  static System.Action<GUILinkLabelOnClick, string> sm;


  bool m_IsEnabled = true;
  public override void Awake()
  {
    base.Awake();
    uiLinkLabelOnClick.callback = SAUILobbyChat.OnLinkOnClick;
    tweenAlpha.PlayReverse();
    tweenAlpha.ResetToBeginning();
    tweenPosition.PlayReverse();
    tweenPosition.ResetToBeginning();
    goMessage.SetActive(false);
  }

  public void SetText(string msg)
  {
    if (!m_IsEnabled)
    {
      return;
    }
    Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
    uiLabelMessage.text = msg;     
    goMessage.SetActive(true);
    tweenAlpha.PlayForward();
    tweenAlpha.ResetToBeginning();
    tweenPosition.PlayForward();
    tweenPosition.ResetToBeginning();
    m_IsEnabled = false;
  }

  public void OnEndTweenPosition()
  {
    // The alpha tween's direction tells whether this end finished the show leg or the hide leg.
    if(tweenAlpha.direction == AnimationOrTween.Direction.Forward)
    {
      Invoke("OnEndMessage", duration);
    }
    else
    {
      goMessage.SetActive(false);
      m_IsEnabled = true;
    }    
  }

  void OnEndMessage()
  {
    tweenAlpha.PlayReverse();
    tweenPosition.PlayReverse();
  }
}

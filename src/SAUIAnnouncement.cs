/*
 * Scrolls queued announcement strings one at a time across a background strip on the top UI layer.
 * EnqueueMessage adds text and starts playback only when nothing is playing. When a position tween
 * ends, OnEndTweenPosition calls _PlayTraversalQueue, which dequeues the next string, or clears
 * the playing flag and fades the background out if the queue is empty. The queue and m_IsPlaying
 * are the shared state, and the static Flush clears both through the instance registered in Awake.
 * Screen-fade callbacks hide the strip while a popup opens and show it again on close only if
 * playback is still running.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIAnnouncement : GUIBase
{
  public GameObject goText;
  public Transform tmAnchor;
  public UILabel uiLabelText;
  public UISprite uiSpriteBg;
  public TweenPosition tweenPosition;
  public TweenAlpha tweenAlphaBg;
  private bool m_IsPlaying = false;
  private float m_fHalfSpriteWidth;

  /// <summary>
  /// True lifts the text 32 units; z stays at -100 either way.
  /// </summary>
  public bool InGame { set { goText.transform.localPosition = (value) ? new Vector3(0f, 32f, -100f) : new Vector3(0f, 0f, -100f); } }

  Queue<string> m_queueNotice = new Queue<string>();

  #region singleton
  /// <summary>
  /// Holds whichever instance ran Awake last; Flush does nothing until one has.
  /// </summary>
  static SAUIAnnouncement internalLocater = null;

  public static void Flush()
  {
    if(null != internalLocater)
    { 
      internalLocater._Flush();
    }
  }
  #endregion
  #region override
  public override void Awake()
  {
    base.Awake();

    internalLocater = this;

    GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().callbackFadeIn = OnPopupCloseCB;
    GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().callbackFadeOut = OnPopupOpenCB;

    // Cached once here, so later width changes to the background sprite do not move the scroll
    // start and end points.
    m_fHalfSpriteWidth = uiSpriteBg.width / 2f;

    this.tmCache.parent = GSingletonMono<SAUIManager>.Inst.tmTop;    
    GLayer.SetLayer(this.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER.UITop]);

    _FitPosition();

    // The anchor height is recomputed whenever the fit manager reports a resize.
    GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
  }
  #endregion
  #region public
  public void EnqueueMessage(string msg)
  {
    Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

    m_queueNotice.Enqueue(msg);
    // Only the first message of a run starts the chain; later messages wait in the queue until
    // OnEndTweenPosition pulls them.
    if (!m_IsPlaying)
    {
      Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
      m_IsPlaying = true;
      _PlayTraversalQueue();
    }
  }
  #endregion
  #region private
  /// <summary>
  /// Resets both tweens to their start but does not hide the panel.
  /// </summary>
  void _Flush() {

    m_queueNotice.Clear();

    m_IsPlaying = false;
    tweenAlphaBg.ResetToBeginning();
    tweenPosition.ResetToBeginning();
  }
  void _FitPosition()
  {
    // Anchor y is chosen per screen ratio, and any unlisted ratio falls back to 356.
    switch (SAUIFitManager.ratio)
    {
      case SAUIFitManager.E_RATIO._16x10:        
        tmAnchor.localPosition = new Vector3(0f, 405f, 0f);
        break;
      case SAUIFitManager.E_RATIO._18x9:
        tmAnchor.localPosition = new Vector3(0f, 360f, 0f);
        break;
      case SAUIFitManager.E_RATIO._4x3:        
        tmAnchor.localPosition = new Vector3(0f, 480f, 0f);
        break;
      case SAUIFitManager.E_RATIO._IPhoneX:        
        tmAnchor.localPosition = new Vector3(0f, 360f, 0f);
        break;
      default:        
        tmAnchor.localPosition = new Vector3(0f, 356f, 0f);
        break;
    }
  }
  #region tween event
  void OnPopupOpenCB()
  {
    Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
  }
  void OnPopupCloseCB()
  {
    if (m_IsPlaying)
    {
      Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
    }
  }
  public void OnEndTweenAlpha()
  {
    // A fade that ends during playback leaves the panel shown; only the reverse fade at the end of
    // a run hides it.
    if(!m_IsPlaying)
    {
      Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }
  }
  public void OnEndTweenPosition()
  {
    _PlayTraversalQueue();
  }
  #endregion
  void _PlayTraversalQueue()
  {
    if(0 < m_queueNotice.Count)
    {
      // A configured speed below 1 is treated as 1, so the duration never exceeds width times 0.1.
      float fSpeed = Mathf.Max(SAConfig.ANNOUNCEMENT_SPEED, 1f);
      uiLabelText.text = m_queueNotice.Dequeue();
      // Each message starts one label width beyond the right half-width and ends at the left
      // half-width.
      tweenPosition.from = new Vector3(m_fHalfSpriteWidth + uiLabelText.width, -111f, 0f);
      tweenPosition.to = new Vector3(-m_fHalfSpriteWidth, -111f, 0f);
      // Example: sprite width 800, label width 300, speed 2 gives 800 * 0.1 * 0.5 = 40 seconds.
      tweenPosition.duration = Mathf.Max(uiSpriteBg.width, uiLabelText.width) * 0.1f * (1f / fSpeed);
      tweenPosition.ResetToBeginning();
      tweenPosition.PlayForward();
      tweenAlphaBg.PlayForward();
    }
    else
    { 
      // With the queue empty, the run ends and the reverse fade triggers OnEndTweenAlpha, which
      // hides the panel.
      m_IsPlaying = false;
      tweenAlphaBg.PlayReverse();
    }
  }
  #endregion
}

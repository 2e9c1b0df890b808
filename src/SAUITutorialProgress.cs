/*
 * Tutorial progress label that fades in when play is set to true, fades out when it is set to
 * false, and hides once the reverse fade ends.
 */
using UnityEngine;

public class SAUITutorialProgress : GUIBase 
{
    public UILabel uiLabelText;
    public TweenAlpha tweenAlpha;

    public string format { get; set; }
    public bool play
    {
        set
        {
            if (value)
            {
                if (isShow == false)
                {
                    Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
                }

                tweenAlpha.PlayForward();
            }
            else
            {
                tweenAlpha.PlayReverse();
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    public void OnChangeCB(SATutorialManager.S_Data data)
    {
        if (!string.IsNullOrEmpty(format))
        {
            // Caps progress at the total: value 5 with count 3 shows 3 and 3. With no format set,
            // the label is left unchanged.
            uiLabelText.text = string.Format(Localization.Get(format), Mathf.Min(data.value, data.count), data.count);
        }
    }

    public void OnEndTweenAlpha()
    {
        if (tweenAlpha.direction == AnimationOrTween.Direction.Reverse)
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }
}

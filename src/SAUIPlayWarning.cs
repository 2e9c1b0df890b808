/*
 * Flashes a full-screen warning overlay while the local player's health is below a quarter, fading
 * it in and out with an alpha tween.
 */
using UnityEngine;

public class SAUIPlayWarning : GUIBase
{
    public TweenAlpha tweenAlpha;

    public UISprite uiSpriteWarningBg;
    public int nSidePad = 2;

    public override void Awake()
    {
        base.Awake();

        _ResizeSprite();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // Each show starts with the overlay hidden and the tween rewound.
            tweenAlpha.ResetToBeginning();
            tweenAlpha.gameObject.SetActive(false);
        }

        return true;
    }

    void Update()
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            return;

        // A dead player fades the overlay out; a living one below 25% health, e.g. 20 of 100
        // (0.2), fades it in if it is hidden.
        if(0 >= GSingletonMono<SAPlayManager>.Inst.myPlayer.hp)
        {
            tweenAlpha.PlayReverse();
        }
        else
        {
            float fHP = (float)GSingletonMono<SAPlayManager>.Inst.myPlayer.hp / GSingletonMono<SAPlayManager>.Inst.myPlayer.maxHP;
            
			if(0.25f > fHP)
			{
				if(false == tweenAlpha.gameObject.activeSelf)
				{
					tweenAlpha.gameObject.SetActive(true);
					tweenAlpha.PlayForward();
				}
			}
			else 
			{
				// At or above 25% only a visible overlay is faded out.
				if(true == tweenAlpha.gameObject.activeSelf)
					tweenAlpha.PlayReverse();
			}
		}
	}

	/// <summary>
	/// After a reverse fade completes, the overlay is deactivated, so the next drop below 25%
	/// activates it and plays it forward again.
	/// </summary>
	public void OnEndTweenAlpha()
	{
		if (AnimationOrTween.Direction.Reverse == tweenAlpha.direction)
            tweenAlpha.gameObject.SetActive(false);
	}

	private void _ResizeSprite()
    {
        // Sized like the vision background: screen width in UI units plus nSidePad, and the root's
        // active height plus nSidePad.
        uiSpriteWarningBg.width = (int)(Screen.width * UIRoot.list[0].pixelSizeAdjustment) + nSidePad;
        uiSpriteWarningBg.height = (UIRoot.list[0].activeHeight) + nSidePad;
    }
}

/*
 * Shows a vision effect that follows the local player, either playing it forward or in reverse,
 * and hides itself once a reverse play ends. Awake sets up the guide rect and sizes the background
 * to fill the screen.
 */
using UnityEngine;

public class SAUIPlayVision : GUIBase
{
    public  GUIGuideRect    uiGuideRect;

    public  UISprite        uiSpriteVisionBg;
    public  int             nSidePad = 2;

    public override void Awake()
    {
        base.Awake();

        uiGuideRect.isUI        = false;
        uiGuideRect.localPos    = new Vector3(0f, 0f, 0f);
        uiGuideRect.RECT_SIZE   = 500f;
        // Registering the end callback here lets OnEndGuidRectCB hide the panel after a reverse
        // play.
        uiGuideRect.callbackEnd = OnEndGuidRectCB;

        _ResizeUISprite();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
           uiGuideRect.target       = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache;

        return true;
    }

    public void PlayForward()
    {
        uiGuideRect.dir = GUIGuideRect.E_DIR.Forward;
        Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }

    public void PlayReserve()
    {
        uiGuideRect.dir = GUIGuideRect.E_DIR.Reverse;
        Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    }

    private void _ResizeUISprite()
    {
        // Screen pixels times pixelSizeAdjustment gives the width in UI units; nSidePad adds a
        // small margin to both width and height.
        uiSpriteVisionBg.width  = (int)(Screen.width * UIRoot.list[0].pixelSizeAdjustment) + nSidePad;
        uiSpriteVisionBg.height = (UIRoot.list[0].activeHeight) + nSidePad;
    }
    

    private void OnEndGuidRectCB(GUIGuideRect.E_DIR dir)
    {
        if(GUIGuideRect.E_DIR.Reverse == dir)
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }
}

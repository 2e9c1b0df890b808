/*
 * Tutorial backdrop whose button is hidden while the tutorial indicator is shown with a pressed
 * target registered. Otherwise the button is re-enabled and registered with
 * UICamera.SetCheckPressed; hiding the backdrop resets that check.
 */
using UnityEngine;

public class SAUITutorialClickBG : GUIBase
{
    public GameObject goButton;

    public override void Awake()
    {
        base.Awake();

        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            goButton.SetActive(true);
        }
        else
        {
            UICamera.ResetCheckPressed();
        }

        return true;
    }

    private void Update()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().isShow &&
            GSingletonMono<GUIManager>.Inst.Get<SAUITutorialIndicator>().isCheckPressed)
        {
            goButton.SetActive(false);
        }
        else if (goButton.activeSelf == false)
        {
            goButton.SetActive(true);
            // Registers the button only on the frame it is turned back on, not every frame.
            UICamera.SetCheckPressed(goButton);
        }
    }

    public void OnClickBG()
    {
        SAActon.Log(SAActon.E_TYPE.Clicked);
    }
}

/*
 * Shows a text message in a scrollable popup that the OK button closes. Log and OnErrorCB behave
 * identically: each resets the scroll, sets the text and opens the popup.
 */
using UnityEngine;

public class SAUIDebugLog : GUIBase
{
    public UILabel uiLabelLog;
    public UIScrollView uiScrollView;

	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

        // Once shown, the popup is moved under SAUIManager's tmTop transform.
        if (isShow)
            this.parent = GSingletonMono<SAUIManager>.Inst.tmTop;

        return true;
    }

    public void OnClickOK()
    {
        Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Default);
    }

    public void Log(string log)
    {
        uiScrollView.ResetPosition();
        uiLabelLog.text = log;
        Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Default);
    }

    public void OnErrorCB(string log)
    {
        uiScrollView.ResetPosition();
        uiLabelLog.text = log;
        Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Default);
    }
}

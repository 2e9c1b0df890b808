/// <summary>
/// Modal message with an OK button or Yes/No buttons. A button closes the box, then calls its
/// callback; the callbacks are cleared whenever the box closes.
/// </summary>
public class SAUIMessageBox : GUIBase
{
	public enum E_BUTTON_TYPE
	{
		OK,
		YesNo,
	}

	public UILabel uiLabelTitle;
	public UILabel uiLabelDesc;
	public UnityEngine.GameObject goOK;
	public UnityEngine.GameObject goYesNo;

	public System.Action callbackYes { get; set; }
	public System.Action callbackNo { get; set; }

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
		GSingletonMono<SAUIManager>.Inst.Show<SAUIMessageBox>(this, IsShow, ePopup, true);

		if (!IsShow)
		{
			callbackYes = null;
			callbackNo = null;
		}
		return true;
	}

	public void SetText(string title, string desc, E_BUTTON_TYPE type)
	{
		uiLabelTitle.text = title;
		uiLabelDesc.text = desc;
		goOK.SetActive(E_BUTTON_TYPE.OK == type);
		goYesNo.SetActive(E_BUTTON_TYPE.YesNo == type);

		Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
	}

	public void OnClickOK()
	{
		_Answer(callbackYes);
	}

	public void OnClickYes()
	{
		_Answer(callbackYes);
	}

	public void OnClickNo()
	{
		_Answer(callbackNo);
	}

	private void _Answer(System.Action callback)
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		if (null != callback)
			callback();
	}
}

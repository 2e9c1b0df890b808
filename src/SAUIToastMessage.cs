/// <summary>
/// Short message at the top of the screen that hides itself after duration seconds. A message
/// that is a localization key is shown localized.
/// </summary>
public class SAUIToastMessage : GUIBase
{
	public UILabel uiLabelMessage;
	public float duration = 2f;

	public override void Awake()
	{
		base.Awake();

		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}

	public void Show(string text)
	{
		// NGUI gives the key back when it has no entry, so plain text passes through.
		uiLabelMessage.text = Localization.Get(text);
		Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		// A new message restarts the time.
		CancelInvoke("_OnInvokeHide");
		Invoke("_OnInvokeHide", duration);
	}

	public void Show(string formatID, string arg)
	{
		Show(string.Format(Localization.Get(formatID), arg));
	}

	private void _OnInvokeHide()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}
}

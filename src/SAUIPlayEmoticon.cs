using UnityEngine;

/// <summary>
/// Emoticon bubble over a player: an icon, or a text line for team messages. It stays up for
/// duration seconds after each show.
/// </summary>
public class SAUIPlayEmoticon : GUIBase
{
	public GUIWorldToScreen uiWorldToScreen;
	public UISprite uiSpriteIcon;
	public UILabel uiLabelText;
	public float duration = 2f;

	/// <summary> Shows the icon when text is null or empty, else the localized text. </summary>
	public void Show(bool IsShow, string text, string icon)
	{
		CancelInvoke("_OnInvokeHide");
		if (!IsShow)
		{
			visible = false;
			return;
		}

		bool IsText = !string.IsNullOrEmpty(text);
		uiLabelText.gameObject.SetActive(IsText);
		uiSpriteIcon.gameObject.SetActive(!IsText);
		if (IsText)
			uiLabelText.text = Localization.Get(text);
		else
			uiSpriteIcon.spriteName = icon;

		visible = true;
		Invoke("_OnInvokeHide", duration);
	}

	private void _OnInvokeHide()
	{
		visible = false;
	}
}

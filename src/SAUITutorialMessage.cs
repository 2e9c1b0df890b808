/*
 * Shows a tutorial message with localized text and an optional icon loaded from Resources; empty
 * text hides it, and an empty texture path keeps the previous icon.
 */
using UnityEngine;

public class SAUITutorialMessage : GUIBase 
{
    public UILabel uiLabelText;
    public UITexture uiTextureIcon;

    public override void Awake()
    {
        base.Awake();

        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
    }

    public void SetText(string texture, string text)
    {
        if (!string.IsNullOrEmpty(text))
        {
            if (!string.IsNullOrEmpty(texture))
                uiTextureIcon.mainTexture = Resources.Load<Texture>(texture);
            uiLabelText.text = Localization.Get(text);

            Show(true, E_POPUP_TYPE.Fixed);
        }
        else
        {
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }
}

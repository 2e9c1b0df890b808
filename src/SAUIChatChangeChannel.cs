/*
 * Popup for choosing a chat channel number. Show fills the input and label with the current
 * channel index from the websocket manager. OnClickChangeChannel parses the label, resets negative
 * numbers to 1, sends a change request only when the channel differs, and then closes.
 */
using UnityEngine;

public class SAUIChatChangeChannel : GUIBase
{
  public UIInput uiInputChannel;
  public UILabel uiLabelNowChannel;
  public UILabel uiLabelInput;

  public override void Awake()
  {
    base.Awake();
  }

  public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
  {
    if (!base.Show(IsShow, ePopup, eType))
    {
      return false;
    }

    GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

    GSingletonMono<SAUIManager>.Inst.Show<SAUIChatChangeChannel>(this, IsShow, ePopup, true);
    // The fields are reset to the current channel on both show and hide.
    uiInputChannel.value = uiLabelInput.text = GSingletonMono<SAWebSocketManager>.Inst.channelIndex.ToString();
    if (IsShow)
    {
      uiLabelNowChannel.text = string.Format(Localization.Get("TEXT_CHAT_NOW_CHANNEL"), GSingletonMono<SAWebSocketManager>.Inst.channelIndex);
    }

    GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

    return true;
  }

  public void OnClickChangeChannel()
  {
    // Without both a user ID and a session key, the click does nothing and the popup stays open.
    if(string.IsNullOrEmpty(SAWeb.UID) || string.IsNullOrEmpty(SAWeb.SESSION_KEY))
    {
      return;
    }

    int nSelectedChannel = GValueParse.IntParse(uiLabelInput.text);
    // A negative result shows a toast, puts 1 in the field and keeps the popup open; zero passes
    // this check.
    if(0 > nSelectedChannel)
    {
      GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_CHAT_CHANNEL_ERROR"));
      nSelectedChannel = 1;
      uiInputChannel.value = uiLabelInput.text = nSelectedChannel.ToString();
      return;
    }

    // If the channel is unchanged, no request is sent, but the popup still closes.
    if (GSingletonMono<SAWebSocketManager>.Inst.channelIndex != nSelectedChannel)
    {    
      GSingletonMono<SAWebSocketManager>.Inst.SendChangedChannel(nSelectedChannel);    
    }

    Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

    GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0f, false, 1f, 100f, 1f);
  }

  public void OnClickClose()
  {
    Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

    GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false, null, true, 0f, false, 1f, 100f, 1f);
  }
}  

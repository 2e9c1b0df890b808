/*
 * Nickname entry popup. OnClickOk checks the text locally in order: length, empty, filter
 * validity, then bad words. Only after all checks pass does it show the wait indicator and send a
 * nickname update request. The response callback hides the wait indicator, stores the server's
 * nickname on success, logs the action and closes the popup.
 */
using UnityEngine;
using BestHTTP;

public class SAUIInputNickname : GUIBase {
  public UIInput uiInputNickname;
  public int maxNickLength = 8;

  public override void Awake() {
    base.Awake();
    // The input limit matches the length check in OnClickOk.
    uiInputNickname.characterLimit = maxNickLength;
  }

  public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide) {
    if (!base.Show(IsShow, ePopup, eType)) {
      return false;
    }

    GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

    GSingletonMono<SAUIManager>.Inst.Show<SAUIInputNickname>(this, IsShow, ePopup, true);
    if (IsShow) {
      uiInputNickname.value = string.Empty;
    }

    return true;
  }

  public void OnClickOk() {

    string sText = uiInputNickname.value;
    if (maxNickLength < sText.Length) {
      GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_INPUT_NICKNAME_NOT_USE"));
      return;
    }

    if(string.IsNullOrEmpty(sText)) {
      GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_INPUT_NICKNAME_EMPTY"));
      return;
    }

    // An invalid format clears the field; a bad word keeps the text and shows a message box
    // instead of a toast.
    if (!SAWordFilter.IsValidNickname(sText)) {
      GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_INPUT_NICKNAME_NOT_USE"));
      uiInputNickname.value = string.Empty;
      return;
    }

    if (SAWordFilter.HasBadWord(sText)) {
      GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_INPUT_NICKNAME_NOT_USE"), SAUIMessageBox.E_BUTTON_TYPE.OK);
      return;
    }

    GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
    SAWeb.Request<NetBase.NickUpdate.Req>(OnWebResponseNickUpdateCB, new NetBase.NickUpdate.Req(sText));
  }

  void OnWebResponseNickUpdateCB(HTTPRequest req, HTTPResponse resp) {
    GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

    NetBase.NickUpdate.Ack ack = null;
    switch (SAWeb.Response<NetBase.NickUpdate.Ack>(req, resp, out ack)) {
      // Stores the nickname returned by the server, not the typed text.
      case SAWeb.E_RESPONSE.Success: {

          GSingletonMono<SAUserManager>.Inst.nickName = ack.Nick;
          SAActon.Log(SAActon.E_TYPE.NicknameInput, 0, 1);
          Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
        break;
      // A local result logs and closes like a success but leaves nickName unchanged.
      case SAWeb.E_RESPONSE.Local: {
          SAActon.Log(SAActon.E_TYPE.NicknameInput, 0, 1);
          Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
        break;

      // A server rejection keeps the popup open so the user can try another name.
      case SAWeb.E_RESPONSE.Server: {
          GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(string.Empty, Localization.Get("TEXT_INPUT_NICKNAME_NOT_USE"), SAUIMessageBox.E_BUTTON_TYPE.OK);
        }
        break;
      // Web and Json failures disconnect using the request URI, and the popup stays as it is.
      case SAWeb.E_RESPONSE.Web:
      case SAWeb.E_RESPONSE.Json:
        SAWeb.Disconnect(req.Uri.ToString());
        break;
    }
  }
}

/*
 * Sends requests to the web server as AES-encrypted JSON and turns the encrypted replies into
 * typed ack objects, classing each outcome as an E_RESPONSE value. Request stamps the shared
 * SESSION_KEY and UID on the request, serializes it and hands it to _Request, which encrypts the
 * text and posts it with the caller's callback. Callbacks pass the HTTP pair to Response, which
 * resends a failed request while its RedirectCount is above zero, then decrypts, deserializes and
 * checks the ack's Err field. OnWebResponseCB sends Server, Web and Json outcomes to Disconnect,
 * which tears down network state once and shows a dialog whose retry button returns the player to
 * the login scene.
 */
using System;
using UnityEngine;
using BestHTTP;
using Newtonsoft.Json;
using System.Text;
using VoxelBusters.NativePlugins;
using NetBase;
using UnityEngine.SceneManagement;

public class SAWeb
{
  /// <summary>
  /// Outcome of Response. Redirects means the same request was sent again, so its callback will
  /// fire once more.
  /// </summary>
  public enum E_RESPONSE
  {
    Success,
    Server,       // 서버에러
    Local,        // 로컬에러
    Web,          // 웹에러
    Json,         // Json 역직렬화에러
    Redirects,    // 재시도
    Total,
  }

  public static string SESSION_KEY = string.Empty;
  public static string UID = string.Empty;
  public static string WS_IP = string.Empty;
  public const string KEY = "REPLACE_WITH_32_CHAR_AES_KEY____";
  public static NetBase.Config CONFIG;
  /// <summary>
  /// Set to Time.frameCount when Disconnect runs and zeroed by the retry button.
  /// </summary>
  public static int DISCONNECT_FRAME_COUNT = 0;
  /// <summary>
  /// Makes Disconnect run its teardown only once, until the retry button clears it.
  /// </summary>
  public static bool DISCONNECT = false;

  public static string DISCONNECT_LOG = string.Empty;

  public static void Request<T>(OnRequestFinishedDelegate callback, T req) where T : ReqBase
  {
    // With no server URL the callback runs at once with both arguments null, which Response
    // reports as Local.
    if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
    {
      callback(null, null);
      return;
    }

    // Set before serialization so both values travel inside the encrypted body.
    req.SessionKey = SESSION_KEY;
    req.Uid = UID;
    
    try
    {
      _Request(callback, req.GetURL(), JsonConvert.SerializeObject(req));
    }
    catch(Exception) {}

    req = null;
  }

  private static void _Request(OnRequestFinishedDelegate callback, string url, string json)
  {
    try
		{
      string AES = GCrypt.AES_encrypt(json, KEY);
		  HTTPRequest request = new HTTPRequest(new Uri(SAConfig.WEB_SERVER_URL + url), HTTPMethods.Post, callback);
      request.AddHeader("Origin", "taltevik");
      request.RawData = Encoding.UTF8.GetBytes(AES);
      // Response uses this count as a budget of resends: with 3, a failing request is sent up to
      // four times in all before Web is returned.
      request.RedirectCount = 3;
		  request.Send();
		}
		catch(Exception) {}
  }

  public static void OnWebResponseCB(HTTPRequest req, HTTPResponse resp)
  {
    AckBase result = null;
    SAWeb.E_RESPONSE error = SAWeb.Response<AckBase>(req, resp, out result);
    switch(error)
    {
    case SAWeb.E_RESPONSE.Success:
      break;
    case SAWeb.E_RESPONSE.Local:
      break;
    case SAWeb.E_RESPONSE.Server:
    case SAWeb.E_RESPONSE.Web:
    case SAWeb.E_RESPONSE.Json:
      Disconnect(req.Uri.ToString());
      break;
    case SAWeb.E_RESPONSE.Redirects:
      break;
    }
  }

  // For the callers that pass their ack with ref.
  public static E_RESPONSE Response<T>(HTTPRequest req, HTTPResponse resp, ref T result, bool byRef = true) where T:AckBase
  {
    return Response(req, resp, out result);
  }

  public static E_RESPONSE Response<T>(HTTPRequest req, HTTPResponse resp, out T result) where T:AckBase
  {
    result = null;

    // Only the case where both are null counts as Local, which is the pair Request passes when no
    // URL is set.
    if(req == null && resp == null)
    {
      return E_RESPONSE.Local;
    }
    else if (req.State != HTTPRequestStates.Finished || resp.IsSuccess == false)
    {
      // The same request object and callback are reused. For example, a count of 3 drops to 2 and
      // Redirects is returned.
      if (0 < req.RedirectCount)
      {
        req.RedirectCount--;
        req.Send();
        return E_RESPONSE.Redirects;
      }

      if(SAConfig.DEV)
      {
        // RawData holds the UTF-8 bytes of the encrypted text, so decoding and then decrypting
        // gives back the sent JSON for the debug log.
        string DecryptRaw = Encoding.UTF8.GetString(req.RawData);
        GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log($"UID={UID}, SESSION_KEY=***, url={req.Uri.ToString()}, data={GCrypt.AES_decrypt(DecryptRaw, KEY)}");
      }

      return E_RESPONSE.Web;
    }
    else
    {
      try
      {
        string JsonRaw = GCrypt.AES_decrypt(resp.DataAsText, KEY);
        result = JsonConvert.DeserializeObject<T>(JsonRaw);
        // A non-empty Err means the server refused the request even though the HTTP call
        // succeeded.
        if(false == string.IsNullOrEmpty(result.Err))
        {
          if(SAConfig.DEV)
          {
            string DecryptRaw = Encoding.UTF8.GetString(req.RawData);
            GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log($"UID={UID}, SESSION_KEY=***, url={req.Uri.ToString()}, err={result.Err}, data={GCrypt.AES_decrypt(DecryptRaw, KEY)}");
          }

          return E_RESPONSE.Server;
        }
        else
        {
          // The server clock is updated only from acks that succeeded.
          GDateTime.ServerTime = GValueParse.DateParse(result.Date);
          return E_RESPONSE.Success;
        }
      }
      catch(Exception)
      {
        // Any exception in decrypting, deserializing or parsing the date, including a null ack,
        // ends here.
        return E_RESPONSE.Json;
      }
    }
  }

  public static void Disconnect(string log)
  {
    if(DISCONNECT)
    {
      return;
    }

    DISCONNECT = true;
    DISCONNECT_FRAME_COUNT = Time.frameCount;
    GDateTime.recvServerTime = false;

    if(SAConfig.DEV)    
    {          
      DISCONNECT_LOG = log;
    }

    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
    
    // The retry path repeats these two Photon steps.
    GSingletonPun<GPhotonManager>.Inst.isReConnect = false;
    GSingletonPun<GPhotonManager>.Inst.Disconnect(null, false);

    GSingletonMono<SAWebSocketManager>.Inst.Destroy();
    // The dialog callback compares the pressed button with this same label, so both strings must
    // stay identical.
    GSingletonMono<GNativeMessageBox>.Inst.ShowMessageBox("연결 끊김 " + DISCONNECT_LOG, "다시 로그인해주세요!", "로그인 재시도", OnAlertDialogDisconnectCB);
  }

  public static void Reset()
  {
    SESSION_KEY = string.Empty;
    UID = string.Empty;
    WS_IP = string.Empty;
  }

  static VoxelBusters.NativePlugins.UI.AlertDialogCompletion sc;
  static void OnAlertDialogDisconnectCB(string _buttonPressed)
  {
    if(_buttonPressed.Equals("로그인 재시도"))
    {
      // A second press after the flag has been cleared does nothing.
      if(false == DISCONNECT)
      {
        return;
      }

      DISCONNECT = false;
      DISCONNECT_FRAME_COUNT = 0;

      GSingletonMono<SAPlayManager>.Inst.Destroy();
      GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
      GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
      GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
      GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
      GSingletonMono<GUIManager>.Inst.Get<SAUIAnnouncement>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

      GSingletonPun<GPhotonManager>.Inst.isReConnect = false;
      GSingletonPun<GPhotonManager>.Inst.Disconnect(null, false);

      // In the login scene only its state is reset. Anywhere else the scene is changed to it.
      if(SceneManager.GetActiveScene().name.Equals("SceneLogin"))
      {
        SASceneLogin.Reset();
      }
      else
      {
        GChangeScene.Run("SceneLogin", false , true);
      }
    }
  }
}

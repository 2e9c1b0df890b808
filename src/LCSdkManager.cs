/*
 * Wraps the LCPlatform singleton for sign-in, sign-out and in-app purchases, and turns its
 * callbacks into per-request callbacks for the caller. Start registers product ids and the
 * platform callbacks, then calls Init; InitCB later sets isInit. SignIn, SignInGuest, SignOut and
 * Buy each store one pending callback in a field before calling the platform, and the matching CB
 * method invokes it. A new request replaces any earlier pending callback of the same kind. Player
 * and product data arrive as JSON and are deserialized into S_Player and S_Product.
 */
using System;
using UnityEngine;

public class LCSdkManager : GSingletonMono<LCSdkManager>
{
    /// <summary>
    /// Outcome passed to the buy callback; the code shown never passes Total.
    /// </summary>
    public enum E_RESULT_BUY
    {
        Success,
        Failed,
        Cancel,
        Total
    }

    /// <summary>
    /// Target for the JSON string from LCPlatform.GetPlayer; Newtonsoft maps keys to these field
    /// names.
    /// </summary>
    public class S_Player
    {
        public long aid;
        public long pid;
        public long user_id;
        public string platform;
        public string Locale;
        public string picture;
        public int app_permission;
        public int permission;
        public long register_time;
        public long last_update_time;
        public string name;
        public bool is_pay = false;
    }
    

    /// <summary>
    /// Target for the product JSON from LCPlatform.GetProduct; every field is a string except
    /// priceAmountMicros.
    /// </summary>
    public class S_Product
    {
        public string description;
        public string freeTrialPeriod;
        public string introductoryPrice;
        public string introductoryPriceAmountMicros;
        public string introductoryPriceCycles;
        public string introductoryPricePeriod;
        public string price;
        public string priceCurrencyCode;
        public string sku;
        public string subscriptionPeriod;
        public string title;
        public string type;
        public long priceAmountMicros;
    }

    const string APP_ID = "YOUR_APP_ID";

    /// <summary>
    /// Only one callback of each kind is held, so a second request before the first answers
    /// overwrites the first caller's callback.
    /// </summary>
    System.Action<E_RESULT_BUY, string> m_callbackBuy;
    System.Action<bool, string> m_callbackLogin;
    System.Action m_callbackLogout;
    /// <summary>
    /// Remembers which sign-in path was requested, so LoginSuccessCB can persist it.
    /// </summary>
    bool m_IsGuestLogin = false;

    public bool isInit { get; set; }
    public bool authenticated { get; set; }

    /// <summary>
    /// Persisted in PlayerPrefs as 1 or 0, so it survives restarts; any stored value other than 1
    /// reads as false.
    /// </summary>
    public bool isGuestLogin
    {
        get
        {
            int isGuest = PlayerPrefs.GetInt("GUEST_LOGIN", 0);
            return isGuest == 1 ? true : false;
        }

        set
        {
            PlayerPrefs.SetInt("GUEST_LOGIN", value == true ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public override void Awake()
    {
        base.Awake();
        // isInit stays false until the platform calls InitCB.
        this.isInit = false;
        this.authenticated = false;
    }

    void Start()
    {
        // Products and callbacks are registered before Init at the end of this method, so the
        // callbacks are in place when the platform reports back.
        LCPlatform.instance.AddProduct("gem1");
        LCPlatform.instance.AddProduct("gem2");
        LCPlatform.instance.AddProduct("gem3");
        LCPlatform.instance.AddProduct("gem4");
        LCPlatform.instance.AddProduct("gem5");
        LCPlatform.instance.AddProduct("gem6");
        LCPlatform.instance.AddProduct("package1");
        LCPlatform.instance.LoginError = LoginErrorCB;
        LCPlatform.instance.LoginSuccess = LoginSuccessCB;
        LCPlatform.instance.LoginFailed = LoginFailedCB;
        LCPlatform.instance.InitCallback = InitCB;
        LCPlatform.instance.LogoutSuccess = LogoutSuccessCB;
        LCPlatform.instance.BuyProductCancel = BuyProductCancelCB;
        LCPlatform.instance.BuyProductFailed = BuyProductFailedCB;
        LCPlatform.instance.BuyProductSuccess = BuyProductSuccessCB;
        LCPlatform.instance.Init(APP_ID, false);
    }

    public void SignIn(Action<bool, string> callback)
    {
        m_IsGuestLogin = false;
        m_callbackLogin = callback;

        LCPlatform.instance.SignIn();
    }

    /// <summary>
    /// 게스트모드로 접속
    /// </summary>
    /// <param name="callback"></param>
    public void SignInGuest(Action<bool, string> callback)
    {
        m_IsGuestLogin = true;
        m_callbackLogin = callback;

        LCPlatform.instance.SignInForGuest();
    }

    public void SignOut(Action callback)
    {
        m_IsGuestLogin = false;
        // The persisted guest flag is cleared at once, before LogoutSuccessCB arrives.
        isGuestLogin = false;
        m_callbackLogout = callback;

        LCPlatform.instance.SignOut();
    }

    public void Buy(string productID, Action<E_RESULT_BUY, string> callbackBuy)
    {
        // 포톤 방 참여중에 빌링을 요청할 경우 방 timeout 60초가 지나기 전에 빌링이 끝나지 않으면 접속이 끊어진다.
        PhotonNetwork.BackgroundTimeout = System.Single.MaxValue;

        m_callbackBuy = callbackBuy;
        LCPlatform.instance.BuyProduct(productID);
    }

    public S_Player GetPlayer()
    {
        try
        {
            // Any exception, including malformed JSON, is logged and yields null, so callers must
            // check for null.
            var result = LCPlatform.instance.GetPlayer();
            return Newtonsoft.Json.JsonConvert.DeserializeObject<S_Player>(result);
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("LCPlatform.instance.GetPlayer error message={0}", e.Message);
            return null;
        }
    }

    public S_Product GetProduct(string productId)
    {
        try
        {
            var result = LCPlatform.instance.GetProduct(productId);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<S_Product>(result);
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("LCPlatform.instance.GetProduct({0}) error message={1}", productId, e.Message);
            return null;
        }
    }

    public void SetUserId(string id)
    {
        // Null or empty ids are ignored.
        if (String.IsNullOrEmpty(id))
        {
            return;
        }

        // The id is only set while the platform reports 0, so an existing user id is never
        // overwritten.
        if (LCPlatform.instance.GetUserId() == 0)
        {
            LCPlatform.instance.SetUserId(GValueParse.Int64Parse(id));
        }
    }

    #region Callback

    public void LoginErrorCB(string statusCode)
    {
        // This toast is shown for every login error, unlike LoginFailedCB, which filters its
        // codes.
        LCPlatform.instance.ToastShow("Error " + statusCode);
        if (m_callbackLogin != null)
        {
            m_callbackLogin.Invoke(false, statusCode);
        }
    }

    public void LoginSuccessCB(long pid)
    {
        this.authenticated = true;
        // The pid argument is not used; the persisted flag is set from the path requested by
        // SignIn or SignInGuest.
        if( m_IsGuestLogin == true )
        {
            this.isGuestLogin = true;
        }
        else
        {
            this.isGuestLogin = false;
        }

        if (m_callbackLogin != null)
        {
            m_callbackLogin.Invoke(true, String.Empty);
        }
    }

    public void LoginFailedCB(string statusCode)
    {
        // No toast for an empty code or for "12501", but the caller is still told the login
        // failed.
        if (String.IsNullOrEmpty(statusCode) == false && statusCode.Equals("12501") == false)
        {
            LCPlatform.instance.ToastShow("Failed " + statusCode);
        }

        if (m_callbackLogin != null)
        {
            m_callbackLogin.Invoke(false, statusCode);
        }
    }

    public void LogoutSuccessCB()
    {
        // The guest flag was already cleared in SignOut, so only authenticated changes here.
        this.authenticated = false;
        if (m_callbackLogout != null)
        {
            m_callbackLogout.Invoke();
        }
    }

    public void InitCB()
    {
        this.isInit = true;
    }

    public void BuyProductCancelCB()
    {
        // Each buy outcome sets the Photon background timeout to 60 seconds, undoing the raise
        // made in Buy.
        PhotonNetwork.BackgroundTimeout = 60f;
        if (m_callbackBuy != null)
        {
            m_callbackBuy.Invoke(E_RESULT_BUY.Cancel, String.Empty);
        }
    }

    public void BuyProductFailedCB(string productId)
    {
        PhotonNetwork.BackgroundTimeout = 60f;

        // The failure passes the product id, not an error code, as the callback's string.
        LCPlatform.instance.ToastShow("Error " + productId);
        if (m_callbackBuy != null)
        {
            m_callbackBuy.Invoke(E_RESULT_BUY.Failed, productId);
        }
    }

    public void BuyProductSuccessCB(string receipt)
    {
        PhotonNetwork.BackgroundTimeout = 60f;

        if (m_callbackBuy != null)
        {
            // The receipt string goes to the caller unchanged.
            m_callbackBuy.Invoke(E_RESULT_BUY.Success, receipt);
        }
    }
    #endregion
}

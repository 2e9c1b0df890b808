/*
 * Daily box button panel. SetDailyBoxData shows a progress gauge toward the open threshold, or,
 * once the reward is claimed, a grayed icon and a reset countdown refreshed every second.
 * OnClickSelect asks the user manager to open the box; on success it shows the open-box popup and
 * requests the reward, and the response fills that popup with items. Setting aniAmount animates
 * the gauge up to the current progress. Each animation step pulses a scale tween and keeps a
 * looping sound playing until the value reaches its target.
 */
using UnityEngine;
using BestHTTP;

public sealed class SAUIStarBox : GUIBase
{
  public Collider colliderButton;
  public UITexture uiTextureIcon;
  public UIProgressBar uiProgressBar;
  public UILabel uiLabelProgress;
  public UILabel uiLabelResetTime;
  public GameObject goProgress;
  public GUIValueAnimation uiValueAniAmount;
  public TweenScale tweenScaleDailyPoint;
  public UISprite uiSpriteLikeIcon;

  /// <summary>
  /// Handle to the looping gauge sound; null when no sound is playing.
  /// </summary>
  GSound m_sound;

  public int aniAmount { set {
    // Example: progress 30 and aniAmount 5 animate the gauge from 25 to 30.
    uiValueAniAmount.value = GSingletonMono<SAUserManager>.Inst.dailyBox.progress - value;
    uiValueAniAmount.progressBarTotal = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE);
    uiValueAniAmount.target = GSingletonMono<SAUserManager>.Inst.dailyBox.progress;
    uiValueAniAmount.enabled = true;
  } }

  public override void Awake()
  {
    base.Awake();

    uiValueAniAmount.enabled = false;
    uiValueAniAmount.callbackChanged = OnValueAniDailyPointCB;
  }

  public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
  {
    // The base result is ignored, so this override returns true on every call.
    base.Show(IsShow, ePopup, eType);

    if (IsShow) {
      tweenScaleDailyPoint.enabled = false;
      uiValueAniAmount.enabled = false;

      SetDailyBoxData();
    } else {
      _ReleaseSound();
    }

    return true;
  }

  void _ReleaseSound()
  {
    if (null != m_sound) {
      GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
      m_sound = null;
    }
  }

  /// <summary>
  /// [UIEvent] OnClick
  /// </summary>
  public void OnClickSelect()
  {
    // On success, the grade comes from config before the server replies, so the popup can show the
    // box straight away.
    if (true == GSingletonMono<SAUserManager>.Inst.OpenDailyBox()) {      
      GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_GRADE);
      GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
      SAWeb.Request<NetBase.DailyBoxOpen.Req>(OnWebResponseBoxOpenCB, new NetBase.DailyBoxOpen.Req());
    } else if (false == GSingletonMono<SAUserManager>.Inst.dailyBox.isReward) {
      GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_STARBOX_NOT_ENOUGH_LIKE_POINT");
    }
  }

  /// <summary>
  /// Set DailyBox Data
  /// </summary>
  public void SetDailyBoxData()
  {
    if (true == GSingletonMono<SAUserManager>.Inst.dailyBox.isReward) {
      uiLabelResetTime.gameObject.SetActive(true);
      goProgress.SetActive(false);
      uiTextureIcon.grayscale = 1f;

      // The guard stops repeated SetDailyBoxData calls from stacking several repeating invokes.
      if (false == IsInvoking("_OnInvokeDailyBoxResetTime")) {
        InvokeRepeating("_OnInvokeDailyBoxResetTime", 0f, 1f);
      }
    } else {
      int nMax = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE);
      var infoData = GSingleton<SACSVManager>.Inst.boxInfo.GetData((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_GRADE));
      // Progress is clamped to the threshold: with nMax 100, progress 130 shows the open text and
      // a full bar, and progress 40 shows "40/100" and a bar of 0.4.
      int nCurr = Mathf.Min(GSingletonMono<SAUserManager>.Inst.dailyBox.progress, nMax);
      if (nMax <= nCurr)
        uiLabelProgress.text = Localization.Get("TEXT_BOXINFO_OPEN");
      else
        uiLabelProgress.text = string.Format("{0}/{1}", nCurr, nMax);
      uiProgressBar.value = (float)nCurr / nMax;

      uiLabelResetTime.gameObject.SetActive(false);
      goProgress.SetActive(true);

      if (true == IsInvoking("_OnInvokeDailyBoxResetTime")) {
        CancelInvoke("_OnInvokeDailyBoxResetTime");
      }

      uiTextureIcon.grayscale = 0f;
    }
  }

  void _OnInvokeDailyBoxResetTime()
  {
    if (null == SAWeb.CONFIG)
      return;

    // The current time is converted to UTC and shifted by KST_GAP hours; the reset hour is read on
    // that shifted clock.
    var dateTime = System.TimeZoneInfo.ConvertTimeToUtc(GDateTime.Now).AddHours(SAConfig.KST_GAP);
    int nReset = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET);
    
    // Example: with a reset hour of 5 and the time at 03:30, 5400 seconds remain.
    var dateV1 = new System.DateTime(dateTime.Year, dateTime.Month, dateTime.Day, nReset, 0, 0);
    int nRemain = (int)(dateV1 - dateTime).TotalSeconds;
    // At or past the reset hour, the countdown targets the next day: at 06:00, 82800 seconds
    // remain.
    if (0 >= nRemain)
    {
      dateV1 = new System.DateTime(dateTime.Year, dateTime.Month, dateTime.Day, nReset, 0, 0).AddDays(1);
      nRemain = (int)(dateV1 - dateTime).TotalSeconds;
    }

    uiLabelResetTime.text = string.Format(Localization.Get("TEXT_STARBOX_RESET_TIME"), SAConfig.TimeToString(nRemain));
  }

  #region web response cb
  void OnWebResponseBoxOpenCB(HTTPRequest req, HTTPResponse resp)
  {
    NetBase.DailyBoxOpen.Ack ack = null;
    switch (SAWeb.Response<NetBase.DailyBoxOpen.Ack>(req, resp, out ack))
    {
      case SAWeb.E_RESPONSE.Success:
        {
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
          // The popup is cleared and filled again; gold and cash are always added, while
          // characters, costumes and weapons are added only when they have an Id.
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ack.Rewards.Type;
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ack.Rewards.Grade;
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold);
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);
          if (null != ack.Rewards.Chars && null != ack.Rewards.Chars.Id)
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv);
          if (null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id)
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
          if (null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id)
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv);
        }
        break;
      case SAWeb.E_RESPONSE.Local:
        {
          // A local result fills the popup with a fixed set of items, type Daily and grade 1.
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Daily;
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = 1;
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, 12345);
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, 67);
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 1, 1);
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 2, 2);
          GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, 3, 3);
        }
        break;
      // Server errors disconnect here, the same as Web and Json failures.
      case SAWeb.E_RESPONSE.Server:
      case SAWeb.E_RESPONSE.Web:
      case SAWeb.E_RESPONSE.Json:
        SAWeb.Disconnect(req.Uri.ToString());
        break;
    }
  }
  #endregion
  #region UITweener CB
  void OnValueAniDailyPointCB(float value)
  {
    // The scale pulse restarts only when the tween is not already active.
    if (false == tweenScaleDailyPoint.enabled) {
      tweenScaleDailyPoint.ResetToBeginning();
      tweenScaleDailyPoint.PlayForward();
    }

    // At the target value the sound is released; otherwise the looping sound is started once and
    // kept.
    if (Mathf.Approximately(value, uiValueAniAmount.target)) {
      _ReleaseSound();
    } else if (null == m_sound) {
      m_sound = GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_GET_POTIN), true, null, false, 0f, false, 1f, 100f, 1f);
    }
  }
  #endregion
}

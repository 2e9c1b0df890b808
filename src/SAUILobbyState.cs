/*
 * Drives the lobby's top status bar: level and exp, nickname, gold, cash, mail count, arena grade
 * and a back button, refreshed from the user and mail managers every frame. Two modes swap between
 * an info panel and a sub-menu panel, and a mode can be reserved for the next `Show`. `expInc`
 * animates an exp gain through `GUIValueAnimation`, whose change callback keeps the level labels
 * in step while `Update` stops overwriting them. The layout is refitted for the screen ratio at
 * `Awake` and on every resize. The click handlers open popups or switch lobby menus, and do
 * nothing while the lobby scene is tweening.
 */
using UnityEngine;

public class SAUILobbyState : GUIBase
{
	public enum E_MODE
	{
		Info,
		SubMenu,

		Total
	}

	/// <summary>
	/// One-shot hook that `OnClickBack` runs before the lobby goes back, and clears after calling
	/// it.
	/// </summary>
	public System.Action callbackBack { get; set; }
	/// <summary>
	/// Mode applied on the next `Show`; Total means none is reserved.
	/// </summary>
	public E_MODE modeReserve { get; set; }
	
	/// <summary>
	/// Info shows the user info panel snapped to its end pose with its tweens disabled, so it
	/// appears without animating. SubMenu hides the panel until `expInc` slides it in. Because
	/// `m_eMode` starts at Total, the first assignment always applies.
	/// </summary>
	public E_MODE mode 
	{
		set 
		{ 
			if (m_eMode != value)
			{
				m_eMode = value;

				switch (m_eMode)
				{
					case E_MODE.Info:
					{
						goInfo.SetActive(true);
						goSubMenu.SetActive(false);
				
						if (!tpUserInfo.gameObject.activeSelf)
							tpUserInfo.gameObject.SetActive(true);
						
						tpUserInfo.enabled = false;
						tpUserInfo.value = tpUserInfo.to;

						taUserInfo.enabled = false;
						taUserInfo.value = taUserInfo.to;
					}	break;

					case E_MODE.SubMenu:
					{
						goInfo.SetActive(false);
						goSubMenu.SetActive(true);

						tpUserInfo.gameObject.SetActive(false);
					}	break;
				}
			}
		}
		get { return m_eMode; }
	}

	/// <summary>
	/// A positive value animates exp from its value before the gain up to the current exp. With
	/// current exp 1250 and a gain of 300, the animation starts at 950; if that level's row has
	/// totalExp 900 and needExp 500, the bar starts at 900 over a span of 500 and runs toward the
	/// target 1250. Its delay and duration are copied from the lobby scene's exp item effect.
	/// </summary>
	public int expInc
	{
		set
		{
			if (0 < value)
			{
				int nExp = GSingletonMono<SAUserManager>.Inst.exp - value;
				int nLv = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(nExp);
				var csv = GSingleton<SACSVManager>.Inst.userLevel.GetData(nLv);
				int nCurExp = nExp - csv.totalExp.value;

				uiValueAniUserExp.startDelay = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().uiGetItemFXExp.startTime;
				uiValueAniUserExp.duration = GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().uiGetItemFXExp.endTime;
				uiValueAniUserExp.value = nExp;
				uiValueAniUserExp.progressBarTotal = csv.needExp.value;
				uiValueAniUserExp.progressBarStart = csv.totalExp.value;
				uiValueAniUserExp.valueStart = csv.totalExp.value;
				uiValueAniUserExp.callbackChanged = OnValueAniExpCB;
				uiValueAniUserExp.target = (int)nExp + value;
				uiValueAniUserExp.enabled = true;

				// In SubMenu mode the user info panel is hidden, so it is activated and slid in
				// with no delay to show the gain.
				if (m_eMode == E_MODE.SubMenu)
				{
					tpUserInfo.gameObject.SetActive(true);
					tpUserInfo.delay = 0.0f;
					taUserInfo.delay = 0.0f;
					tpUserInfo.PlayForward();
					taUserInfo.PlayForward();
				}
			}
			else
			{
				// For zero or negative values in SubMenu mode, the panel slides back out, after
				// 0.5 s if it is currently active; `OnEndTweenPositionUserInfo` deactivates it
				// when the reverse ends.
				if (m_eMode == E_MODE.SubMenu)
				{
					if (tpUserInfo.gameObject.activeSelf)
					{
						tpUserInfo.delay = 0.5f;
						taUserInfo.delay = 0.5f;
					}
					
					tpUserInfo.PlayReverse();
					taUserInfo.PlayReverse();
				}
			}
		}
	}

	/// <summary>
	/// Assigns the localization key only when it differs from the current one.
	/// </summary>
	public string titleID
	{
		set
		{
			if (false == uiLcalizeSubTitle.key.Equals(value))
			{
				uiLcalizeSubTitle.setKey = value;
			}
		}
	}

	public UILabel uiLabelLevel;
	public UILabel uiLabelNickName;
	public UISprite uiSpriteExp;
	public UILabel uiLabelExp;
	public UIProgressBar uiProgressBarExp;

	public UILabel uiLabelArenaGrade;
	public UISprite uiSpriteArenaGrade;
	public UISprite uiSpriteArenaGradeScoreBG;
	public UISprite uiSpriteArenaGradeBG;

	public UILabel uiLabelGold;
	public UILabel uiLabelCash;
	public UILabel uiLabelMailCount;
	public GameObject goMailCount;
	public UILabel uiLabelSubTitle;

	public GameObject goInfo;
	public GameObject goSubMenu;

	public UISprite uiSpriteBackButton;

	public TweenPosition tpUserInfo;
	public TweenAlpha taUserInfo;
	public GUIValueAnimation uiValueAniUserExp;

	public UILocalize uiLcalizeSubTitle;

	public TweenAlpha tweenAlphaExp;
	public TweenAlpha tweenAlphaGold;
	public TweenAlpha tweenAlphaCash;

	public Transform tmUserInfo;
	public Transform tmGold;
	public Transform tmCash;
	public Transform tmMail;
	public Transform tmOption;

	/// <summary>
	/// Total means no mode has been applied yet.
	/// </summary>
	private E_MODE m_eMode = E_MODE.Total;

	/// <summary>
	/// Fits the layout once now and again on every resize reported by `SAUIFitManager`.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		_FitPosition();

		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
	}

	/// <summary>
	/// Returns false without refreshing when the base refuses. On show, the arena grade icons and
	/// score follow the user's win points.
	/// </summary>
	public override bool Show(bool IsShow, GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
	{
		if (false == base.Show(IsShow, ePopup, eType))
			return false;
		
		if (IsShow)
		{
			int nLevel = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(GSingletonMono<SAUserManager>.Inst.winPoint);
			var csv = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(nLevel);
			uiSpriteArenaGrade.spriteName = csv.icon.value;
			uiSpriteArenaGradeScoreBG.spriteName = csv.iconScore.value;
			uiSpriteArenaGradeBG.spriteName = csv.iconBG.value;

			uiLabelArenaGrade.text = string.Format("{0}", GSingletonMono<SAUserManager>.Inst.winPoint);

			// When the shown mode differs from the reserved one, the running exp animation and
			// panel tweens are stopped and the alpha flashes hidden. The reserved mode is then
			// applied and reset to Total, unless the reservation is Total, in which case the
			// current mode stays.
			if (mode != modeReserve)
			{
				uiValueAniUserExp.enabled = false;
				tpUserInfo.enabled = false;
				taUserInfo.enabled = false;

				if (E_MODE.Total != modeReserve)
				{
					mode = modeReserve;
					modeReserve = E_MODE.Total;
				}

				tweenAlphaExp.gameObject.SetActive(false);
				tweenAlphaGold.gameObject.SetActive(false);
				tweenAlphaCash.gameObject.SetActive(false);
			}
		}

		return true;
	}

	/// <summary>
	/// The level labels follow live exp only while no exp animation runs; during one,
	/// `OnValueAniExpCB` updates them instead.
	/// </summary>
	private void Update()
	{
		// Exp
		if (false == uiValueAniUserExp.enabled)
		{
			_UpdateUserLevel(GSingletonMono<SAUserManager>.Inst.exp);
		}

		// Nickname
		uiLabelNickName.text = GSingletonMono<SAUserManager>.Inst.nickName;

		// Gold
		uiLabelGold.text = string.Format("{0:N0}", GSingletonMono<SAUserManager>.Inst.gold);

		// Cash
		uiLabelCash.text = string.Format("{0:N0}", GSingletonMono<SAUserManager>.Inst.cash);

		// Mail
		if (0 < GSingletonMono<SAMailManager>.Inst.count)
		{
			uiLabelMailCount.text = string.Format("{0}", GSingletonMono<SAMailManager>.Inst.count);
			goMailCount.SetActive(true);
		}
		else
		{
			goMailCount.SetActive(false);
		}

		// Back Button
		if(	SAUISceneLobby.E_MENU.TeamMake == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu &&
			GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().IsInvitingState())
		{
			// Grayed while the lobby is in the team-make menu and that screen is inviting;
			// `OnClickBack` ignores the button while it is gray.
			uiSpriteBackButton.grayscale = 1.0f;
		}
		else
		{
			uiSpriteBackButton.grayscale = 0.0f;
		}
	}
	
	/// <summary>
	/// Places the info and sub-menu groups and the user info, gold, cash, mail and option anchors
	/// for 18:9, iPhone X, or any other ratio.
	/// </summary>
	private void _FitPosition()
	{
		switch(SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._18x9:
			{
				goInfo.transform.localPosition = new Vector3(-90f, 0f, 0f);
				goSubMenu.transform.localPosition = new Vector3(-29f, 0f, 0f);
				tmUserInfo.localPosition = new Vector3(-420f, 0f, 0f);
				tmGold.localPosition = new Vector3(-200f, -13f, 0f);
				tmCash.localPosition = new Vector3(140f, -13f, 0f);
				tmMail.localPosition = new Vector3(570f, -57f, 0f);
				tmOption.localPosition = new Vector3(660f, -57f, 0f);
			}	break;

			case SAUIFitManager.E_RATIO._IPhoneX:
			{
				goInfo.transform.localPosition = new Vector3(-116f, 0f, 0f);
				goSubMenu.transform.localPosition = new Vector3(-89f, 0f, 0f);
				tmUserInfo.localPosition = new Vector3(-401f, 0f, 0f);
				tmGold.localPosition = new Vector3(-180f, -13f, 0f);
				tmCash.localPosition = new Vector3(150f, -13f, 0f);
				tmMail.localPosition = new Vector3(621f, -57f, 0f);
				tmOption.localPosition = new Vector3(712f, -57);
			}	break;

			default:
			{
				goInfo.transform.localPosition = new Vector3(0f, 0f, 0f);
				goSubMenu.transform.localPosition = new Vector3(0f, 0f, 0f);
				tmUserInfo.localPosition = new Vector3(-334f, 0f, 0);
				tmGold.localPosition = new Vector3(-128f, -13f, 0f);
				tmCash.localPosition = new Vector3(170f, -13f, 0f);
				tmMail.localPosition = new Vector3(489f, -57f, 0f);
				tmOption.localPosition = new Vector3(580f, -57f, 0f);
			}	break;
		}

		// The slide tween's from and to x both copy the fitted x, so the panel never moves
		// horizontally while sliding and keeps its place after a refit.
		tpUserInfo.from.x = tmUserInfo.localPosition.x;
		tpUserInfo.to.x = tmUserInfo.localPosition.x;
	}

	/// <summary>
	/// Sets the popup's `expInc` to 0 before showing it.
	/// </summary>
	public void OnClickUserInfo()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;
		
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().expInc = 0;
		GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
	}

	public void OnClickMail()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;
		
		GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));
	}

	public void OnClickOption()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(true, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));
	}

	public void OnClickArenaGrade()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ArenaGrade;
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
	}

	/// <summary>
	/// Ignored while the lobby tweens, while the lobby state is anything but Total, while the
	/// button is inactive in the hierarchy, or while it is grayed.
	/// </summary>
	public void OnClickBack()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
        {
			return;
		}

		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state != SAUISceneLobby.E_STATE.Total)
        {
			return;
		}
		
		if (!uiSpriteBackButton.gameObject.activeInHierarchy)
        {
			return;
		}

		if (Mathf.Approximately(uiSpriteBackButton.grayscale, 1))
        {
			return;
		}

		if (null != callbackBack)
		{
			callbackBack();
			callbackBack = null;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Back();
	}

	/// <summary>
	/// If the shop is already open, the tab switches directly. Otherwise the menu-in sound plays
	/// and the Gold tab is queued through `tabNext` before the lobby switches to the shop.
	/// </summary>
	public void OnClickShopGold()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		if (SAUISceneLobby.E_MENU.Shop == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Gold;
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Gold;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
		}
	}

	/// <summary>
	/// Cash counterpart of `OnClickShopGold`.
	/// </summary>
	public void OnClickShopCash()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		if (SAUISceneLobby.E_MENU.Shop == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tab = SACSVShop.E_TAB.Cash;
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
			GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Cash;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
		}
	}

	/// <summary>
	/// Subtracts the level's totalExp to get the exp within the level: with exp 1250, totalExp 900
	/// and needExp 500, the exp label reads "350 / 500" and the bar 0.7.
	/// </summary>
	private void _UpdateUserLevel(int exp)
	{
		int level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(exp);
		var csv = GSingleton<SACSVManager>.Inst.userLevel.GetData(level);
		int curExp = exp - csv.totalExp.value;

		uiLabelLevel.text = string.Format("{0}", level);
		uiLabelExp.text = string.Format("{0:N0} / {1:N0}", curExp, csv.needExp.value);
		uiProgressBarExp.value = (float)curExp / (float)csv.needExp.value;
	}

	/// <summary>
	/// Deactivates the user info panel only when a reverse slide ends; forward slides leave it
	/// shown.
	/// </summary>
	public void OnEndTweenPositionUserInfo()
	{
		if (AnimationOrTween.Direction.Reverse == tpUserInfo.direction)
		{
			tpUserInfo.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the exp flash when its fade ends, so `OnValueAniExpCB` restarts it on the next change.
	/// </summary>
	public void OnEndTweenAlphaExpCB()
	{
		tweenAlphaExp.gameObject.SetActive(false);
	}

	public void OnEndTweenAlphaGoldCB()
	{
		tweenAlphaGold.gameObject.SetActive(false);
	}

	public void OnEndTweenAlphaCashCB()
	{
		tweenAlphaCash.gameObject.SetActive(false);
	}

	/// <summary>
	/// Each animated exp change restarts the exp flash if it is hidden. Once the value reaches
	/// `progressBarTotal`, the level row is looked up again for that value, and the bar's start,
	/// span and labels are reset from it.
	/// </summary>
	void OnValueAniExpCB(float value)
	{
		if (false == tweenAlphaExp.gameObject.activeSelf)
		{
			tweenAlphaExp.ResetToBeginning();
			tweenAlphaExp.PlayForward();
			tweenAlphaExp.gameObject.SetActive(true);
		}

		if (uiValueAniUserExp.progressBarTotal <= value)
		{
			int nExp = (int)value;
			int nLv = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(nExp);
			var csv = GSingleton<SACSVManager>.Inst.userLevel.GetData(nLv);
			uiValueAniUserExp.progressBarTotal = csv.needExp.value;
			uiValueAniUserExp.progressBarStart = csv.totalExp.value;
			uiValueAniUserExp.valueStart = csv.totalExp.value;

			_UpdateUserLevel((int)nExp);
		}
	}
}

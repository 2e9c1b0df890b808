/*
 * Shows the detail popup for one box slot. Setting slot loads the box and its reward ranges,
 * spawns a pooled 3D box model under tmBoxPos, and picks which open buttons to show from the box
 * state. Update then refreshes the remaining-time label, the progress bar and the cash price for
 * opening now, and closes the popup once the time has run out. The open buttons either start the
 * timed open with a BoxUse request, or spend cash, show the SAUIOpenBox popup and send a
 * BoxOpenImmediately request whose reply fills that popup. UpdateLayer keeps the 3D model active
 * while the popup's layer matches GUI_3D_BASE and hides it otherwise, and the model goes back to
 * the pool when the popup hides or the slot changes.
 */
using UnityEngine;
using System;

public class SAUIBoxInfo : GUIBase
{
    public UILabel uiLabelGold = null;  // 골드("xxxxx ~ xxxxx (+%d)")
	public UILabel uiLabelChar = null;  // 캐릭터("xxxxx ~ xxxxx (+%d)")
	public UILabel uiLabelWeapon = null;  // 무기("xxxxx ~ xxxxx (+%d)")
	public UILabel uiLabelTime = null;  // 상자 오픈 시간 "XX : XX : XX"
	public UILabel uiLabelOpenCash = null;  // 상자 캐쉬로 오픈 비용("XXX 캐쉬")
    public GameObject goButtonOpen = null;  // 오픈하기 버튼
	public GameObject goButtonCash = null;  // 캐쉬로 오픈 버튼
    public GameObject goButtonAds = null;   // 광고 보고 오픈 버튼
    public UIGrid uiGridButton = null;
	public Transform tmBoxPos = null;  // 상자 표시할 위치
	public UIProgressBar uiProgressBarTime = null;  // 상자 열리는 진행 시간 바
	public Camera cameraObject = null;  // 상자 표시할 3D 카메라 객체	

	/// <summary>
	/// Stays -1 until slot is assigned, and is passed as-is to every user-manager call and web
	/// request in this class.
	/// </summary>
	private int		m_nSlot = -1;
	private SAUserManager.S_Box m_stBox = null;  // 상자 보유 정보
	/// <summary>
	/// Written by Update from the remaining time and read by OnClickOpenCash as the price, so the
	/// price charged is the one from the last Update call.
	/// </summary>
	private GCryptValue<int> m_cvOpenCash;  // 상자 오픈 캐쉬 비용
	private SAObjectBoxUI m_objBoxUI = null;  // 프리팹 객체

	/// <summary>
	/// Write-only entry point that fills the whole popup for a slot, so it should be set before the
	/// popup is used.
	/// </summary>
	public int slot {
        set {
            m_nSlot = value;

            // m_stBox is assigned inside the condition, so an empty slot also clears the previous
            // box, and the later Update call then returns early without touching the labels.
            if ((m_stBox = GSingletonMono<SAUserManager>.Inst.GetBoxData(m_nSlot)) != null)
            {
                SACSVUserLevel.S_Data userLvData = GSingleton<SACSVManager>.Inst.userLevel.GetData(
                    GSingletonMono<SAUserManager>.Inst.level
                ); // 유저 레벨에 대한 정보
                SACSVBoxInfo.E_BOX_STATE stBoxState
                    = GSingletonMono<SAUserManager>.Inst.GetBoxState(m_nSlot);  // 상자 상태
                SACSVBoxInfo.S_Data csvBoxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(
                    m_stBox.boxGrade
                ); // 상자 정보
                SACSVBoxReward.S_Data csvBoxReward = GSingleton<SACSVManager>.Inst.boxReward.GetData(
                    m_stBox.arenaGrade,
                    m_stBox.boxGrade
                ); // 상자 보상 정보

                // The previous slot's model must go back to the pool before a new one is taken,
                // otherwise the old instance would stay under tmBoxPos.
                _ReleaseObject();

                // The pool can return null, in which case the popup still shows its labels and
                // buttons but has no 3D model.
                if (null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(
                    csvBoxInfo.prefab.value,
                    true,
                    null
                ))) {
                    m_objBoxUI.slot = m_nSlot;
                    m_objBoxUI.parent = tmBoxPos;
                    m_objBoxUI.animator.enabled = true;
                    m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
                }

                // Each reward label shows "min~max" followed by the level bonus, and the bonus
                // part is dropped when it is zero. For example, goldMin 100, goldMax 200 and
                // boxGoldInc 10 give "100~200 (+10)", while an increment of 0 gives "100~200 "
                // with a trailing space.
                uiLabelGold.text = string.Format(
                    "{0}~{1} {2}",
                    csvBoxReward.goldMin.value,
                    csvBoxReward.goldMax.value,
                    (0 == userLvData.boxGoldInc.value) ? string.Empty
                        : string.Format("(+{0})", userLvData.boxGoldInc.value)
                );
                uiLabelChar.text = string.Format(
                    "{0}~{1} {2}",
                    csvBoxReward.characterMin.value,
                    csvBoxReward.characterMax.value,
                    (0 == userLvData.boxCharInc.value) ? string.Empty
                        : string.Format("(+{0})", userLvData.boxCharInc.value)
                );
                uiLabelWeapon.text = string.Format(
                    "{0}~{1} {2}",
                    csvBoxReward.weaponMin.value,
                    csvBoxReward.weaponMax.value,
                    (0 == userLvData.boxWeaponInc.value) ? string.Empty
                        : string.Format("(+{0})", userLvData.boxWeaponInc.value)
                );

                // Only these three states change the buttons, so any other state leaves them as
                // they were for the previous slot. The cash button is shown in all three cases.
                switch (stBoxState) {
                    case SACSVBoxInfo.E_BOX_STATE.Open:
                        goButtonOpen.SetActive(true);
                        goButtonCash.SetActive(true);
                        goButtonAds.SetActive(false);
                        break;

                    case SACSVBoxInfo.E_BOX_STATE.Ads:
                        goButtonOpen.SetActive(false);
                        goButtonCash.SetActive(true);
                        goButtonAds.SetActive(true);
                        goButtonAds.GetComponent<UISprite>().grayscale = 1f;
                        break;

                    case SACSVBoxInfo.E_BOX_STATE.Cash:
                        goButtonOpen.SetActive(false);
                        goButtonCash.SetActive(true);
                        goButtonAds.SetActive(false);
                        break;
                }

                // Button visibility has just changed, so the grid is asked to lay its children out
                // again and close the gaps left by hidden buttons.
                uiGridButton.repositionNow = true;
            }

            // Runs even when no box was found, so the time label, price and progress bar are
            // filled at once instead of waiting for the next refresh.
            Update();
        }
    }

	/// <summary>
	/// Re-parenting can move the popup onto another layer, so the 3D model's visibility is
	/// recomputed from the new parent's layer. A null value would fail at value.gameObject.
	/// </summary>
	public override Transform parent {
		set {
			base.parent = value;
			UpdateLayer(value.gameObject.layer);
		}
	}

    /// <summary>
    /// The camera's field of view is set once now and again on every resize notice from
    /// SAUIFitManager.
    /// </summary>
    public override void Awake() {
        base.Awake();

        _FitPosition();

        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }
	/// <summary>
	/// Returns false without any side effect when the base class refuses the change. Otherwise it
	/// toggles the screen fade and the UI manager's record of this popup, and on show it shows or
	/// hides the 3D model for the current layer and plays the popup sound, while on hide it returns
	/// the model to the pool.
	/// </summary>
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);

        GSingletonMono<SAUIManager>.Inst.Show<SAUIBoxInfo>(this, IsShow, ePopup);

		if (IsShow) {
			UpdateLayer(gameObject.layer);

            string strSound = GSingleton<SACSVManager>.Inst.systemSound.GetData(
                SACSVSystemSound.E_ID.ETC_POPUP
            );
            GSingletonMono<GSoundManager>.Inst.Add(strSound);
        }
        else {
			_ReleaseObject();
		}

        return true;
    }
	/// <summary>
	/// Reads leftTime fresh on each call, so the label, the price and the bar follow the box's
	/// countdown. Returns early until a box is loaded.
	/// </summary>
	private void Update()
    {
        if (null == m_stBox)
        {
            return;
        }

		SACSVBoxInfo.E_BOX_STATE stBoxState
			= GSingletonMono<SAUserManager>.Inst.GetBoxState(m_nSlot);  // 상자 보유 상태
		int nBoxOpenLeftTime = m_stBox.leftTime;  // 상자 오픈 남은 시간(초)

		// At zero or below, the popup closes itself through OnClickClose, which also plays the
		// close sound.
		if (0 >= nBoxOpenLeftTime)
        {  // 오픈 시간 종료
			OnClickClose();
        }
		else {
            uiLabelTime.text = SAConfig.TimeToString(nBoxOpenLeftTime);

            // 시간당 소모 비용
            m_cvOpenCash.value = Mathf.CeilToInt(
                (nBoxOpenLeftTime / 60f)                                                  // 오픈까지 남은 시간
                    / GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.CRITERIA_MIN)     // 분당 소모 시간
                    * GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.CASH_PER_MIN)     // 분당 소모 비용
            );

            uiLabelOpenCash.text = string.Format("{0}", m_cvOpenCash.value);
            // progressTimeRate is inverted so the bar fills as the box gets closer to opening.
            uiProgressBarTime.value = 1f - m_stBox.progressTimeRate;  // 상자 오픈 진행 바 처리
        }
    }
    /// <summary>
    /// Does nothing until a model exists. The model is shown and moved onto the GUI_3D_OBJECT3
    /// layer only when the given layer equals the GUI_3D_BASE entry, and is hidden for any other
    /// layer.
    /// </summary>
    public void UpdateLayer(int layer)
    {
		if (null == m_objBoxUI)
        {
			return;
        }

		if (SAObject.layerMask[(int)SAObject.E_LAYER.GUI_3D_BASE] == layer)
        {  // BOX INFO UI LAYER
			m_objBoxUI.gameObject.SetActive(true);

			GLayer.SetLayer(m_objBoxUI.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER.GUI_3D_OBJECT3]);  // OBJECT LAYER
        }
        else {
			m_objBoxUI.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Returns the model to the pool under tmCache and clears the field, so a second call is a
    /// no-op.
    /// </summary>
    private void _ReleaseObject()
    {
		if (null != m_objBoxUI)
        {
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(
				m_objBoxUI.gameObject, 
				GSingletonMono<SAPlayManager>.Inst.tmCache
			);
			m_objBoxUI = null;
		}			
    }
    /// <summary>
    /// 4:3 screens get the wider 20-degree view, and 16:9 and any other ratio fall back to 15
    /// degrees.
    /// </summary>
    private void _FitPosition()
    {
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x9:
            default:
                cameraObject.fieldOfView = 15f;
                break;

            case SAUIFitManager.E_RATIO._4x3:
                cameraObject.fieldOfView = 20f;
                break;
        }
    }

    /// <summary>
    /// "Yes" on the not-enough-cash prompt closes the prompt, selects the shop's Cash tab, switches
    /// the lobby to the shop and closes this popup. tabNext is set before menu so the tab is
    /// already chosen when the shop menu is selected.
    /// </summary>
    private void _OnMessageBoxOkCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(
            false,
            E_POPUP_TYPE.Popup
        );

        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Cash;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
        Show(
            false,
            E_POPUP_TYPE.Total
        );
    }
    /// <summary>
    /// "No" closes the prompt and reapplies the layer check with this popup's own layer, so the 3D
    /// model's active state matches the popup again.
    /// </summary>
    private void _OnMessageBoxNoCB()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(
            false,
            E_POPUP_TYPE.Total
        );

        UpdateLayer(gameObject.layer);
    }

    /// <summary>
    /// Marks the slot as opening locally before the popup closes and the BoxUse request is sent,
    /// and that request's reply goes to the shared SAWeb handler rather than to this class.
    /// </summary>
    public void OnClickOpen()
	{
        GSingletonMono<SAUserManager>.Inst.OpenBoxStart(m_nSlot);

        Show(false, E_POPUP_TYPE.Total);

        SAWeb.Request<NetBase.BoxUse.Req>(
            SAWeb.OnWebResponseCB,
            new NetBase.BoxUse.Req(
                m_nSlot
            )
        );

        GSingletonMono<GSoundManager>.Inst.Add(
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
        );
    }
    public void OnClickAds()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
    }
	/// <summary>
	/// Uses the price from the last Update. Having exactly the price is enough, because only a
	/// price above the user's cash opens the Yes/No prompt.
	/// </summary>
	public void OnClickOpenCash()
	{
        if (m_cvOpenCash.value > GSingletonMono<SAUserManager>.Inst.cash)
        {  // 캐쉬 부족
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackYes = _OnMessageBoxOkCB;
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().callbackNo = _OnMessageBoxNoCB;
            GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(
                Localization.Get("TEXT_LEVELUP_LACK_CASH_TITLE"),
                Localization.Get("TEXT_LEVELUP_LACK_CASH_DESC"),
                SAUIMessageBox.E_BUTTON_TYPE.YesNo
            );

            GSingletonMono<GSoundManager>.Inst.Add(
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.POPUP)
            );
        }
        else {
            // Cash is taken off locally and the reward popup is shown at once with the box's
            // grade. The server reply later overwrites cash and the popup contents in
            // OnWebResponseBoxOpenCashCB.
            GSingletonMono<SAUserManager>.Inst.cash -= m_cvOpenCash.value;

            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(
                true,
                E_POPUP_TYPE.Fixed
            );

            SAWeb.Request<NetBase.BoxOpenImmediately.Req>(
                OnWebResponseBoxOpenCashCB,
                new NetBase.BoxOpenImmediately.Req(
                    m_nSlot
                )
            );

            // The slot is marked opened right after the request is sent, and the popup closes only
            // after that, while m_nSlot still names the slot.
            GSingletonMono<SAUserManager>.Inst.OpenBox(m_nSlot);

            Show(false, E_POPUP_TYPE.Total);

            GSingletonMono<GSoundManager>.Inst.Add(
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
            );
        }
	}
    /// <summary>
    /// Shared by the close button and by Update when the timer reaches zero.
    /// </summary>
    public void OnClickClose()
    {
        Show(false, E_POPUP_TYPE.Total);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE));
    }

    private void OnWebResponseBoxOpenCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        NetBase.BoxOpen.Ack ackBoxOpen = null;
        switch (SAWeb.Response(req, resp, ref ackBoxOpen))
        {
            case SAWeb.E_RESPONSE.Success:
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ackBoxOpen.Rewards.Type;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ackBoxOpen.Rewards.Grade;

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Gold,
                    0,
                    ackBoxOpen.Rewards.Gold
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Cash,
                    0,
                    ackBoxOpen.Rewards.Cash
                );

                if (null != ackBoxOpen.Rewards.Chars
                    && null != ackBoxOpen.Rewards.Chars.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Char,
                        ackBoxOpen.Rewards.Chars.Id,
                        ackBoxOpen.Rewards.Chars.Cnt,
                        ackBoxOpen.Rewards.Chars.Recv
                    );
                }
                if (null != ackBoxOpen.Rewards.Costumes
                    && null != ackBoxOpen.Rewards.Costumes.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Costume,
                        ackBoxOpen.Rewards.Costumes.Id,
                        ackBoxOpen.Rewards.Costumes.Cnt,
                        ackBoxOpen.Rewards.Costumes.Recv
                    );
                }
                if (null != ackBoxOpen.Rewards.Weapons
                    && null != ackBoxOpen.Rewards.Weapons.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Weapon,
                        ackBoxOpen.Rewards.Weapons.Id,
                        ackBoxOpen.Rewards.Weapons.Cnt,
                        ackBoxOpen.Rewards.Weapons.Recv
                    );
                }
                break;

            case SAWeb.E_RESPONSE.Local:
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Gold,
                    0,
                    12345
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Cash,
                    0,
                    67
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    1,
                    1
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    2,
                    2
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    3,
                    3
                );
                break;

            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
            case SAWeb.E_RESPONSE.Server:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }
    /// <summary>
    /// Reply handler for the cash open request. On success, the server's cash value replaces the
    /// local deduction, the reward popup is reset and given the reply's type and grade, gold and
    /// cash are always added, and characters, costumes and weapons are added only when both the
    /// group and its Id are present.
    /// </summary>
    private void OnWebResponseBoxOpenCashCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        NetBase.BoxOpenImmediately.Ack ackBoxOpenImmediately = null;
        switch (SAWeb.Response(req, resp, ref ackBoxOpenImmediately))
        {
            case SAWeb.E_RESPONSE.Success:
                GSingletonMono<SAUserManager>.Inst.cash = ackBoxOpenImmediately.Cash;

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)ackBoxOpenImmediately.Rewards.Type;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = ackBoxOpenImmediately.Rewards.Grade;

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Gold,
                    0,
                    ackBoxOpenImmediately.Rewards.Gold
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Cash,
                    0,
                    ackBoxOpenImmediately.Rewards.Cash
                );

                if (null != ackBoxOpenImmediately.Rewards.Chars
                    && null != ackBoxOpenImmediately.Rewards.Chars.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Char,
                        ackBoxOpenImmediately.Rewards.Chars.Id,
                        ackBoxOpenImmediately.Rewards.Chars.Cnt,
                        ackBoxOpenImmediately.Rewards.Chars.Recv
                    );
                }
                if (null != ackBoxOpenImmediately.Rewards.Costumes
                    && null != ackBoxOpenImmediately.Rewards.Costumes.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Costume,
                        ackBoxOpenImmediately.Rewards.Costumes.Id,
                        ackBoxOpenImmediately.Rewards.Costumes.Cnt,
                        ackBoxOpenImmediately.Rewards.Costumes.Recv
                    );
                }
                if (null != ackBoxOpenImmediately.Rewards.Weapons
                    && null != ackBoxOpenImmediately.Rewards.Weapons.Id)
                {
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                        NetBase.E_ITEM.Weapon,
                        ackBoxOpenImmediately.Rewards.Weapons.Id,
                        ackBoxOpenImmediately.Rewards.Weapons.Cnt,
                        ackBoxOpenImmediately.Rewards.Weapons.Recv
                    );
                }
                break;

            // Uses m_stBox, which is still set here because hiding the popup only releases the 3D
            // model.
            case SAWeb.E_RESPONSE.Local:
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stBox.boxGrade;

                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Gold,
                    0,
                    12345
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Cash,
                    0,
                    67
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    new int[] { 1, 2, 3 },
                    new int[] { 1, 2, 3 },
                    -1
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    2,
                    2
                );
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(
                    NetBase.E_ITEM.Char,
                    3,
                    3
                );
                break;

            // Web, JSON and server errors all end in a disconnect keyed by the request's URI.
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
            case SAWeb.E_RESPONSE.Server:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
        }
    }
}

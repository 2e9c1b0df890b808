/*
 * Displays one piece-shop entry in the lobby shop: a character, costume or weapon piece bundle
 * with its icon, name, piece progress toward the next level and a gold price. `type` must be set
 * before `data`, because `data` reads the CSV table chosen by `type`. `slot` must also be set
 * before `data`, because `data` runs `UpdateInfo`, whose `buyComplete` step toggles the button
 * object that `slot` chose through `buyType`. `OnClickBuy` sends a `ShopBuyGoods` request, and its
 * response marks the entry bought, grays it out and refreshes it.
 */
using UnityEngine;

public class SAUILobbyShopPieceItem : SAUILobbyShopItem
{
	public enum E_BUY_TYPE
	{
		Free,
		Ads,
		Price,

		Total
	}

	/// <summary>
	/// Chooses which CSV table `data` reads from and which `_UpdateInfo` helper `UpdateInfo` runs.
	/// </summary>
	public SACSVArenaUnlock.E_TYPE type { get; set; }

	/// <summary>
	/// Stored in `m_cvSlot`. Slot 0 becomes Free, 1 becomes Ads, and any other value, for example 3
	/// or a negative one, becomes Price.
	/// </summary>
	public int slot { 
		set { 
			m_cvSlot.value = value;

			switch(value)
			{
				case 0:		buyType = E_BUY_TYPE.Free;		break;
				case 1:		buyType = E_BUY_TYPE.Ads;		break;
				default:	buyType = E_BUY_TYPE.Price;		break;
			}
		}
		get { return m_cvSlot.value; }
	}

	/// <summary>
	/// Shows exactly one of `goFree`, `goAds` and `goPrice`, and remembers it in `m_goBuyType`,
	/// which `buyComplete` later hides or shows. Assigning the mode already held does nothing.
	/// </summary>
	public E_BUY_TYPE buyType
	{
		set 
		{ 
			if (m_eBuyType != value)
			{
				m_eBuyType = value;

				switch(m_eBuyType)
				{
					case E_BUY_TYPE.Free:
					{
						if (null != goPrice)
							goPrice.SetActive(false);

						if (null != goAds)
							goAds.SetActive(false);

						if (null != goFree)
							goFree.SetActive(true);

						// The notice is left as it is when `data` has not been set yet; otherwise
						// a free entry shows it until bought.
						if (null != m_stData)
							goNotice.SetActive(!m_stData.buyComplete);
						
						m_goBuyType = goFree;
					
					}	break;

					case E_BUY_TYPE.Ads:
					{
						if (null != goPrice)
							goPrice.SetActive(false);

						if (null != goAds)
							goAds.SetActive(true);

						if (null != goFree)
							goFree.SetActive(false);

						goNotice.SetActive(false);

						m_goBuyType = goAds;
					}	break;

					case E_BUY_TYPE.Price:
					{
						if (null != goPrice)
							goPrice.SetActive(true);
						
						if (null != goAds)
							goAds.SetActive(false);

						if (null != goFree)
							goFree.SetActive(false);

						goNotice.SetActive(false);

						m_goBuyType = goPrice;
					}	break;
				}
			}
			
		}
		get { return m_eBuyType; }
	}

	/// <summary>
	/// A non-null value looks up the CSV row by id for the current `type` and sets the icon path
	/// and name key, e.g. a Weapon row with icon W01 loads `UI/Textures/Weapon/W01`. A null value
	/// skips this, and `UpdateInfo` then returns at once.
	/// </summary>
	public SAUserManager.S_ShopPiece data
	{
		set 
		{ 
			m_stData = value;

			if (null != m_stData)
			{
				switch(type)
				{
					case SACSVArenaUnlock.E_TYPE.Character:
					{
						m_stCSVChar = GSingleton<SACSVManager>.Inst.character.GetData(m_stData.id);
						iconTexture = string.Format("UI/Textures/Char/{0}", m_stCSVChar.icon.value);
						uiLocalizeName.setKey = m_stCSVChar.name.value;
					}	break;

					case SACSVArenaUnlock.E_TYPE.Costume:
					{
						m_stCSVCostume = GSingleton<SACSVManager>.Inst.costume.GetData(m_stData.id);
						iconTexture = string.Format("UI/Textures/Costume/{0}", m_stCSVCostume.icon.value);
						uiLocalizeName.setKey = m_stCSVCostume.name.value;
					}	break;

					case SACSVArenaUnlock.E_TYPE.Weapon:
					{
						m_stCSVWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(m_stData.id);
						iconTexture = string.Format("UI/Textures/Weapon/{0}", m_stCSVWeapon.icon.value);
						uiLocalizeName.setKey = m_stCSVWeapon.name.value;
					}	break;
				}
			}

			UpdateInfo();
		}
	}
	
	/// <summary>
	/// Needs `data` and a buy mode set first, since it writes into `m_stData` and toggles
	/// `m_goBuyType`. A bought entry shows `goBuyComplete` and a grayscale background, and
	/// `OnClickBuy` ignores clicks on a grayscale background.
	/// </summary>
	public bool buyComplete 
	{
		set 
		{ 
			m_stData.buyComplete = value;

			goBuyComplete.SetActive(value);

			m_goBuyType.SetActive(!value);

			if (value)
			{
				uiSpriteBG.grayscale = 1.0f;
			}
			else
			{
				uiSpriteBG.grayscale = 0.0f;
			}
		}
	}

	/// <summary>
	/// Swaps the piece progress display for the max-level marker.
	/// </summary>
	private bool isMaxLevel
	{
		set
		{
			goMaxLevel.SetActive(value);
			goPiece.SetActive(!value);
		}
	}

	public UILabel uiLabelPieceAmout;
	public UIProgressBar uiProgressBarAmount;
	public GameObject goPiece;
	public GameObject goMaxLevel;
	public GameObject goBuyComplete;
	public GameObject goPrice;
	public GameObject goAds;
	public GameObject goFree;
	public GameObject goNotice;

	private GCryptValue<int> m_cvSlot;

	private SAUserManager.S_ShopPiece m_stData;
	private SACSVCharacter.S_Data m_stCSVChar;
	private SACSVCostume.S_Data m_stCSVCostume;
	private SACSVWeapon.S_Data m_stCSVWeapon;
	private GameObject m_goBuyType;
	/// <summary>
	/// Total means no mode chosen yet, so the first `buyType` assignment always runs its switch.
	/// </summary>
	private E_BUY_TYPE m_eBuyType = E_BUY_TYPE.Total;

	/// <summary>
	/// Refreshes progress, bought state and price. The amount and unit price come from config
	/// values chosen by the item kind in `m_stData.type`, not by `type`: an amount of 10 at 50 each
	/// gives price 500, labels "500" and "x 10". Kinds other than Char and Weapon keep both at 0,
	/// so the price is 0.
	/// </summary>
	public void UpdateInfo()
	{
		if (null == m_stData)
			return;

		switch (type)
		{
			case SACSVArenaUnlock.E_TYPE.Character:		_UpdateInfoChar();		break;
			case SACSVArenaUnlock.E_TYPE.Costume:		_UpdateInfoCostume();	break;
			case SACSVArenaUnlock.E_TYPE.Weapon:		_UpdateInfoWeapon();	break;
		}

		buyComplete = m_stData.buyComplete;	

		// Lets the shop recount its piece notices now that this entry's bought state is applied.
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().UpdatePieceNotice();

		// Runs after `buyComplete` is applied, so a bought entry loses its notice even when the
		// Free mode had shown it.
		if (m_stData.buyComplete)
		{
			goNotice.SetActive(false);
		}

		int nAmount = 0;
		int nPrice = 0;
		switch(m_stData.type)
		{
			case NetBase.E_ITEM.Char:
			{
				nAmount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_CHAR_AMOUNT);
				nPrice = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_CHAR_PRICE);
			}	break;

			case NetBase.E_ITEM.Weapon:
			{
				nAmount = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_WEAPON_AMOUNT);
				nPrice = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.SHOP_PIECE_WEAPON_PRICE);
			}	break;
		}

		_SetIconPrice(SACSVShop.E_PRICE.Gold);
		price = nAmount * nPrice;
		uiLabelPrice.text = string.Format("{0:N0}", price);
		uiLabelAmount.text = string.Format("x {0:N0}", nAmount);
	}

	/// <summary>
	/// Piece progress toward the next character level: with 30 pieces and a level row needing 50,
	/// the label reads "30 / 50" and the bar 0.6. The float casts keep the ratio from truncating to
	/// 0. At or above the table's max level, the label reads "30 / MAX" and the bar is full.
	/// </summary>
	private void _UpdateInfoChar()
	{
		int nLv = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value, 1);
		var stCSVCharLevel = GSingleton<SACSVManager>.Inst.characterLevel.GetData(m_stCSVChar.id.value, nLv);
		int nAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(m_stCSVChar.id.value);

		if (GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(m_stCSVChar.id.value) <= nLv)
		{
			isMaxLevel = true;
			uiLabelPieceAmout.text = string.Format("{0} / MAX", nAmount);
			uiProgressBarAmount.value = 1;
		}
		else
		{
			isMaxLevel = false;
			uiLabelPieceAmout.text = string.Format("{0} / {1}", nAmount, stCSVCharLevel.pieceAmount.value);
			uiProgressBarAmount.value = (float)nAmount / (float)stCSVCharLevel.pieceAmount.value;
		}

		// Refreshes the lobby menu's character notice count after the piece count is shown.
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
	}

	/// <summary>
	/// Costume counterpart of `_UpdateInfoChar`, reading the costume level and piece tables and
	/// refreshing the costume notice count.
	/// </summary>
	private void _UpdateInfoCostume()
	{
		int nLv = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value, 0);
		var stCSVCostumeLevel = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(m_stCSVCostume.id.value, nLv);
		int nAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(m_stCSVCostume.id.value);

		if (GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(m_stCSVCostume.id.value) <= nLv)
		{
			isMaxLevel = true;
			uiLabelPieceAmout.text = string.Format("{0} / MAX", nAmount);
			uiProgressBarAmount.value = 1;
		}
		else
		{
			isMaxLevel = false;
			uiLabelPieceAmout.text = string.Format("{0} / {1}", nAmount, stCSVCostumeLevel.pieceAmount.value);
			uiProgressBarAmount.value = (float)nAmount / (float)stCSVCostumeLevel.pieceAmount.value;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Costume);
	}

	/// <summary>
	/// Weapon counterpart of `_UpdateInfoChar`, reading the weapon tables and refreshing the weapon
	/// notice count.
	/// </summary>
	private void _UpdateInfoWeapon()
	{
		int nLv = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value, 1);
		var stCSVWeaponLevel = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(m_stCSVWeapon.id.value, nLv);
		int nAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(m_stCSVWeapon.id.value);

		if (GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(m_stCSVWeapon.id.value) <= nLv)
		{
			isMaxLevel = true;
			uiLabelPieceAmout.text = string.Format("{0} / MAX", nAmount);
			uiProgressBarAmount.value = 1;
		}
		else
		{
			isMaxLevel = false;
			uiLabelPieceAmout.text = string.Format("{0} / {1}", nAmount, stCSVWeaponLevel.pieceAmount.value);
			uiProgressBarAmount.value = (float)nAmount / (float)stCSVWeaponLevel.pieceAmount.value;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
	}

	/// <summary>
	/// In Ads mode the background is forced to grayscale every frame, so once a frame has run, the
	/// grayscale check in `OnClickBuy` ends an ads click right after its toast.
	/// </summary>
	private void Update()
	{
		switch (m_eBuyType)
		{
			case E_BUY_TYPE.Ads:		uiSpriteBG.grayscale = 1;		break;
		}
	}

	/// <summary>
	/// Ads mode shows a toast first; then any grayscale background, whether from a purchase or from
	/// Ads mode, ends the click. Free and Price both show the wait popup and request `ShopBuyGoods`
	/// with the shop CSV id. Price first checks that the user's gold covers `price`, and shows a
	/// lack-of-gold toast and stops if not.
	/// </summary>
	public override void OnClickBuy()
	{
		if (E_BUY_TYPE.Ads == m_eBuyType)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
		}

		if (Mathf.Approximately(uiSpriteBG.grayscale, 1))
		{
			return;
		} 

		switch(m_eBuyType)
		{
			case E_BUY_TYPE.Free:
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				SAWeb.Request<NetBase.ShopBuyGoods.Req>(OnWebResponseBuyCB, new NetBase.ShopBuyGoods.Req(csv.id.value));
			}	break;

			case E_BUY_TYPE.Ads:
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			}	break;

			case E_BUY_TYPE.Price:
			{
				if (GSingletonMono<SAUserManager>.Inst.gold < price)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_SHOP_LACK_GOLD"));
					return;
				}
				
				GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
				SAWeb.Request<NetBase.ShopBuyGoods.Req>(OnWebResponseBuyCB, new NetBase.ShopBuyGoods.Req(csv.id.value));
			}	break;
		}
	}

	/// <summary>
	/// Runs the base response handling first, then sets every item-count flag for recount, marks
	/// this entry bought and refreshes it.
	/// </summary>
	protected override void OnWebResponseBuyCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		base.OnWebResponseBuyCB(req, resp);

		GSingletonMono<SAItemCountManager>.Inst.updateFlags = SAItemCountManager.E_FLAG.Total;
		buyComplete = true;
		UpdateInfo();
	}

	/// <summary>
	/// Closes the message box, queues the Gold tab through `tabNext`, then switches the lobby to
	/// the shop.
	/// </summary>
	void _OnMessageBoxOkCB()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().Show(false, GUIBase.E_POPUP_TYPE.Popup, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().tabNext = SACSVShop.E_TAB.Gold;
		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;
	}
}

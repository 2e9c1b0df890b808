/*
 * One shop entry view. Assigning csv fills the name, amount, icon and price, and UpdatePrice
 * chooses between a store-product price from LCSdkManager and an in-game gold or cash price.
 * OnClickBuy either starts a store purchase through LCSdkManager or checks the player's funds and
 * sends a ShopBuyGoods web request. OnWebResponseBuyCB applies the result to SAUserManager,
 * opening SAUIOpenBox for box items. The SAUIWait popup opened at the start of a purchase is
 * closed by a failed funds check, a failed store purchase or the web response.
 */
using UnityEngine;
using System;

public class SAUILobbyShopItem : GUIBase
{
	// Property
	public SACSVShop.S_Data csv
	{
		get
		{
			return m_stCSV;
		}
		set
		{
			m_stCSV = value;

			uiLocalizeName.setKey = m_stCSV.name.value;
			// N0 adds group separators for the current culture, e.g. 1500 becomes "x 1,500".
			uiLabelAmount.text = string.Format("x {0:N0}", m_stCSV.amount.value);

			// The CSV image is shown as a sprite here.
			iconSprite = m_stCSV.image.value;
			// Stored in the GCryptValue field; OnClickBuy compares it with the player's gold or
			// cash.
			price = m_stCSV.price.value;

			UpdatePrice();
		}
	}

	protected string iconSprite
	{
		set
		{
			// The sprite and texture icons are mutually exclusive; setting one hides the other.
			uiSpriteIcon.gameObject.SetActive(true);
			uiSpriteIcon.spriteName = value;
			uiTextureIcon.gameObject.SetActive(false);
		}
	}

	protected string iconTexture
	{
		set
		{
			uiSpriteIcon.gameObject.SetActive(false);
			uiTextureIcon.gameObject.SetActive(true);
			// Resources.Load returns null when no asset exists at the path, which leaves the
			// texture empty.
			uiTextureIcon.mainTexture = Resources.Load<Texture>(value);
		}
	}

	public int price
	{
		get
		{
			return m_cvPrice.value;
		}
		set
		{
			m_cvPrice.value = value;
		}
	}

	// Interface
	public void UpdatePrice()
	{
		// A non-empty product id makes this a store item priced by LCSdkManager; otherwise it is
		// priced in gold or cash from the CSV.
		if (false == String.IsNullOrEmpty(m_stCSV.product.value))
		{
			// Cleared first, so nothing stale is shown when the product is not found.
			uiSpritePrice.spriteName = String.Empty;
			uiLabelPrice.text = String.Empty;

			LCSdkManager.S_Product data = GSingletonMono<LCSdkManager>.Inst.GetProduct(m_stCSV.product.value);
			if (null != data)
			{
				uiSpritePrice.spriteName = String.Empty;
				uiLabelPrice.text = data.price;

				// Grayscale 0 marks the item as buyable.
				uiSpriteBG.grayscale = 0.0f;
			}
			else
			{
				// Grayscale 1 marks the item as unavailable; OnClickBuy returns early for it.
				uiSpriteBG.grayscale = 1.0f;
			}
		}
		else
		{
			// Both this call and the switch below set the same currency sprite; other price types
			// leave the sprite unchanged.
			_SetIconPrice(m_stCSV.priceType.value);

			switch (m_stCSV.priceType.value)
			{
			case SACSVShop.E_PRICE.Gold:
				{
					uiSpritePrice.spriteName = "ui_icon_coin_00";
				}
				break;
			case SACSVShop.E_PRICE.Cash:
				{
					uiSpritePrice.spriteName = "ui_icon_jam_00";
				}
				break;
			}
			uiLabelPrice.text = string.Format("{0:N0}", m_stCSV.price.value);

			uiSpriteBG.grayscale = 0.0f;
		}
	}

	public virtual void OnClickBuy()
	{
		// Mathf.Approximately avoids exact float comparison on the grayscale value set by
		// UpdatePrice.
		if (Mathf.Approximately(uiSpriteBG.grayscale, 1.0f))
			return;

		// The wait popup is shown before the currency checks, so the early returns below for lack
		// of funds close it again.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		if (false == String.IsNullOrEmpty(m_stCSV.product.value))
		{
			// OnBillingBuyCB closes the wait popup only when the store purchase fails.
			GSingletonMono<LCSdkManager>.Inst.Buy(m_stCSV.product.value, OnBillingBuyCB);
		}
		else
		{
			// Price types other than Gold and Cash skip the funds check.
			switch (m_stCSV.priceType.value)
			{
			case SACSVShop.E_PRICE.Gold:
				{
					if (GSingletonMono<SAUserManager>.Inst.gold < price)
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(
							string.Empty, Localization.Get("TEXT_SHOP_LACK_GOLD"), SAUIMessageBox.E_BUTTON_TYPE.OK);
						GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
						return;
					}
				}
				break;
			case SACSVShop.E_PRICE.Cash:
				{
					if (GSingletonMono<SAUserManager>.Inst.cash < price)
					{
						GSingletonMono<GUIManager>.Inst.Get<SAUIMessageBox>().SetText(
							string.Empty, Localization.Get("TEXT_SHOP_LACK_CASH"), SAUIMessageBox.E_BUTTON_TYPE.OK);
						GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
						return;
					}
				}
				break;
            }
			// The request carries the CSV row id; OnWebResponseBuyCB handles the reply.
			SAWeb.Request<NetBase.ShopBuyGoods.Req>(OnWebResponseBuyCB,
				new NetBase.ShopBuyGoods.Req(m_stCSV.id.value));
		}
	}

	protected void _SetIconPrice(SACSVShop.E_PRICE priceType)
	{
		switch (priceType)
		{
		case SACSVShop.E_PRICE.Gold:
			{
				uiSpritePrice.spriteName = "ui_icon_coin_00";
			}
			break;
		case SACSVShop.E_PRICE.Cash:
			{
				uiSpritePrice.spriteName = "ui_icon_jam_00";
			}
			break;
		}
	}

	private void OnBillingBuyCB(LCSdkManager.E_RESULT_BUY result, string receipt)
	{
		// On Success, this method does nothing, and the receipt is not read here.
		if (LCSdkManager.E_RESULT_BUY.Success != result)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}

	protected virtual void OnWebResponseBuyCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		// The wait popup is closed first, whatever the response outcome.
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		NetBase.ShopBuyGoods.Ack ack = null;

		switch (SAWeb.Response<NetBase.ShopBuyGoods.Ack>(req, resp, out ack))
		{
		case SAWeb.E_RESPONSE.Success:
			{
                if (m_stCSV.itemType.value == NetBase.E_ITEM.Box)
                {
                    // For boxes, balances are set to the totals minus the box's reward amounts,
                    // e.g. ack.Gold 1200 with reward gold 200 gives 1000.
                    GSingletonMono<SAUserManager>.Inst.gold = ack.Gold - ack.Rewards.Gold;
                    GSingletonMono<SAUserManager>.Inst.cash = ack.Cash - ack.Rewards.Cash;

                    // Reset runs before type, grade and Show; the rewards are added only after the
                    // popup is shown.
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = NetBase.E_BOX_TYPE.Normal;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = m_stCSV.itemValue.value;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, ack.Rewards.Gold);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, ack.Rewards.Cash);

                    // Each reward list is passed whole, with its counts and Recv, when present.
                    if (null != ack.Rewards.Chars && null != ack.Rewards.Chars.Id)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char,
                            ack.Rewards.Chars.Id, ack.Rewards.Chars.Cnt, ack.Rewards.Chars.Recv);
                    }

                    if (null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume,
                            ack.Rewards.Costumes.Id, ack.Rewards.Costumes.Cnt, ack.Rewards.Costumes.Recv);
                    }

                    if (null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon,
                            ack.Rewards.Weapons.Id, ack.Rewards.Weapons.Cnt, ack.Rewards.Weapons.Recv);
                    }
                }
                else
                {
                    // Non-box purchases apply only the first id and count of each reward list, and
                    // skip lists that are missing or empty.
                    if (null != ack.Rewards.Chars && null != ack.Rewards.Chars.Id && 0 < ack.Rewards.Chars.Id.Length)
                        GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(ack.Rewards.Chars.Id[0], ack.Rewards.Chars.Cnt[0]);

                    if (null != ack.Rewards.Costumes && null != ack.Rewards.Costumes.Id && 0 < ack.Rewards.Costumes.Id.Length)
                        GSingletonMono<SAUserManager>.Inst.UpdateCostumePiece(ack.Rewards.Costumes.Id[0], ack.Rewards.Costumes.Cnt[0]);

                    if (null != ack.Rewards.Weapons && null != ack.Rewards.Weapons.Id && 0 < ack.Rewards.Weapons.Id.Length)
                        GSingletonMono<SAUserManager>.Inst.UpdateWeaponPiece(ack.Rewards.Weapons.Id[0], ack.Rewards.Weapons.Cnt[0]);

                    // Non-box purchases take the returned totals as they are.
                    GSingletonMono<SAUserManager>.Inst.gold = ack.Gold;
                    GSingletonMono<SAUserManager>.Inst.cash = ack.Cash;
                }
			}
			break;
		case SAWeb.E_RESPONSE.Local:
			{
			}
			break;
		case SAWeb.E_RESPONSE.Server:
		case SAWeb.E_RESPONSE.Web:
		case SAWeb.E_RESPONSE.Json:
			{
				// Server, Web and Json errors disconnect using the request URI; Local and
				// Redirects do nothing.
				SAWeb.Disconnect(req.Uri.ToString());
			}
			break;
		case SAWeb.E_RESPONSE.Redirects:
			{
			}
			break;
		}
	}

	// UI
	// Member
	public UILabel uiLabelName;
	public UILabel uiLabelAmount;
	public UILabel uiLabelPrice;

    public UISprite uiSpriteIcon;
    public UITexture uiTextureIcon;

	public UISprite uiSpritePrice;
	public UISprite uiSpriteBG;

	public UILocalize uiLocalizeName;

	/// <summary>
	/// Row set through csv; UpdatePrice and OnClickBuy read it directly.
	/// </summary>
	private SACSVShop.S_Data m_stCSV;
	/// <summary>
	/// Backing store for price.
	/// </summary>
	private GCryptValue<int> m_cvPrice;
}

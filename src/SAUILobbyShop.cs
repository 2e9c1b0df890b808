/*
 * Lobby shop panel with one item grid per tab. Awake builds the Package, Box, Gold and Cash grids
 * once from SACSVShop tab data and selects the Piece tab. The Piece grid is rebuilt from
 * SAUserManager's shop pieces on every Show or UpdateList whenever the piece count changes, and
 * its item data is refreshed on every such call. Item views are taken from GUIManager's pool and
 * kept per tab in m_hashList. While the panel is shown, a one-second repeating invoke updates the
 * countdown to the daily reset hour. The free-piece notice depends on whether the piece in slot 0
 * is still unbought.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUILobbyShop : GUIBase
{
	// Property
	public SACSVShop.E_TAB tabNext
	{
		get;
		set;
	}

	public SACSVShop.E_TAB tab
	{
		get
		{
			return m_eTab;
		}	
		set
		{
			// The setter acts only for Piece, and only when the tab actually changes; assigning
			// any other value leaves m_eTab and the view untouched.
			if (value == SACSVShop.E_TAB.Piece)
			{
				if (m_eTab != value)
				{
					int tab = _GetSelTab(value);
			
					// The loop runs to uiGrid.Length but also indexes goTab and uiScrollView, so
					// those arrays must be at least as long. The selected page is activated, and
					// the background drag area is pointed at that page's scroll view.
					for (int loop = 0; loop < uiGrid.Length; ++loop)
					{
						if (tab == loop)
						{
							goTab[loop].SetActive(true);
							uiDragScrollViewBG.scrollView = uiScrollView[loop];
						}
						else
						{
							goTab[loop].SetActive(false);
						}
					}

					if (value == SACSVShop.E_TAB.Piece)
					{
						_SetList(SACSVShop.E_TAB.Piece);
					}

					// Sets each toggle to match the selected index, one state per tab.
					for (int loop = 0; loop < uiToggleTab.Length; ++loop)
					{
						if (loop == tab)
						{
							uiToggleTab[loop].Set(true, false);
						}
						else
						{
							uiToggleTab[loop].Set(false, false);
						}
					}

					// m_eTab is updated only after the page is built and the toggles are set.
					m_eTab = value;
				}	
			}		
		}
	}

	public int freeItemCount
	{
		get
		{
			// Only slot 0 is checked. The result is 1 when that piece exists and is not yet
			// bought, and 0 otherwise, including when the slot is empty.
			SAUserManager.S_ShopPiece piece = GSingletonMono<SAUserManager>.Inst.GetShopPiece(0);

			if (null != piece && false == piece.buyComplete)
			{
				return 1;
			}
			return 0;
		}
	}

	public bool hasNewItem
	{
		get
		{
			return m_IsHasNewItem;
		}
		// Setting true also writes "N" to the notice label. Setting false leaves the label text
		// for UpdatePieceNotice or OnClickTabPiece to replace.
		set
		{
			m_IsHasNewItem = value;
			if (true == value)
			{
				uiLabelNotice.text = "N";
			}
		}
	}

	// Method
	public override void Awake()
	{
		base.Awake();

		_FitPosition();

		SAUIFitManager kFitManager = GSingletonMono<SAUIFitManager>.Inst;
		kFitManager.callbackResize = System.Delegate.Combine(kFitManager.callbackResize, new System.Action(_FitPosition)) as System.Action;

		// The non-Piece grids are built only here, from CSV data; Show rebuilds only the Piece
		// grid.
		_SetList(SACSVShop.E_TAB.Package);
		_SetList(SACSVShop.E_TAB.Box);
		_SetList(SACSVShop.E_TAB.Gold);
		_SetList(SACSVShop.E_TAB.Cash);

		tabNext = SACSVShop.E_TAB.Total;

		// m_eTab starts as Total, so this counts as a change: the setter activates the Piece page,
		// builds its grid and sets its toggle.
		tab = SACSVShop.E_TAB.Piece;
		uiToggleTab[_GetSelTab(m_eTab)].Set(true, false);

		// Every tab toggle component is disabled, then only the Piece one is enabled again.
		for (int i = 0; i < uiToggleTab.Length; i++)
		{
			uiToggleTab[i].enabled = false;
		}
		uiToggleTab[_GetSelTab(m_eTab)].enabled = true;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (false == base.Show(IsShow, ePopup, eType))
			return false;

		if (true == IsShow)
		{
			UpdatePieceNotice();

			// Runs on every show. _SetList rebuilds the views only when the piece count has
			// changed, but always reloads each piece's data.
			_SetList(SACSVShop.E_TAB.Piece);

			// 화면 전환.
			if (tabNext != SACSVShop.E_TAB.Total)
			{
				tab = tabNext;
				tabNext = SACSVShop.E_TAB.Total;
			}

			// Cancelling first keeps a repeated Show from stacking a second repeating invoke. The
			// zero delay fills the countdown label at once, then every second after.
			CancelInvoke("_OnInvokePieceResetTime");
			InvokeRepeating("_OnInvokePieceResetTime", 0.0f, 1.0f);
		}
		else
		{
			CancelInvoke("_OnInvokePieceResetTime");
		}
		return true;
	}

	/// <summary>
	/// Does nothing unless the panel is shown and on the Piece tab.
	/// </summary>
	public void UpdateList()
	{
		if (false == isShow)
		{
			return;
		}

		if (m_eTab != SACSVShop.E_TAB.Piece)
		{
			return;
		}

		_SetList(SACSVShop.E_TAB.Piece);
	}

	public void UpdatePieceNotice()
	{
		int cnt = freeItemCount;

		if (0 == cnt)
		{
			goNotice.SetActive(false);
		}
		else
		{
			// "N" wins over the count while a new item is flagged.
			uiLabelNotice.text = (true == m_IsHasNewItem) ? "N" : cnt.ToString();
			// A sold-out free piece hides the notice even though its label was just updated.
			goNotice.SetActive(false == GSingletonMono<SAItemCountManager>.Inst.isFreePieceSoldOut);
		}
	}

	private int _GetSelTab(SACSVShop.E_TAB tab)
	{
		// Enum value n maps to index n-1 into uiGrid, goTab, uiScrollView and uiToggleTab; value 1
		// gives index 0.
		return (int)tab - 1;
	}

	private void _SetList(SACSVShop.E_TAB tab)
	{
		int selTab = _GetSelTab(tab);

		List<SAUILobbyShopItem> kList = null;

		// Lists are created lazily and kept per tab, so later calls clear and refill the same list
		// object.
		if (m_hashList.TryGetValue(tab, out kList) == false)
		{
			kList = new List<SAUILobbyShopItem>();
			m_hashList.Add(tab, kList);
		}

		if (tab == SACSVShop.E_TAB.Piece)
		{
			// Rebuilds only when SAUserManager's piece count differs from the list size; e.g. with
			// 3 views and a count of 4, all 3 are hidden, the list is cleared and 4 new views are
			// made.
			if (GSingletonMono<SAUserManager>.Inst.shopPIeceCount != kList.Count)
			{
				// 다시 세팅.
				if (0 < kList.Count)
				{
					for (int i = 0, count = kList.Count; i < count; ++i)
					{
						kList[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
					}
					kList.Clear();
				}

				for (int i = 0, count = GSingletonMono<SAUserManager>.Inst.shopPIeceCount; i < count; ++i)
				{
					SAUILobbyShopPieceItem kItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPieceItem>(E_SHOW_TYPE.Default);

					// Views are named by zero-padded slot, e.g. slot 7 becomes "007".
					kItem.name = i.ToString("000");
					kItem.slot = i;
					kItem.csv = GSingleton<SACSVManager>.Inst.shop.GetData(
						GSingleton<SACSVManager>.Inst.shop.GetPieceID(i));
					// Parenting under the grid and resetting the local transform leaves placement
					// to the grid reposition below.
					kItem.tmCache.parent = uiGrid[selTab].transform;
					kItem.tmCache.localPosition = Vector3.zero;
					kItem.tmCache.localRotation = Quaternion.identity;
					kItem.tmCache.localScale = Vector3.one;
					kItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

					if (1 == i)
					{
						// 0표시일때 UV 돌아가는거 유지시키기.
						kItem.parent = null;
						// The slot-1 view has its parent property cleared and is made invisible,
						// but it stays in the list, so list indexes still equal slot numbers in
						// the data loop below.
						kItem.visible = false;
					}

					kList.Add(kItem);
				}

				// Asks the grid to lay out the newly added children.
				uiGrid[selTab].repositionNow = true;
			}

			for (int i = 0, count = kList.Count; i < count; ++i)
			{
				// A null entry leaves that view's previous type and data unchanged.
				SAUserManager.S_ShopPiece data = GSingletonMono<SAUserManager>.Inst.GetShopPiece(i);

				if (null != data)
				{
					SAUILobbyShopPieceItem kItem = kList[i] as SAUILobbyShopPieceItem;

					// Item types other than Char, Costume and Weapon leave kItem.type as it was;
					// data is assigned after the type.
					switch (data.type)
					{
					case NetBase.E_ITEM.Char:
						{
							kItem.type = SACSVArenaUnlock.E_TYPE.Character;
						}
						break;
					case NetBase.E_ITEM.Costume:
						{
							kItem.type = SACSVArenaUnlock.E_TYPE.Costume;
						}
						break;
					case NetBase.E_ITEM.Weapon:
						{
							kItem.type = SACSVArenaUnlock.E_TYPE.Weapon;
						}
						break;
					}

					kItem.data = data;
				}
			}
		}
		else
		{
			// Non-Piece tabs are always cleared and rebuilt in full.
			if (0 < kList.Count)
			{
				for (int i = 0, count = kList.Count; i < count; ++i)
				{
					kList[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
				}
				kList.Clear();
			}

			List<int> kIDList = GSingleton<SACSVManager>.Inst.shop.GetDataTab(tab);

			if (null == kIDList)
			{
				// With no ids for the tab, the list stays empty and the grid is not repositioned.
				return;
			}

			for (int i = 0, count = kIDList.Count; i < count; ++i)
			{
				SACSVShop.S_Data csv = GSingleton<SACSVManager>.Inst.shop.GetData(kIDList[i]);

				// Package rows use the package item view; all other tabs use the base shop item.
				if (tab == SACSVShop.E_TAB.Package)
				{
					SAUILobbyShopPackageItem kItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopPackageItem>(E_SHOW_TYPE.Default);

					// Named by CSV id, e.g. id 12 becomes "012".
					kItem.name = kIDList[i].ToString("000");
					kItem.csv = csv;
					kItem.tmCache.parent = uiGrid[selTab].transform;
					kItem.tmCache.localPosition = Vector3.zero;
					kItem.tmCache.localRotation = Quaternion.identity;
					kItem.tmCache.localScale = Vector3.one;
					kItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

					kList.Add(kItem);
				}
				else
				{
					SAUILobbyShopItem kItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyShopItem>(E_SHOW_TYPE.Default);

					kItem.name = kIDList[i].ToString("000");
					kItem.csv = csv;
					kItem.tmCache.parent = uiGrid[selTab].transform;
					kItem.tmCache.localPosition = Vector3.zero;
					kItem.tmCache.localRotation = Quaternion.identity;
					kItem.tmCache.localScale = Vector3.one;
					kItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

					kList.Add(kItem);
				}
			}

			uiGrid[selTab].repositionNow = true;
		}
	}

	private void _FitPosition()
	{
		// Only tmAnchor's y changes; x and z are kept. _IPhoneX and any unlisted ratio use the
		// _16x9 default.
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			{
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x, -311.0f, tmAnchor.localPosition.z);
			}
			break;
		case SAUIFitManager.E_RATIO._4x3:
			{
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x, -160.0f, tmAnchor.localPosition.z);
			}
			break;
		case SAUIFitManager.E_RATIO._16x9:
		default:
			{
				tmAnchor.localPosition = new Vector3(tmAnchor.localPosition.x, -351.0f, tmAnchor.localPosition.z);
			}
			break;
		}
	}

	// UI

	public void OnClickTabPackage()
	{
		// The Package, Box, Gold and Cash tab clicks show only a toast and never change the tab.
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_SHOP_CATEGORY_PACKAGE_DESC"));
	}

	public void OnClickTabPiece()
	{
		// Clearing the flag does not touch the label, so "1" is written first; UpdatePieceNotice
		// then replaces it with the count or hides the notice when the count is 0.
		hasNewItem = false;
		uiLabelNotice.text = "1";
		UpdatePieceNotice();

		// The click sound is skipped only when the current tab is Package.
		if (tab != SACSVShop.E_TAB.Package)
		{
			GSingletonMono<GSoundManager>.Inst.Add(
				GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}

		// When already on Piece, the setter treats this as no change.
		tab = SACSVShop.E_TAB.Piece;
	}

	public void OnClickTabBox()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
	}

	public void OnClickTabGold()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_SHOP_CATEGORY_GOLD_DESC"));
	}

	public void OnClickTabCash()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show(Localization.Get("TEXT_SHOP_CATEGORY_JEWEL_DESC"));	
	}

	private void _OnInvokePieceResetTime()
	{
		// The current time is converted to UTC and shifted by nine hours; the reset hour is
		// measured on that shifted clock.
		System.DateTime dtUtcNow = System.TimeZoneInfo.ConvertTimeToUtc(GDateTime.Now).AddHours(9.0);

		// The config value becomes the hour of the target time, so it must be 0–23 or the DateTime
		// constructor throws ArgumentOutOfRangeException.
		int timeTarget = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET);

		System.DateTime dtTarget = new System.DateTime(dtUtcNow.Year, dtUtcNow.Month, dtUtcNow.Day, timeTarget, 0, 0);

		int remainTime = (int)(dtTarget - dtUtcNow).TotalSeconds;

		// A reset hour that has passed, or is exactly now, moves to the next day: at shifted 14:30
		// with reset hour 5, today's 05:00 is -34200 s away, so tomorrow's 05:00 gives 52200 s.
		if (0 >= remainTime)
		{
			// 다음날
			dtTarget = dtTarget.AddDays(1.0);
			remainTime = (int)(dtTarget - dtUtcNow).TotalSeconds;
		}

		// Localized prefix followed by SAConfig's formatting of the remaining seconds.
		uiLabelTime.text = string.Format("{0}{1}", Localization.Get("TEXT_SHOP_CATEGORY_PIECE_DESC"), SAConfig.TimeToString(remainTime));

		if (0 >= remainTime)
		{
			hasNewItem = true;
		}
	}
	// Member
	public UIToggle[] uiToggleTab;
	public UIGrid[] uiGrid;
	public UnityEngine.GameObject[] goTab;

	public UnityEngine.GameObject goNotice;
	public UILabel uiLabelTime;
	/// <summary>
	/// Starting as Total makes the first assignment of Piece in Awake count as a change.
	/// </summary>
	private SACSVShop.E_TAB m_eTab = SACSVShop.E_TAB.Total;

	public UILabel uiLabelNotice;

	/// <summary>
	/// Per-tab cache of the item views currently placed under each grid.
	/// </summary>
	private Dictionary<SACSVShop.E_TAB,
		List<SAUILobbyShopItem>> m_hashList = new Dictionary<SACSVShop.E_TAB, List<SAUILobbyShopItem>>();

	public UIScrollView[] uiScrollView;

	public UIDragScrollView uiDragScrollViewBG;

	public Transform tmAnchor;

	/// <summary>
	/// Starts true, so the notice reads "N" until the Piece tab is clicked.
	/// </summary>
	private bool m_IsHasNewItem = true;
}

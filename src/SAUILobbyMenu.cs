/*
 * Lobby main menu panel. It keeps one central button in one of three states: mode select, team
 * make or search. The state follows the team-make popup and the Photon room state, and is
 * re-evaluated on every Update and every Show. It keeps the character, friend, weapon and shop
 * notice badges in step with SAItemCountManager and the SAUILobbyShop panel. Its menu buttons set
 * SAUISceneLobby.menu or open the rank popup, and its transforms are laid out per screen ratio at
 * Awake and again on every SAUIFitManager resize callback.
 */
using UnityEngine;

public class SAUILobbyMenu : GUIBase
{
	// Method
	public override void Awake()
	{
		base.Awake();

		// Places the transforms for the current screen ratio now; the subscription below repeats
		// this whenever SAUIFitManager invokes callbackResize.
		_FitPosition();

		SAUIFitManager kFitManager = GSingletonMono<SAUIFitManager>.Inst;

		// Delegate.Combine appends _FitPosition after any handlers already registered, so they
		// keep running; when callbackResize is null the result is just this handler.
		kFitManager.callbackResize = System.Delegate.Combine(kFitManager.callbackResize, new System.Action(_FitPosition)) as System.Action;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// The panel refreshes only when the base Show succeeds; a false result is passed straight
		// back without touching the buttons or badges.
		if (true == base.Show(IsShow, ePopup, eType))
		{
			if (true == IsShow)
			{
				// Calls Update directly so the button state is right on the first visible frame
				// rather than after the next frame tick.
				Update();

				// Each badge is refreshed by its own flag; E_FLAG.Total is not passed, because
				// UpdateNoticeCount does nothing for it.
				UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
				UpdateNoticeCount(SAItemCountManager.E_FLAG.Friend);
				UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
				UpdateNoticeCount(SAItemCountManager.E_FLAG.Shop);
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// Unity also calls this every frame while the component is enabled. An open team-make popup
	/// takes priority, and its type and mapID are mirrored. Otherwise, being in a Photon room means
	/// Search with the popup's last mapID. Failing both, Total with map 0 falls into
	/// SetButtonMode's default branch and shows the mode-select button.
	/// </summary>
	private void Update()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
		{
			SetButtonMode(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().type, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
		}
		else
		{
			if (true == GSingletonPun<GPhotonManager>.Inst.inRoom)
			{
				// 맵 선택중에 로비씬으로는 아직 없다.
				SetButtonMode(SAUITeamMakePopup.E_TYPE.Search, GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
			}
			else
			{
				SetButtonMode(SAUITeamMakePopup.E_TYPE.Total, 0);
			}
		}
	}

	public void SetButtonMode(SAUITeamMakePopup.E_TYPE type, int mapID)
	{
		// Exactly one of the three button roots is active after any call: Team and Search have
		// their own branches, and every other type, Total included, shows mode select.
		switch (type)
		{
		case SAUITeamMakePopup.E_TYPE.Team:
			{
				goModeSelect.SetActive(false);
				goTeamMake.SetActive(true);
				goSearch.SetActive(false);
			}
			break;
		case SAUITeamMakePopup.E_TYPE.Search:
			{
				goModeSelect.SetActive(false);
				goTeamMake.SetActive(false);
				goSearch.SetActive(true);

				// The mode-name label key is looked up through SACSVMap from the team-make popup's
				// current mapID.
				uiLocalizeModeName.setKey = SACSVMap.GetMapNameID(GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID);
			}
			break;
		default:
			{
				goModeSelect.SetActive(true);
				goTeamMake.SetActive(false);
				goSearch.SetActive(false);
			}
			break;
		}
	}

	public void UpdateNoticeCount(SAItemCountManager.E_FLAG type)
	{
		switch (type)
		{
		case SAItemCountManager.E_FLAG.Char:
			{
				// The badge is shown only for a positive count. The label is written even for
				// zero, so it is already correct when the badge next appears.
				int count = GSingletonMono<SAItemCountManager>.Inst.creatorNoticeCount;

				goCreatorNoticeCount.SetActive(0 < count);
				uiLabelCreatorNoticeCount.text = count.ToString();
			}
			break;
		case SAItemCountManager.E_FLAG.Friend:
			{
				int count = GSingletonMono<SAItemCountManager>.Inst.friendResponseCount;

				goFriendNoticeCount.SetActive(0 < count);
				uiLabelFriendNoticeCount.text = count.ToString();
			}
			break;
		case SAItemCountManager.E_FLAG.Weapon:
			{
				int count = GSingletonMono<SAItemCountManager>.Inst.levelUpWeaponCount;

				goWeaponNoticeCount.SetActive(0 < count);
				uiLabelWeaponNoticeCount.text = count.ToString();
			}
			break;
		case SAItemCountManager.E_FLAG.Shop:
			{
				// The shop badge follows the shop panel's freeItemCount, which is only ever 0 or
				// 1; zero hides it.
				int packageItemCount = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().freeItemCount;

				if (0 == packageItemCount)
				{
					goShopNotice.SetActive(false);
				}
				else
				{
					// With a free item, the badge is shown and reads "N" when the shop has a new
					// item, otherwise the count, e.g. "1". When the free piece is sold out, the
					// badge stays active and its label keeps its previous text.
					bool isFreePieceSoldOut = GSingletonMono<SAItemCountManager>.Inst.isFreePieceSoldOut;
					bool hasNewItem = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().hasNewItem;

					goShopNotice.SetActive(true);

					if (false == isFreePieceSoldOut)
					{
						uiLabelShopNoticeCount.text = (true == hasNewItem) ? "N" : packageItemCount.ToString();
					}
				}
			}
			break;
		// Total and any unlisted flag change nothing.
		case SAItemCountManager.E_FLAG.Total:
		default:
			{
			}
			break;
		}
	}

	private void _FitPosition()
	{
		// Fixed local offsets per aspect ratio. For _16x10 only tmMenu moves, so tmModeSelect
		// keeps its previous position. _16x9 and any unlisted ratio share the default branch.
		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			{
				tmMenu.localPosition = new Vector3(-165.0f, 420.0f, 0.0f);
			}
			break;
		case SAUIFitManager.E_RATIO._4x3:
			{
				tmMenu.localPosition = new Vector3(-165.0f, 532.0f, 0.0f);
				tmModeSelect.localPosition = new Vector3(-165.0f, 100.0f, 0.0f);
			}
			break;
		case SAUIFitManager.E_RATIO._IPhoneX:
			{
				tmMenu.localPosition = new Vector3(-174.0f, 383.0f, 0.0f);
				tmModeSelect.localPosition = new Vector3(-182.0f, 84.0f, 0.0f);
			}
			break;
		case SAUIFitManager.E_RATIO._16x9:
		default:
			{
				tmMenu.localPosition = new Vector3(-165.0f, 377.0f, 0.0f);
				tmModeSelect.localPosition = new Vector3(-173.0f, 75.5f, 0.0f);
			}
			break;
		}
	}

	// UI
	public void OnClickCharacter()
	{
		// Menu clicks are ignored while the lobby scene is tweening. Setting SAUISceneLobby.menu
		// is what switches screens; the MENU_IN sound follows.
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Char;

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
	}

	public void OnClickFriend()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Friend;

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
	}

	public void OnClickWeapon()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Weapon;

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
	}

	public void OnClickShop()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Shop;

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
	}

	/// <summary>
	/// Same tweening guard as the menu buttons, but with mode select's own button sound.
	/// </summary>
	public void OnClickModeSelect()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ModeSelect;

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_SELECT_BUTTON));
	}

	public void OnClickRankSelect()
	{
		if (true == GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;

		// Rank selection opens the SAUIRank popup instead of changing the lobby menu.
		GSingletonMono<GUIManager>.Inst.Get<SAUIRank>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);

		GSingletonMono<GSoundManager>.Inst.Add(
			GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP));
	}

	// Property
	// Member
	public GameObject goModeSelect;
	/// <summary>
	/// goModeSelect, goTeamMake and goSearch are the three mutually exclusive button states set by
	/// SetButtonMode.
	/// </summary>
	public GameObject goTeamMake;
	public GameObject goSearch;
	public GameObject goShopNotice;

	public UISprite uiSpriteModeSelect;
	public UILabel uiLabelSearchName;
	public UILabel uiLabelCreatorNoticeCount;
	public UILabel uiLabelFriendNoticeCount;
	public UILabel uiLabelWeaponNoticeCount;
	public UILabel uiLabelShopNoticeCount;

	public UILocalize uiLocalizeModeName;

	/// <summary>
	/// Badge roots toggled by UpdateNoticeCount; their counts go into the matching
	/// uiLabel…NoticeCount labels.
	/// </summary>
	public GameObject goCreatorNoticeCount;
	public GameObject goFriendNoticeCount;
	public GameObject goWeaponNoticeCount;

	/// <summary>
	/// Repositioned by _FitPosition for each screen ratio.
	/// </summary>
	public Transform tmMenu;
	public Transform tmModeSelect;
}

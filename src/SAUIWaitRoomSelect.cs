/*
 * Drives the wait-room picker where the player chooses a character and a weapon before a match.
 * Awake fills two grids with pooled card items built from the character and weapon tables. Setting
 * charID or weaponID marks the matching card, scrolls to it, may play a selection voice, and
 * pushes the choice to the info, skill-list and player-list panels and to the lobby model through
 * LoadChar. Show sets card visibility and levels for the map type, restores the saved or
 * room-synced choice, and starts a once-per-second send of the selection to the networked player,
 * which stops on hide or once the ready flag turns on. Costume choice lives in
 * SAUIWaitRoomSelectCostume, which writes back through charID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SAUIWaitRoomSelect : GUIBase
{
	/// <summary>
	/// Total serves as the no-tab state and hides both grids.
	/// </summary>
	public enum E_TAB
	{
		Char,
		Weapon,
		Total,
	}

	public GameObject goChar;
	public GameObject goWeapon;
	public GameObject goWeaponTab;
	public UIGrid uiGridChar;
	public UIGrid uiGridWeapon;
	public UIScrollView uiScrollViewChar;
	public UIScrollView uiScrollViewWeapon;
	public UIToggle uiToggleChar;
	public UIToggle uiToggleWeapon;
	public GameObject goReadyComplete;

	public Transform tmAnchor;
	public UISprite uiSpriteComplateBg;
	public UISprite uiSpriteCharBg;
	public UISprite uiSpriteCharBgIn;
	public UIPanel uiPanelChar;
	public UISprite uiSpriteWeaponBg;
	public UISprite uiSpriteWeaponBgIn;
	public UIPanel uiPanelWeapon;

	/// <summary>
	/// Selection state is kept in GCryptValue wrappers and is read and written through the
	/// properties below.
	/// </summary>
	private GCryptValue<int> m_cvCharID;
	private GCryptValue<int> m_cvWeaponID;
	private GCryptValue<int> m_cvCostumeID;
	private GCryptValue<int> m_cvFixedLevel;

	/// <summary>
	/// Starts at Total, so a Total assignment does nothing until another tab has been set.
	/// </summary>
	private E_TAB m_eTab = E_TAB.Total;
	private List<SAUICardItem> m_listCharItem = new List<SAUICardItem>();
	private List<SAUICardItem> m_listWeaponItem = new List<SAUICardItem>();

	/// <summary>
	/// The setter also runs when only the saved costume for the same character has changed, so
	/// reassigning the same ID refreshes the model.
	/// </summary>
	public int charID
	{
		get { return m_cvCharID.value; }
		set
		{
			// The costume comes from the user's saved choice for the new character rather than
			// from costumeID, so the comparison below also catches a costume-only change.
			int nCostumeID = SAUserManager.Inst.GetSelectCostume(value);
			if (m_cvCharID.value != value || costumeID != nCostumeID)
			{
				SAUICardItem ctrlItem = null;
				for (int i = 0, max = m_listCharItem.Count; i < max; ++i)
				{
					if (m_listCharItem[i].id == value)
					{
						m_listCharItem[i].selected = true;
						ctrlItem = m_listCharItem[i];
						GUIManager.SetScrollViewPosRect(uiScrollViewChar, m_listCharItem[i].tmCache, m_listCharItem[i].bounds);
					}
					else
					{
						m_listCharItem[i].selected = false;
					}
				}

				// 목소리
				SACSVCharacterVoice.S_Data csvCharacterVoice = SACSVManager.Inst.characterVoice.GetData(value);
				// No voice plays while the stored ID is still 0, or when the voice table row for
				// the character has an id of 0.
				if (m_cvCharID.value != 0 && csvCharacterVoice.id.value != 0)
				{
					// Costume 0 means the base character, which gets a random select line; a
					// costume plays its own select sound instead.
					if (nCostumeID == 0)
					{
						if (0 < csvCharacterVoice.selectChar.Length)
						{
							// Integer Random.Range excludes its upper bound, so with 3 lines nRand
							// is 0, 1 or 2.
							int nRand = UnityEngine.Random.Range(0, csvCharacterVoice.selectChar.Length);
							GUIManager.Inst.Get<SAUISceneLobby>().PlayVoice(csvCharacterVoice.selectChar[nRand].value);
						}
					}
					else
					{
						SACSVCostume.S_Data csvCostume = SACSVManager.Inst.costume.GetData(nCostumeID);
						GUIManager.Inst.Get<SAUISceneLobby>().PlayVoice(csvCostume.select_sound.value);
					}
				}


				// Stored only after the voice check, because that check reads the old value.
				m_cvCharID.value = value;
				costumeID = nCostumeID;

				GUIManager.Inst.Get<SAUIWaitRoomInfo>().charID = value;
				GUIManager.Inst.Get<SAUIWaitRoomSkillList>().charID = value;
				GUIManager.Inst.Get<SAUIWaitRoomPlayerList>().charID = value;
				// LoadChar takes the current weaponID, so the model keeps the weapon already
				// chosen.
				GUIManager.Inst.Get<SAUISceneLobby>().LoadChar(value, nCostumeID, weaponID, true);
			}
		}
	}

	public int weaponID
	{
		get { return m_cvWeaponID.value; }
		set
		{
			// Also re-runs when the lobby model holds a different weapon than the stored one, so
			// the model is brought back in line even for the same ID.
			if (m_cvWeaponID.value != value || value != GUIManager.Inst.Get<SAUISceneLobby>().weaponID)
			{
				for (int i = 0, max = m_listWeaponItem.Count; i < max; ++i)
				{
					if (m_listWeaponItem[i].id == value)
					{
						m_listWeaponItem[i].selected = true;
						GUIManager.SetScrollViewPosRect(uiScrollViewWeapon, m_listWeaponItem[i].tmCache, m_listWeaponItem[i].bounds);
					}
					else
					{
						m_listWeaponItem[i].selected = false;
					}
				}

				// 목소리
				if (value != 0 || value != SAUserManager.Inst.weaponID)
				{
					SACSVCharacterVoice.S_Data csvCharacterVoice = SACSVManager.Inst.characterVoice.GetData(charID);
					if (0 < csvCharacterVoice.selectWeapon.Length)
					{
						int nRand = UnityEngine.Random.Range(0, csvCharacterVoice.selectWeapon.Length);
						GUIManager.Inst.Get<SAUISceneLobby>().PlayVoice(csvCharacterVoice.selectWeapon[nRand].value);
					}
				}

				// Stored before LoadChar, which reads weaponID back through the getter.
				m_cvWeaponID.value = value;

				GUIManager.Inst.Get<SAUIWaitRoomSkillList>().weaponID = value;
				GUIManager.Inst.Get<SAUIWaitRoomPlayerList>().weaponID = value;
				GUIManager.Inst.Get<SAUISceneLobby>().LoadChar(charID, costumeID, weaponID, true);
			}
		}
	}

	public int costumeID
	{
		get { return m_cvCostumeID.value; }
		set { m_cvCostumeID.value = value; }
	}

	public E_TAB tab
	{
		set
		{
			// Assigning the current tab again does nothing; Total hides both grids and leaves the
			// toggles untouched.
			if (m_eTab != value)
			{
				m_eTab = value;
				switch (m_eTab)
				{
				case E_TAB.Char:
					goChar.SetActive(true);
					goWeapon.SetActive(false);
					uiToggleChar.Set(true, false);
					break;
				case E_TAB.Weapon:
					goChar.SetActive(false);
					goWeapon.SetActive(true);
					uiToggleWeapon.Set(true, false);
					break;
				case E_TAB.Total:
					goChar.SetActive(false);
					goWeapon.SetActive(false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// When nonzero, every level getter below returns this value; Show sets it to 1 on practice
	/// maps and to 0 elsewhere.
	/// </summary>
	public int fixedLevel
	{
		get { return m_cvFixedLevel.value; }
		set { m_cvFixedLevel.value = value; }
	}

	public int charLevel
	{
		get { return fixedLevel != 0 ? fixedLevel : SAUserManager.Inst.GetCharLevel(charID); }
	}

	public int weaponLevel
	{
		get { return fixedLevel != 0 ? fixedLevel : SAUserManager.Inst.GetWeaponLevel(weaponID); }
	}

	public int costumeLevel
	{
		get
		{
			// Uses the saved costume for the current character rather than costumeID.
			int _costumeID = SAUserManager.Inst.GetSelectCostume(charID);
			return fixedLevel != 0 ? fixedLevel : SAUserManager.Inst.GetCostumeLevel(_costumeID);
		}
	}


	/// <summary>
	/// Builds one card per row of the character and weapon tables, once; Show later refreshes and
	/// reshows these same cards. _FitPosition runs now and again on every resize callback.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		_FitPosition();
		GUIManager.Inst.Get<SAUIFitManager>().callbackResize += _FitPosition;

		foreach (KeyValuePair<int, SACSVCharacter.S_Data> kvp in SACSVManager.Inst.character.hashList)
		{
			SAUICardItem ctrlItem = GUIManager.Inst.GetPool<SAUICardItem>(E_SHOW_TYPE.Default);
			ctrlItem.type = SACSVArenaUnlock.E_TYPE.Character;
			ctrlItem.id = kvp.Key;
			ctrlItem.callbackClick = OnClickCharItemCB;
			ctrlItem.tmCache.parent = uiGridChar.transform;
			ctrlItem.tmCache.localPosition = Vector3.zero;
			ctrlItem.tmCache.localRotation = Quaternion.identity;
			ctrlItem.tmCache.localScale = Vector3.one;
			ctrlItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			m_listCharItem.Add(ctrlItem);
		}

		foreach (KeyValuePair<int, SACSVWeapon.S_Data> kvp in SACSVManager.Inst.weapon.hashList)
		{
			SAUICardItem ctrlItem = GUIManager.Inst.GetPool<SAUICardItem>(E_SHOW_TYPE.Default);
			ctrlItem.type = SACSVArenaUnlock.E_TYPE.Weapon;
			ctrlItem.id = kvp.Key;
			ctrlItem.callbackClick = OnClickWeaponItemCB;
			ctrlItem.tmCache.parent = uiGridWeapon.transform;
			ctrlItem.tmCache.localPosition = Vector3.zero;
			ctrlItem.tmCache.localRotation = Quaternion.identity;
			ctrlItem.tmCache.localScale = Vector3.one;
			ctrlItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			m_listWeaponItem.Add(ctrlItem);
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// If the base class rejects the change, this returns false before any setup.
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			SACSVMap.S_Data csvMap = SAPlayManager.Inst.csvMap;
			// On practice maps only owned cards (hasItem) are shown, and all of them display level
			// 1; other maps show every card with its real level.
			if (csvMap.type.value == SACSVMap.E_TYPE.Practice)
			{
				fixedLevel = 1;
				for (int i = 0, max = m_listCharItem.Count; i < max; ++i)
				{
					if (m_listCharItem[i].hasItem)
					{
						m_listCharItem[i].visible = true;
						m_listCharItem[i].fixedLevel = fixedLevel;
					}
					else
					{
						m_listCharItem[i].visible = false;
					}
				}

				for (int i = 0, max = m_listWeaponItem.Count; i < max; ++i)
				{
					if (m_listWeaponItem[i].hasItem)
					{
						m_listWeaponItem[i].visible = true;
						m_listWeaponItem[i].fixedLevel = fixedLevel;
					}
					else
					{
						m_listWeaponItem[i].visible = false;
					}
				}
			}
			else
			{
				fixedLevel = 0;
				for (int i = 0, max = m_listCharItem.Count; i < max; ++i)
				{
					m_listCharItem[i].visible = true;
					m_listCharItem[i].fixedLevel = fixedLevel;
				}

				for (int i = 0, max = m_listWeaponItem.Count; i < max; ++i)
				{
					m_listWeaponItem[i].visible = true;
					m_listWeaponItem[i].fixedLevel = fixedLevel;
				}
			}

			// Resetting to Total first makes the later assignment of Char pass the setter's change
			// check even if Char was the previous tab.
			tab = E_TAB.Total;
			goReadyComplete.SetActive(false);

			for (int i = 0, max = m_listCharItem.Count; i < max; ++i)
			{
				m_listCharItem[i].UpdateInfo();

				// The name is rebuilt on every show from the zero-padded ID before the grid
				// repositions, e.g. ID 12 becomes 00012 when owned and Lock_00012 when not.
				if (m_listCharItem[i].hasItem)
					m_listCharItem[i].name = string.Format("{0:D5}", m_listCharItem[i].id);
				else
					m_listCharItem[i].name = string.Format("Lock_{0:D5}", m_listCharItem[i].id);
			}

			uiGridChar.repositionNow = true;

			// Assigning through the setter selects the saved character's card and loads its model.
			charID = SAUserManager.Inst.charID;

			// 목소리
			SACSVCharacterVoice.S_Data csvCharacterVoice = SACSVManager.Inst.characterVoice.GetData(charID);
			// A character whose voice row has no select lines gets no line here.
			string sndName = null;
			if (0 < csvCharacterVoice.selectChar.Length)
				sndName = csvCharacterVoice.selectChar[UnityEngine.Random.Range(0, csvCharacterVoice.selectChar.Length)].value;

			// Blackout maps clear the weapon and hide the weapon tab. Antenna and Practice restore
			// the saved weapon and refresh the weapon cards. Other map types leave the weapon
			// alone and play no select voice here.
			SACSVMap.S_Data _csvMap = SAPlayManager.Inst.csvMap;
			switch (_csvMap.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				weaponID = 0;
				GUIManager.Inst.Get<SAUISceneLobby>().PlayVoice(sndName);
				goWeaponTab.SetActive(false);
				break;

			case SACSVMap.E_TYPE.Antenna:
			case SACSVMap.E_TYPE.Practice:
				weaponID = SAUserManager.Inst.weaponID;
				GUIManager.Inst.Get<SAUISceneLobby>().PlayVoice(sndName);
				goWeaponTab.SetActive(true);

				for (int i = 0, max = m_listWeaponItem.Count; i < max; ++i)
				{
					m_listWeaponItem[i].UpdateInfo();

					if (m_listWeaponItem[i].hasItem)
						m_listWeaponItem[i].name = string.Format("{0:D5}", m_listWeaponItem[i].id);
					else
						m_listWeaponItem[i].name = string.Format("Lock_{0:D5}", m_listWeaponItem[i].id);
				}

				uiGridWeapon.repositionNow = true;
				break;
			}

			tab = E_TAB.Char;

			// If the networked player already carries a nonzero room character, its room settings
			// replace the saved choice. costumeID is written directly after charID, which had
			// loaded the model with the saved costume.
			if (null != GPhotonManager.Inst.objMyPlayer)
			{
				SAObjectSync myPlayer = GPhotonManager.Inst.objMyPlayer as SAObjectSync;
				if (myPlayer.settingRoomCharID.value != 0)
				{
					charID = myPlayer.settingRoomCharID.value;
					costumeID = myPlayer.settingRoomCostumeID.value;
					weaponID = myPlayer.settingRoomWeaponID.value;
				}
			}

			// The first send comes one second after showing, then one every second until the panel
			// hides or ready turns on.
			InvokeRepeating("_OnInvokeSelectData", 1.0f, 1.0f);
		}
		else
		{
			CancelInvoke("_OnInvokeSelectData");
			// Hiding the selector also closes the costume panel immediately.
			GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
		return true;
	}


	/// <summary>
	/// Mirrors the player list's ready flag on goReadyComplete. When ready turns on, the periodic
	/// send stops, and only a new Show starts it again.
	/// </summary>
	private void Update()
	{
		bool bReadyComplete = GUIManager.Inst.Get<SAUIWaitRoomPlayerList>().ready;
		if (goReadyComplete.activeSelf != bReadyComplete)
		{
			goReadyComplete.SetActive(bReadyComplete);
			if (bReadyComplete)
			{
				CancelInvoke("_OnInvokeSelectData");
			}
		}
	}

	private void _FitPosition()
	{
		// Pivots are set to Top first so the height changes below resize the sprites from their
		// top edge.
		uiSpriteCharBg.pivot = UIWidget.Pivot.Top;
		uiSpriteCharBgIn.pivot = UIWidget.Pivot.Top;
		uiSpriteWeaponBg.pivot = UIWidget.Pivot.Top;
		uiSpriteWeaponBgIn.pivot = UIWidget.Pivot.Top;
		uiSpriteComplateBg.pivot = UIWidget.Pivot.Top;

		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchor.localPosition = new Vector3(-640, 35, 0);
			uiSpriteCharBg.height = 600;
			uiSpriteCharBgIn.height = 570;
			uiSpriteWeaponBg.height = 600;
			uiSpriteWeaponBgIn.height = 570;
			uiPanelChar.baseClipRegion = new Vector4(69, -41, 310, 550);
			uiPanelWeapon.baseClipRegion = new Vector4(69, -41, 310, 550);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			tmAnchor.localPosition = new Vector3(-640, 0, 0);
			uiSpriteCharBg.height = 600;
			uiSpriteCharBgIn.height = 570;
			uiSpriteWeaponBg.height = 600;
			uiSpriteWeaponBgIn.height = 570;
			uiPanelChar.baseClipRegion = new Vector4(69, -46, 314, 554);
			uiPanelWeapon.baseClipRegion = new Vector4(69, -46, 314, 554);
			break;

		case SAUIFitManager.E_RATIO._4x3:
			tmAnchor.localPosition = new Vector3(-640, 180, 0);
			uiSpriteCharBg.height = 760;
			uiSpriteCharBgIn.height = 727;
			uiSpriteWeaponBg.height = 760;
			uiSpriteWeaponBgIn.height = 727;
			uiSpriteComplateBg.height = 760;
			uiPanelChar.baseClipRegion = new Vector4(69, -117, 310, 710);
			uiPanelWeapon.baseClipRegion = new Vector4(69, -117, 310, 710);
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			tmAnchor.localPosition = new Vector3(-610, 0, 0);
			uiSpriteCharBg.height = 600;
			uiSpriteCharBgIn.height = 570;
			uiSpriteWeaponBg.height = 600;
			uiSpriteWeaponBgIn.height = 570;
			uiPanelChar.baseClipRegion = new Vector4(69, -41, 310, 554);
			uiPanelWeapon.baseClipRegion = new Vector4(69, -41, 310, 554);
			break;

		default:
			tmAnchor.localPosition = new Vector3(-640, 0, 0);
			uiSpriteCharBg.height = 600;
			uiSpriteCharBgIn.height = 570;
			uiSpriteWeaponBg.height = 600;
			uiSpriteWeaponBgIn.height = 570;
			uiPanelChar.baseClipRegion = new Vector4(69, -41, 310, 554);
			uiPanelWeapon.baseClipRegion = new Vector4(69, -41, 310, 554);
			break;
		}
	}

	/// <summary>
	/// Sends only when the character, saved costume or weapon differs from what the networked
	/// player holds. Levels come from the getters, so a practice map sends fixed level 1.
	/// </summary>
	private void _OnInvokeSelectData()
	{
		if (null == GPhotonManager.Inst.objMyPlayer)
			return;

		SAObjectSync myPlayer = GPhotonManager.Inst.objMyPlayer as SAObjectSync;
		int nCostumeID = SAUserManager.Inst.GetSelectCostume(charID);

		if (myPlayer.settingRoomCharID.value == charID &&
		    myPlayer.settingRoomCostumeID.value == nCostumeID &&
		    myPlayer.settingRoomWeaponID.value == weaponID)
			return;

		myPlayer.SendSettingRoomData(charID, charLevel,
		                             nCostumeID, costumeLevel,
		                             weaponID, weaponLevel,
		                             GUIManager.Inst.Get<SAUIWaitRoomPlayerList>().ready);
	}


	public void OnClickTabChar()
	{
		tab = E_TAB.Char;
	}

	public void OnClickTabWeapon()
	{
		tab = E_TAB.Weapon;
		// Switching to weapons also slides the costume panel out.
		GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().play = false;
	}

	/// <summary>
	/// Rejects ID 0, and rejects characters the user does not own (level 0 or less) with a toast. A
	/// valid pick is saved. Clicking the character the costume panel already shows slides that
	/// panel out; clicking another rebuilds the panel for it and slides it in.
	/// </summary>
	public void OnClickCharItemCB(int id)
	{
		if (id == 0)
			return;

		if (0 >= SAUserManager.Inst.GetCharLevel(id))
		{
			GUIManager.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_CREATOR");
			return;
		}

		charID = id;
		SAUserManager.Inst.charID = id;
		SAUserManager.Inst.Save();

		if (GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().charID == id)
		{
			GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().play = false;
		}
		else
		{
			GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().charID = id;
			GUIManager.Inst.Get<SAUIWaitRoomSelectCostume>().play = true;
			GSoundManager.Inst.Add(SACSVManager.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
		}
	}

	private void OnClickWeaponItemCB(int id)
	{
		if (id == 0)
			return;

		// Unowned weapons (level 0 or less) get a toast and change nothing; a valid pick is
		// applied, saved and confirmed with a button sound.
		if (0 >= SAUserManager.Inst.GetWeaponLevel(id))
		{
			GUIManager.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_WEAPON");
			return;
		}

		weaponID = id;
		SAUserManager.Inst.weaponID = id;
		SAUserManager.Inst.Save();
		GSoundManager.Inst.Add(SACSVManager.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}
}

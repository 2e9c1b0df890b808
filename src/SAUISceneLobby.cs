/*
 * Setting menu runs _SetMenu, which hides the old screen's panels through _ShowMenu, ends any
 * character preview, sets the status bar's mode and title, starts the tween timer and then shows
 * the new screen's panels. Show resets m_eMenu to Total first, so the opening screen is always set
 * up even if it matches the last one; hiding takes the panels down and frees the voice and the
 * pooled character. Update counts down the tween time, and isTweening stays true for tweenTime
 * seconds after each switch.
 */
using UnityEngine;

/// <summary>
/// The lobby's screen manager. menu switches between the lobby's screens: it hides the panels of
/// the old screen, sets up and shows those of the new one and words the status bar; Back goes to
/// the screen above. It also holds the lobby character (LoadChar) and its voice.
/// </summary>
public class SAUISceneLobby : GUIBase
{
	/// <summary>
	/// _SetMenu indexes TITLE_ID by this value, so a new screen needs its title at the same
	/// position; Total has no title entry.
	/// </summary>
	public enum E_MENU
	{
		Lobby,
		Char,
		CharLevelUp,
		Costume,
		Weapon,
		WeaponLevelUp,
		Friend,
		Shop,
		ModeSelect,
		TeamMake,
		SettingRoom,
		ArenaGrade,

		Total
	}

	/// <summary>
	/// Tween lasts tweenTime seconds after a switch; Total means idle, and isTweening is true
	/// exactly when the state is not Total.
	/// </summary>
	public enum E_STATE
	{
		Tween,		// 메뉴 전환 중

		Total
	}

	// Status bar title per menu (the lobby itself shows the user info instead).
	private static readonly string[] TITLE_ID =
	{
		string.Empty,
		"TEXT_CHAR_MANAGE_TITLE",
		"TEXT_CHAR_LEVELUP_TITLE",
		"TEXT_COSTUME_MANAGE_TITLE",
		"TEXT_WEAPON_MANAGE_TITLE",
		"TEXT_WEAPON_LEVELUP_TITLE",
		"TEXT_FRIEND_TITLE",
		"TEXT_SHOP_TITLE",
		"TEXT_MODE_SELECT_TITLE",
		"TEXT_TEAM_MAKE_TITLE",
		"TEXT_MATCH_SETTING_TITLE",
		"TEXT_ARENA_GRADE_TITLE",
	};

	public Transform tmChar;
	public SAUIGetItemFX uiGetItemFXExp;
	public float tweenTime = 0.3f;

	/// <summary>
	/// Total means no screen is up (the lobby is hidden); Back ignores it and _ShowMenu has no case
	/// for it.
	/// </summary>
	private E_MENU m_eMenu = E_MENU.Total;
	private E_MENU m_eMenuReserve = E_MENU.Total;
	private E_STATE m_eState = E_STATE.Total;
	private float m_fTweenTime = 0f;

	private SAObjectPlayer m_objChar;
	/// <summary>
	/// Kept so LoadChar can tell whether the wanted model is already loaded; _ReleaseChar clears
	/// it.
	/// </summary>
	private string m_strCharPrefab = string.Empty;
	private int m_nCharID = 0;
	private int m_nWeaponID = 0;
	private GSound m_soundVoice;
	private Camera m_cameraLobby;

	public E_MENU menu
	{
		get { return m_eMenu; }
		set
		{
			if (m_eMenu != value)
				_SetMenu(value);
		}
	}

	/// <summary> Screen to open the next time the lobby is shown (back from a match, a rejoin). </summary>
	public E_MENU menuReserve
	{
		set { m_eMenuReserve = value; }
	}

	public E_STATE state { get { return m_eState; } }

	public bool isTweening { get { return E_STATE.Total != m_eState; } }

	public SAObjectPlayer objChar { get { return m_objChar; } }

	public int weaponID { get { return m_nWeaponID; } }

	/// <summary> Turns the lobby's 3D camera on or off (a full-screen view has its own). </summary>
	public bool cameraVisible
	{
		set
		{
			// Camera.main is looked up once and cached; Show clears the cache so a newly loaded
			// scene's camera is found again.
			if (null == m_cameraLobby)
				m_cameraLobby = Camera.main;
			if (null != m_cameraLobby)
				m_cameraLobby.enabled = value;
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		GUIManager gm = GSingletonMono<GUIManager>.Inst;
		if (IsShow)
		{
			m_cameraLobby = null;
			gm.Get<SAUILobbyState>().modeReserve = SAUILobbyState.E_MODE.Info;
			gm.Get<SAUILobbyState>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

			// A new account has no nickname yet.
			if (string.IsNullOrEmpty(GSingletonMono<SAUserManager>.Inst.nickName))
				gm.Get<SAUIInputNickname>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);

			// The reserved screen is used once and then cleared. With m_eMenu set to Total,
			// _SetMenu's hide step matches no case and the chosen screen always opens.
			E_MENU eMenu = E_MENU.Total != m_eMenuReserve ? m_eMenuReserve : E_MENU.Lobby;
			m_eMenuReserve = E_MENU.Total;
			m_eMenu = E_MENU.Total;
			_SetMenu(eMenu);
		}
		else
		{
			// The panels are hidden while m_eMenu still names the current screen; after the reset
			// to Total they could not be found.
			_ShowMenu(m_eMenu, false);
			m_eMenu = E_MENU.Total;
			m_eState = E_STATE.Total;
			gm.Get<SAUILobbyState>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

			StopVoice();
			_ReleaseChar();
		}
		return true;
	}

	void Update()
	{
		if (E_STATE.Tween == m_eState)
		{
			// With tweenTime 0.3, a switch blocks for about 18 frames at 60 fps before the state
			// returns to Total.
			m_fTweenTime -= Time.deltaTime;
			if (0f >= m_fTweenTime)
				m_eState = E_STATE.Total;
		}
	}

	/// <summary> Goes to the screen above the current one; the match settings cannot be left. </summary>
	public void Back()
	{
		switch (m_eMenu)
		{
			case E_MENU.Lobby:
			case E_MENU.SettingRoom:
			case E_MENU.Total:
				return;

			// Screens reached from the character screen go back there; the remaining screens fall
			// to the lobby in default.
			case E_MENU.CharLevelUp:
			case E_MENU.Costume:
				menu = E_MENU.Char;
				break;

			case E_MENU.WeaponLevelUp:
				menu = E_MENU.Weapon;
				break;

			// The team is left before the team screen closes, so returning to mode select never
			// keeps a team open.
			case E_MENU.TeamMake:
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamMake>().LeaveTeam();
				menu = E_MENU.ModeSelect;
				break;

			default:
				menu = E_MENU.Lobby;
				break;
		}

		// The button sound plays only when a switch happened; the early return above skips it.
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}

	//=============================================
	// Character
	//=============================================
	/// <summary>
	/// Shows the character (the costume's model when one is worn) holding the weapon (0 none); the
	/// model is reloaded only when it changes. IsAnimation restarts its select animation.
	/// </summary>
	public void LoadChar(int charID, int costumeID, int weaponID, bool IsAnimation)
	{
		// costumeID 0 means the character's own model; any other id uses the costume's model.
		string strPrefab = 0 == costumeID
			? GSingleton<SACSVManager>.Inst.character.GetData(charID).prefab.value
			: GSingleton<SACSVManager>.Inst.costume.GetData(costumeID).prefab.value;

		// A pool failure leaves m_objChar null with m_strCharPrefab empty and returns before the
		// ids are stored, so the next call tries the load again.
		if (null == m_objChar || m_strCharPrefab != strPrefab)
		{
			_ReleaseChar();
			if (null == (m_objChar = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPlayer>(strPrefab, true, tmChar)))
				return;

			m_strCharPrefab = strPrefab;
			// Turning off the component stops its per-frame updates, so the model in the lobby
			// only shows and animates.
			m_objChar.enabled = false;
			m_objChar.visible = true;
			m_objChar.visibleRenderer = true;
			m_objChar.tmCache.localPosition = Vector3.zero;
			m_objChar.tmCache.localRotation = Quaternion.identity;
			m_objChar.tmCache.localScale = Vector3.one;
			GLayer.SetLayer(m_objChar.gameObject, tmChar.gameObject.layer);
			m_objChar.LoadWeapon(weaponID);
		}
		else if (m_nWeaponID != weaponID)
		{
			// Same model but a different weapon: only the weapon is swapped.
			m_objChar.LoadWeapon(weaponID);
		}

		m_nCharID = charID;
		m_nWeaponID = weaponID;

		if (IsAnimation)
			UpdateAnimation();
	}

	/// <summary> Replays the character's select animation. </summary>
	public void UpdateAnimation()
	{
		if (null == m_objChar)
			return;

		// The animator reads SelectID to pick the character's own select animation before the
		// trigger fires.
		m_objChar.animator.SetInteger("SelectID", m_nCharID);
		m_objChar.animator.SetTrigger("Select");
	}

	public void PlayVoice(string sound)
	{
		// Only one voice plays at a time; a null or empty sound just stops the current one.
		StopVoice();
		if (!string.IsNullOrEmpty(sound))
			m_soundVoice = GSingletonMono<GSoundManager>.Inst.Add(sound, false, null);
	}

	public void StopVoice()
	{
		if (null != m_soundVoice)
		{
			GSingletonMono<GSoundManager>.Inst.Remove(m_soundVoice);
			m_soundVoice = null;
		}
	}

	//=============================================
	// Internal
	//=============================================
	private void _SetMenu(E_MENU eMenu)
	{
		// The old screen is hidden before m_eMenu changes, since _ShowMenu picks panels by the
		// value it is given.
		_ShowMenu(m_eMenu, false);
		m_eMenu = eMenu;

		// Leaving the character screens ends a preview of an unowned character.
		if (E_MENU.Char != eMenu && E_MENU.Costume != eMenu && E_MENU.CharLevelUp != eMenu)
		{
			SAUIManagementList uiList = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>();
			if (uiList.IsPreviewMode)
			{
				uiList.IsPreviewMode = false;
				// The user's character is set back to the last valid one the list recorded.
				GSingletonMono<SAUserManager>.Inst.charID = uiList.recentValidCharID;
			}
		}

		SAUILobbyState uiState = GSingletonMono<GUIManager>.Inst.Get<SAUILobbyState>();
		uiState.mode = E_MENU.Lobby == eMenu ? SAUILobbyState.E_MODE.Info : SAUILobbyState.E_MODE.SubMenu;
		if (E_MENU.Lobby != eMenu)
			uiState.titleID = TITLE_ID[(int)eMenu];

		// Each switch restarts the timer, even if a previous tween is still running.
		m_eState = E_STATE.Tween;
		m_fTweenTime = tweenTime;

		_ShowMenu(eMenu, true);
	}

	private void _ShowMenu(E_MENU eMenu, bool IsShow)
	{
		GUIManager gm = GSingletonMono<GUIManager>.Inst;
		switch (eMenu)
		{
			case E_MENU.Lobby:
				_Show(gm.Get<SAUILobbyMenu>(), IsShow);
				_Show(gm.Get<SAUILobbyChat>(), IsShow);
				if (IsShow)
				{
					SAUserManager user = GSingletonMono<SAUserManager>.Inst;
					LoadChar(user.charID, user.GetSelectCostume(user.charID), user.weaponID, true);
				}
				break;

			case E_MENU.Char:
			case E_MENU.Weapon:
			case E_MENU.Costume:
				{
					SACSVArenaUnlock.E_TYPE eType = _GetType(eMenu);
					if (IsShow)
					{
						// Types are set before the panels are shown so each comes up for the right
						// kind of item; only the costume screen also shows the info block.
						gm.Get<SAUIManagementList>().typeReserve = eType;
						gm.Get<SAUIManagementMenu>().type = eType;
						gm.Get<SAUIManagementName>().type = eType;
						gm.Get<SAUIManagementInfo>().type = eType;
					}
					_Show(gm.Get<SAUIManagementList>(), IsShow);
					_Show(gm.Get<SAUIManagementMenu>(), IsShow);
					_Show(gm.Get<SAUIManagementName>(), IsShow);
					if (E_MENU.Costume == eMenu)
						_Show(gm.Get<SAUIManagementInfo>(), IsShow);
				}
				break;

			case E_MENU.CharLevelUp:
			case E_MENU.WeaponLevelUp:
				{
					SACSVArenaUnlock.E_TYPE eType = _GetType(eMenu);
					if (IsShow)
					{
						// The level-up screens take their id from the list's current selection.
						// Type is assigned before id because the info and name-piece setters read
						// type when id is set.
						SAUIManagementList uiList = gm.Get<SAUIManagementList>();
						int nID = E_MENU.CharLevelUp == eMenu ? uiList.selectCharID : uiList.selectWeaponID;
						gm.Get<SAUIManagementSelect>().type = eType;
						gm.Get<SAUIManagementNamePiece>().type = eType;
						gm.Get<SAUIManagementNamePiece>().id = nID;
						gm.Get<SAUIManagementInfo>().type = eType;
						gm.Get<SAUIManagementInfo>().id = nID;
					}
					_Show(gm.Get<SAUIManagementNamePiece>(), IsShow);
					_Show(gm.Get<SAUIManagementInfo>(), IsShow);
					_Show(gm.Get<SAUIManagementSelect>(), IsShow);
				}
				break;

			case E_MENU.Friend:
				_Show(gm.Get<SAUIFriend>(), IsShow);
				break;

			case E_MENU.Shop:
				_Show(gm.Get<SAUILobbyShop>(), IsShow);
				break;

			case E_MENU.ModeSelect:
				_Show(gm.Get<SAUIModeSelectSurvival>(), IsShow);
				_Show(gm.Get<SAUIModeSelectTeam>(), IsShow);
				break;

			case E_MENU.TeamMake:
				_Show(gm.Get<SAUITeamWait>(), IsShow);
				_Show(gm.Get<SAUITeamMake>(), IsShow);
				break;

			case E_MENU.SettingRoom:
				_Show(gm.Get<SAUIWaitRoomSelect>(), IsShow);
				_Show(gm.Get<SAUIWaitRoomInfo>(), IsShow);
				_Show(gm.Get<SAUIWaitRoomPlayerList>(), IsShow);
				_Show(gm.Get<SAUIWaitRoomSkillList>(), IsShow);
				break;

			case E_MENU.ArenaGrade:
				_Show(gm.Get<SAUILobbyArenaGrade>(), IsShow);
				break;
		}
	}

	private void _Show(GUIBase ui, bool IsShow)
	{
		// Shown panels are Fixed popups; hiding always uses Total.
		if (IsShow)
			ui.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		else
			ui.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	private SACSVArenaUnlock.E_TYPE _GetType(E_MENU eMenu)
	{
		switch (eMenu)
		{
			case E_MENU.Char:
			case E_MENU.CharLevelUp:
				return SACSVArenaUnlock.E_TYPE.Character;
			case E_MENU.Weapon:
			case E_MENU.WeaponLevelUp:
				return SACSVArenaUnlock.E_TYPE.Weapon;
			case E_MENU.Costume:
				return SACSVArenaUnlock.E_TYPE.Costume;
		}
		// Screens that are not management screens map to Total.
		return SACSVArenaUnlock.E_TYPE.Total;
	}

	private void _ReleaseChar()
	{
		if (null != m_objChar)
		{
			// The weapon is released before the model goes back to the pool under its cache
			// transform.
			m_objChar.ReleaseWeapon();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objChar.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objChar = null;
		}
		m_strCharPrefab = string.Empty;
	}
}

using UnityEngine;

/// <summary>
/// Info block of the selected character, weapon or costume on the management screens: its level
/// (or "not owned") and the pieces collected toward the next level. UpdateButtonState greys what
/// cannot be done: the level-up button until enough pieces are in, and for a costume the equip
/// mark shows the worn one.
/// </summary>
public class SAUIManagementInfo : GUIBase
{
	public UILocalize uiLocalizeLevel;
	public UILabel uiLabelLevel;
	public UILabel uiLabelPiece;
	public UISprite uiSpriteButtonLevelUp;
	public GameObject goEquip;

	private GCryptValue<int> m_cvID;

	public SACSVArenaUnlock.E_TYPE type { get; set; }

	public int id
	{
		get { return m_cvID.value; }
		set
		{
			m_cvID.value = value;

			int nLevel = _GetLevel();
			if (0 == nLevel)
			{
				uiLocalizeLevel.enabled = true;
				uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
			}
			else
			{
				uiLocalizeLevel.enabled = false;
				uiLabelLevel.text = string.Format("Lv.{0}", nLevel);
			}

			int nMax = _GetPieceMax();
			uiLabelPiece.text = 0 == nMax ? string.Format("{0} / MAX", _GetPiece()) : string.Format("{0} / {1}", _GetPiece(), nMax);

			UpdateButtonState();
		}
	}

	public void UpdateButtonState()
	{
		int nMax = _GetPieceMax();
		uiSpriteButtonLevelUp.grayscale = (0 < nMax && nMax <= _GetPiece()) ? 0f : 1f;

		if (SACSVArenaUnlock.E_TYPE.Costume == type)
		{
			int nCharID = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID;
			goEquip.SetActive(GSingletonMono<SAUserManager>.Inst.GetSelectCostume(nCharID) == id);
		}
		else
		{
			goEquip.SetActive(false);
		}
	}

	/// <summary>
	/// The level-up button: a grey one (too few pieces, or the top level) sends nothing. The server
	/// spends the pieces and raises the level; its answer plays the count-down and the FX.
	/// </summary>
	public void OnClickLevelUp()
	{
		if (Mathf.Approximately(uiSpriteButtonLevelUp.grayscale, 1f))
			return;

		NetBase.E_ITEM eItem = SACSVArenaUnlock.E_TYPE.Character == type ? NetBase.E_ITEM.Char : SACSVArenaUnlock.E_TYPE.Weapon == type ? NetBase.E_ITEM.Weapon : NetBase.E_ITEM.Costume;
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		SAWeb.Request<NetBase.LevelUp.Req>(OnWebResponseLevelUpCB, new NetBase.LevelUp.Req((int)eItem, id));
	}

	void OnWebResponseLevelUpCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

		NetBase.LevelUp.Ack ack = null;
		switch (SAWeb.Response<NetBase.LevelUp.Ack>(req, resp, out ack))
		{
			case SAWeb.E_RESPONSE.Success:
				break;
			case SAWeb.E_RESPONSE.Server:
			case SAWeb.E_RESPONSE.Web:
			case SAWeb.E_RESPONSE.Json:
				SAWeb.Disconnect(req.Uri.ToString());
				return;
			default:
				return;
		}

		GUIManager gm = GSingletonMono<GUIManager>.Inst;
		SAUserManager user = GSingletonMono<SAUserManager>.Inst;
		switch (type)
		{
			case SACSVArenaUnlock.E_TYPE.Character:
				user.SetCharLevelUp(id, ack.Lv);
				user.SetCharPiece(id, ack.Cnt);
				SAActon.Log(SAActon.E_TYPE.CharLevelUp, id, 1);
				break;
			case SACSVArenaUnlock.E_TYPE.Weapon:
				user.SetWeaponLevelUp(id, ack.Lv);
				user.SetWeaponPiece(id, ack.Cnt);
				SAActon.Log(SAActon.E_TYPE.WeaponLevelUp, id, 1);
				break;
			case SACSVArenaUnlock.E_TYPE.Costume:
				user.SetCostumeLevelUp(id, ack.Lv);
				user.SetCostumePiece(id, ack.Cnt);
				SAActon.Log(SAActon.E_TYPE.CostumeLevelUp, id, 1);
				break;
		}

		// The piece count runs down from the values the level-up screen shows, then the name
		// block reads the new level.
		if (gm.Get<SAUIManagementNamePiece>().isShow)
			gm.Get<SAUIManagementNamePiece>().playLevelUp = true;
		gm.Get<SAUILevelUpFX>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

		id = id;	// the setter shows the new level in this info block
		gm.Get<SAUIManagementName>().id = id;
		GSingletonMono<SAItemCountManager>.Inst.updateFlags = SAItemCountManager.E_FLAG.Total;
		gm.Get<SAUIManagementList>().UpdateInfo();
		gm.Get<SAUIManagementMenu>().charID = gm.Get<SAUIManagementList>().selectCharID;
	}

	private int _GetLevel()
	{
		SAUserManager user = GSingletonMono<SAUserManager>.Inst;
		switch (type)
		{
			case SACSVArenaUnlock.E_TYPE.Character: return user.GetCharLevel(id);
			case SACSVArenaUnlock.E_TYPE.Weapon: return user.GetWeaponLevel(id);
			// The default costume (0) is always worn.
			case SACSVArenaUnlock.E_TYPE.Costume: return 0 == id ? 1 : user.GetCostumeLevel(id);
		}
		return 0;
	}

	private int _GetPiece()
	{
		SAUserManager user = GSingletonMono<SAUserManager>.Inst;
		switch (type)
		{
			case SACSVArenaUnlock.E_TYPE.Character: return user.GetCharPieceAmount(id);
			case SACSVArenaUnlock.E_TYPE.Weapon: return user.GetWeaponPieceAmount(id);
			case SACSVArenaUnlock.E_TYPE.Costume: return user.GetCostumePieceAmount(id);
		}
		return 0;
	}

	/// <summary> Pieces the next level needs; 0 at the last level (and for the default costume). </summary>
	private int _GetPieceMax()
	{
		int nLevel = Mathf.Max(_GetLevel(), 1);
		switch (type)
		{
			case SACSVArenaUnlock.E_TYPE.Character: return GSingleton<SACSVManager>.Inst.characterLevel.GetData(id, nLevel).pieceAmount.value;
			case SACSVArenaUnlock.E_TYPE.Weapon: return GSingleton<SACSVManager>.Inst.weaponLevel.GetData(id, nLevel).pieceAmount.value;
			case SACSVArenaUnlock.E_TYPE.Costume: return 0 == id ? 0 : GSingleton<SACSVManager>.Inst.costumeLevel.GetData(id, _GetLevel()).pieceAmount.value;
		}
		return 0;
	}
}

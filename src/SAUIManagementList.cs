/*
 * Drives the lobby's management list panel, which shows one scrollable grid of card pieces at a
 * time, for characters, weapons or costumes, and keeps the chosen id in step with the user data
 * and the sibling panels. Awake builds the character and weapon cards once from the CSV tables.
 * Show rebuilds the costume cards for the current character whenever a Costume tab is reserved.
 * Setting type swaps the visible grid and points m_listSelect and m_uiScrollViewSelect at it, so a
 * tab must be set before selectID or selectList use them. Setting selectID stores the per-tab id,
 * updates the other panels and the saved user data, highlights and scrolls to the card, then calls
 * _SelectItem to reload the lobby model and voice.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SAUIManagementList : GUIBase
{
    //_
    public GameObject goChar;
    public GameObject goWeapon;
    public GameObject goCostume;
    //_
    public UIScrollView uiScrollViewChar;
    public UIScrollView uiScrollViewWeapon;
    public UIScrollView uiScrollViewCostume;
    //_
    public UIGrid uiGridChar;
    public UIGrid uiGridWeapon;
    public UIGrid uiGridCostume;
    //_
    public TweenPosition tpCostume;
    public Transform tmPivot;
    //_
    private SACSVArenaUnlock.E_TYPE m_eType = SACSVArenaUnlock.E_TYPE.Total;
    /// <summary>
    /// Holds a tab requested before the panel is shown. Show applies it to type and then resets it
    /// to Total. A Costume reserve also makes Show rebuild the costume cards.
    /// </summary>
    public SACSVArenaUnlock.E_TYPE typeReserve { get; set; }
    public SACSVArenaUnlock.E_TYPE type
    {
        private get { return m_eType; }
        set
        {
            // Only a real change does anything; assigning the current tab again leaves the grids
            // and the selection untouched.
            if (m_eType != value)
            {
                m_eType = value;
                // Resetting to -1 before selectID is reassigned below forces the selectID setter's
                // change check to pass. The tab's stored id is then reapplied even if it equals
                // the previous tab's id (for example weapon 3 after character 3).
                m_nSelectID = -1;
                switch (value)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        {
                            goChar.SetActive(true);
                            goWeapon.SetActive(false);
                            goCostume.SetActive(false);
                            //_
                            m_listSelect = m_listChar;
                            m_uiScrollViewSelect = uiScrollViewChar;
                            selectID = m_nSelCharID;
                            //_
                            tpCostume.enabled = false;
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        {
                            goChar.SetActive(false);
                            goWeapon.SetActive(true);
                            goCostume.SetActive(false);
                            //_
                            m_listSelect = m_listWeapon;
                            m_uiScrollViewSelect = uiScrollViewWeapon;
                            selectID = m_nSelWeaponID;
                            //_
                            tpCostume.enabled = false;
                        }
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        {
                            // The tween direction is chosen from the stored costume id first: 0
                            // plays it in reverse, any other id forward. ResetToBeginning then
                            // rewinds it.
                            if (m_nSelCosutmeID == 0)
                            {
                                playCostume = false;
                            }
                            else
                            {
                                playCostume = true;
                            }
                            //_
                            tpCostume.ResetToBeginning();
                            goChar.SetActive(false);
                            goWeapon.SetActive(false);
                            goCostume.SetActive(true);
                            //_
                            m_listSelect = m_listCostume;
                            m_uiScrollViewSelect = uiScrollViewCostume;
                            selectID = m_nSelCosutmeID;
                        }
                        break;
                }
            }
        }
    }
    //_
    public bool IsPreviewMode = false;
    /// <summary>
    /// -1 means no card is selected. The three fields below keep each tab's last choice, so
    /// switching tabs can restore it.
    /// </summary>
    private int m_nSelectID = -1;
    private int m_nSelCharID;
    private int m_nSelWeaponID;
    private int m_nSelCosutmeID;
    /// <summary>
    /// Updated only when a character with level above 0 is picked through selectID; preview picks
    /// leave it unchanged.
    /// </summary>
    public int recentValidCharID;
    public int selectCharID
    {
        get
        {
            return m_nSelCharID;
        }
        set
        {
            m_nSelCharID = value;
        }
    }
    public int selectWeaponID
    {
        get
        {
            return m_nSelWeaponID;
        }
        set
        {
            m_nSelWeaponID = value;
        }
    }
    public int selectCostumeID
    {
        get
        {
            return m_nSelCosutmeID;
        }
        set
        {
            // Besides storing the id, this drives tpCostume: 0 plays it forward and any other id
            // plays it in reverse.
            m_nSelCosutmeID = value;
            if (m_nSelCosutmeID == 0)
            {
                playCostume = true;
            }
            else
            {
                playCostume = false;
            }
        }
    }

    //_
    private UIScrollView m_uiScrollViewSelect;
    /// <summary>
    /// Aliases one of the three lists below, chosen by the type setter; it is not a separate list.
    /// </summary>
    private List<SAUICardItemPiece> m_listSelect;
    private List<SAUICardItemPiece> m_listChar = new List<SAUICardItemPiece>();
    private List<SAUICardItemPiece> m_listWeapon = new List<SAUICardItemPiece>();
    private List<SAUICardItemPiece> m_listCostume = new List<SAUICardItemPiece>();
    //_
    public int selectID
    {
        get
        {
            return m_nSelectID;
        }
        // Setting an id runs the whole selection pipeline for the current tab: per-tab storage,
        // other panels, user data, card highlight and scroll, then _SelectItem.
        set
        {
            // Only a changed id does anything, so clicking the already selected card has no
            // effect.
            if (m_nSelectID != value)
            {
                m_nSelectID = value;
                switch (type)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        {
                            selectCharID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementName>().id = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementMenu>().charID = value;
                            // A character with level above 0 becomes the saved user character and
                            // ends preview mode. A level 0 character is still written to
                            // SAUserManager.charID, but Save is not called and IsPreviewMode is
                            // turned on.
                            if (0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(value))
                            {
                                IsPreviewMode = false;
                                recentValidCharID = value;
                                //
                                GSingletonMono<SAUserManager>.Inst.charID = value;
                                GSingletonMono<SAUserManager>.Inst.Save();
                            }
                            else
                            {
                                IsPreviewMode = true;
                                GSingletonMono<SAUserManager>.Inst.charID = value;
                            }
                        }
                        break;

                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        {
                            selectWeaponID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementName>().id = value;
                            //
                            if (0 < GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(value))
                            {
                                GSingletonMono<SAUserManager>.Inst.weaponID = value;
                                GSingletonMono<SAUserManager>.Inst.Save();
                            }
                        }
                        break;

                    case SACSVArenaUnlock.E_TYPE.Costume:
                        {
                            selectCostumeID = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = value;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIManagementName>().id = value;
                            //
                            if (value == 0 || 0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(value))
                            {
                                GSingletonMono<SAUserManager>.Inst.SetSelectCostume(selectCharID, value);
                            }
                        }
                        break;
                }

                // Marks only the cards whose id matches as selected and scrolls to them. If no
                // card matches, every card is deselected and m_nSelList keeps its old value.
                for (int nIndex = 0, nCount = m_listSelect.Count; nIndex < nCount; nIndex++)
                {
                    if (m_listSelect[nIndex].id == value)
                    {
                        m_listSelect[nIndex].selected = true;
                        //
                        float fValue = 0;
                        // Passes 10 to SetScrollViewPosRect when the lobby state is Total and this
                        // panel is shown, and 10000 otherwise.
                        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().state == SAUISceneLobby.E_STATE.Total && isShow == true)
                        {
                            fValue = 10;
                        }
                        else
                        {
                            fValue = 10000;
                        }
                        GUIManager.SetScrollViewPosRect(
                            m_uiScrollViewSelect, m_listSelect[nIndex].tmCache, m_listSelect[nIndex].bounds, fValue);
                        //
                        m_nSelList = nIndex;
                    }
                    else
                    {
                        m_listSelect[nIndex].selected = false;
                    }
                }
                // Runs after the highlight so the lobby model and voice follow the new id.
                _SelectItem();
            }
        }
    }
    /// <summary>
    /// Index into m_listSelect of the highlighted card; it is -1 until a card has matched.
    /// </summary>
    private int m_nSelList = -1;
    public int selectList
    {
        get
        {
            return m_nSelList;
        }
        set
        {
            // Wraps around the ends. With 5 cards, -1 becomes 4 and 5 becomes 0. The card's id
            // then goes through selectID, so stepping past either end cycles through the list.
            if (0 > value)
            {
                m_nSelList = m_listSelect.Count - 1;
            }
            else if (m_listSelect.Count <= value)
            {
                m_nSelList = 0;
            }
            else
            {
                m_nSelList = value;
            }
            selectID = m_listSelect[m_nSelList].id;
        }
    }
    //_
    public bool playCostume
    {
        set
        {
            if (value == true)
            {
                tpCostume.PlayForward();
            }
            else
            {
                tpCostume.PlayReverse();
            }
        }
    }
    //_
    public override void Awake()
    {
        base.Awake();

        //_     갱신
        _FitPosition();
        // Re-applies the pivot offset whenever the screen ratio changes; the direct call above
        // covers the current ratio.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

        // Only the character and weapon grids get the custom sort here; the costume grid is left
        // with its own settings.
        uiGridChar.onCustomSort = _Compare;
        uiGridWeapon.onCustomSort = _Compare;
        //_
        foreach (KeyValuePair<int, SACSVCharacter.S_Data> kvp in GSingleton<SACSVManager>.Inst.character.hashList)
        {
            // Each character row in the CSV table becomes a pooled card named by its id padded to
            // three digits (7 gives "007"). The card is parented under the grid with its local
            // transform reset.
            SAUICardItemPiece pfNew = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>();
            pfNew.name = kvp.Key.ToString("000");
            //_
            pfNew.type = SACSVArenaUnlock.E_TYPE.Character;
            pfNew.id = kvp.Key;
            // Every card reports clicks to OnClickSelectItemCB, which feeds selectID.
            pfNew.callbackClick = OnClickSelectItemCB;
            pfNew.visibleLevel = true;
            //_
            pfNew.tmCache.parent = uiGridChar.transform;
            pfNew.tmCache.localPosition = Vector3.zero;
            pfNew.tmCache.localRotation = Quaternion.identity;
            pfNew.tmCache.localScale = Vector3.one;
            pfNew.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            //_
            m_listChar.Add(pfNew);
        }
        //_
        foreach (KeyValuePair<int, SACSVWeapon.S_Data> kvp in GSingleton<SACSVManager>.Inst.weapon.hashList)
        {
            // Weapon cards are built the same way. Like the character cards they are made only
            // once here, while costume cards are rebuilt in Show.
            SAUICardItemPiece pfNew = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>();
            pfNew.name = kvp.Key.ToString("000");
            //_
            pfNew.type = SACSVArenaUnlock.E_TYPE.Weapon;
            pfNew.id = kvp.Key;
            pfNew.callbackClick = OnClickSelectItemCB;
            pfNew.visibleLevel = true;
            //_
            pfNew.tmCache.parent = uiGridWeapon.transform;
            pfNew.tmCache.localPosition = Vector3.zero;
            pfNew.tmCache.localRotation = Quaternion.identity;
            pfNew.tmCache.localScale = Vector3.one;
            pfNew.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
            //_
            m_listWeapon.Add(pfNew);
        }
    }
    //_
    public override bool Show(bool IsShow,
        GUIBase.E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide)
    {
        // If the base class refuses the show or hide, nothing here runs.
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }
        //_
        if (IsShow == true)
        {
            //_     업데이트
            selectCharID = GSingletonMono<SAUserManager>.Inst.charID;
            // Both stored ids are refreshed from SAUserManager on every show, before the reserved
            // tab is applied.
            selectWeaponID = GSingletonMono<SAUserManager>.Inst.weaponID;

            // Costume cards are rebuilt only for a reserved Costume tab. They use the character id
            // just refreshed above, so the cards belong to the current character.
            if (typeReserve == SACSVArenaUnlock.E_TYPE.Costume)
            {
                List<int> listID = GSingleton<SACSVManager>.Inst.costume.GetDataList(m_nSelCharID);
                // Init
                if (0 < m_listCostume.Count)
                {
                    // The previous character's costume cards are hidden and dropped from the list
                    // before new ones are added.
                    for (int nIndex = 0, nCount = m_listCostume.Count; nIndex < nCount; nIndex++)
                    {
                        m_listCostume[nIndex].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                    }
                    m_listCostume.Clear();
                }
                // 갯수
                for (int nIndex = 0, nCount = listID.Count; nIndex < nCount; nIndex++)
                {
                    // One card for each costume id that the CSV lists for this character, set up
                    // like the character and weapon cards in Awake.
                    SAUICardItemPiece pfNew = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItemPiece>();
                    pfNew.name = listID[nIndex].ToString("000");
                    //_
                    pfNew.type = SACSVArenaUnlock.E_TYPE.Costume;
                    pfNew.id = listID[nIndex];
                    pfNew.callbackClick = OnClickSelectItemCB;
                    pfNew.visibleLevel = true;
                    //_
                    pfNew.tmCache.parent = uiGridCostume.transform;
                    pfNew.tmCache.localPosition = Vector3.zero;
                    pfNew.tmCache.localRotation = Quaternion.identity;
                    pfNew.tmCache.localScale = Vector3.one;
                    pfNew.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
                    //_
                    m_listCostume.Add(pfNew);
                }
            }
            //_
            if (typeReserve != SACSVArenaUnlock.E_TYPE.Total)
            {
                // Going through the type setter switches the grid and reselects the tab's stored
                // id. Clearing the reserve afterward means a later show without a new request
                // keeps the current tab.
                type = typeReserve;
                typeReserve = SACSVArenaUnlock.E_TYPE.Total;
            }

            //_
            switch (type)
            {
                // Reapplies the tab's stored id only when the selection differs from it. Only in
                // that case is the lobby animation updated.
                case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        if (selectID != selectCharID)
                        {
                            selectID = selectCharID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        if (selectID != selectWeaponID)
                        {
                            selectID = selectWeaponID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        if (selectID != selectCostumeID)
                        {
                            selectID = selectCostumeID;
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().UpdateAnimation();
                        }
                    }
                    break;
            }

            if (type == SACSVArenaUnlock.E_TYPE.Costume)
            {
                // The costume grid is repositioned right after its cards may have been rebuilt.
                uiGridCostume.Reposition();
            }
            //_     업데이트
            UpdateInfo();
            //_     선택
            _SelectItem();
        }
        else
        {
            // On hide, stops any voice that _SelectItem started in the lobby.
            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().StopVoice();
        }
        return true;
    }
    //_
    public void UpdateInfo()
    {
        // Refreshes every card in the active list and repositions its grid. Then it sorts
        // m_listSelect by the same key as _Compare, so the list order follows the grid order.
        for (int nIndex = 0, nCount = m_listSelect.Count; nIndex < nCount; nIndex++)
        {
            m_listSelect[nIndex].UpdateInfo();
        }
        _GetGrid(type).Reposition();
        //_ 정렬
        m_listSelect.Sort((SAUICardItemPiece _lhs, SAUICardItemPiece _rhs) =>
        {
            // Key is the id, plus 10000 when the item is not owned. Owned id 12 gives 12 and
            // unowned id 3 gives 10003, so owned cards come first, each group in id order.
            int nLeftValue = _lhs.id + (_lhs.hasItem == true ? 0 : 10000);
            int nRightValue = _rhs.id + (_rhs.hasItem == true ? 0 : 10000);
            if (nLeftValue > nRightValue) return 1;
            else if (nLeftValue < nRightValue) return -1;
            return 0;
        });
    }
    //_
    public void UpdateObjectState()
    {
        // Grayscale 0 shows the lobby model in full colour and 1 grays it. An item with level
        // above 0 counts as owned.
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                {
                    if (0 < GSingletonMono<SAUserManager>.Inst.GetCharLevel(selectID))
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 0;

                    }
                    else
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 1;
                    }
                }
                break;

            case SACSVArenaUnlock.E_TYPE.Weapon:
                {
                    if (0 < GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(selectID))
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 0;
                    }
                    else
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 1;
                    }
                }
                break;

            case SACSVArenaUnlock.E_TYPE.Costume:
                {
                    // Preview mode (an unowned character) forces gray. Otherwise costume 0 or an
                    // owned costume shows in colour.
                    if (IsPreviewMode == true)
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 1;
                    }
                    else if (selectID == 0 || 0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(selectID))
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 0;
                    }
                    else
                    {
                        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().objChar.grayscale = 1;
                    }
                }
                break;
        }
    }
    //_
    private UIGrid _GetGrid(SACSVArenaUnlock.E_TYPE type)
    {
        // Returns null for Total or any other value without a grid.
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                return uiGridChar;
            case SACSVArenaUnlock.E_TYPE.Weapon:
                return uiGridWeapon;
            case SACSVArenaUnlock.E_TYPE.Costume:
                return uiGridCostume;
        }
        return null;
    }

    //_
    private int _Compare(Transform t1, Transform t2)
    {
        // Reads the card components off the grid's child transforms and orders them by the same
        // owned-first key as UpdateInfo.
        SAUICardItemPiece pfLeft = t1.GetComponent<SAUICardItemPiece>();
        SAUICardItemPiece pfRight = t2.GetComponent<SAUICardItemPiece>();
        int nLeftValue = pfLeft.id + (pfLeft.hasItem == true ? 0 : 10000);
        int nRightValue = pfRight.id + (pfRight.hasItem == true ? 0 : 10000);

        if (nLeftValue > nRightValue) return 1;
        else if (nLeftValue < nRightValue) return -1;
        return 0;
    }

    //_
    private void _FitPosition()
    {
        // Only the IPhoneX ratio moves the pivot, 22 units up; every other ratio puts it back at
        // zero.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._IPhoneX: tmPivot.localPosition = new Vector3(0, 22, 0); break;
            default: tmPivot.localPosition = Vector3.zero; break;
        }
    }

    // ###################################################################################################
    void OnClickSelectItemCB(int id)
    {
        // The click sound plays only for a different card. The assignment below always runs, but
        // selectID ignores an unchanged id.
        if (selectID != id)
        {
            GSingletonMono<GSoundManager>.Inst.Add(
                    GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
                );
        }

        selectID = id;
    }
    //_
    private void _SelectItem()
    {
        // Voice data is looked up for the current character on every tab, including weapon and
        // costume selections.
        SACSVCharacterVoice.S_Data data = GSingleton<SACSVManager>.Inst.characterVoice.GetData(m_nSelCharID);
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                // The Character tab loads the character with its saved costume and weapon 0. When
                // the voice list is not empty, a random entry is played.
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>()
                    .LoadChar(m_nSelCharID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume(m_nSelCharID), 0, true);
                //_     음성
                if (0 < data.selectChar.Length)
                {
                    int nIndex = UnityEngine.Random.Range(0, data.selectChar.Length);
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(data.selectChar[nIndex].value);
                }
                break;

            case SACSVArenaUnlock.E_TYPE.Weapon:
                // The Weapon tab keeps the saved costume and adds the selected weapon. A random
                // weapon-selection voice plays when any exist.
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>()
                    .LoadChar(m_nSelCharID, GSingletonMono<SAUserManager>.Inst.GetSelectCostume(m_nSelCharID), m_nSelWeaponID, true);
                if (0 < data.selectWeapon.Length)
                {
                    int nIndex = UnityEngine.Random.Range(0, data.selectWeapon.Length);
                    GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(data.selectWeapon[nIndex].value);
                }
                break;

            case SACSVArenaUnlock.E_TYPE.Costume:
                // The Costume tab loads the stored costume id with weapon 0. It refreshes the info
                // panel's buttons and plays the costume's own select sound.
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>()
                    .LoadChar(m_nSelCharID, m_nSelCosutmeID, 0, true);
                //_
                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().UpdateButtonState();
                SACSVCostume.S_Data tempData = GSingleton<SACSVManager>.Inst.costume.GetData(selectCostumeID);
                GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().PlayVoice(tempData.select_sound.value);
                break;
        }
        // Runs last, so the grayscale matches the model just loaded.
        UpdateObjectState();
    }
}

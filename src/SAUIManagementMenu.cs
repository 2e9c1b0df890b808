/*
 * Runs the management menu beside the list. It shows the character or weapon sub-menu for the
 * current tab, shows how many of the current character's costumes are owned with a notice badge,
 * and forwards button clicks to the lobby. SAUIManagementList sets charID whenever a character is
 * selected, and the click handlers read the list's selected character and costume ids back. Every
 * click handler returns early while the lobby is tweening.
 */
using UnityEngine;

using System.Collections.Generic;

public class SAUIManagementMenu : GUIBase
{
    public GameObject goChar;
    public GameObject goWeapon;
    public GameObject goCostumeNotice;
    public UILabel uiLabelCostumeCount;
    public UILabel uiLabelCostumeNoticeCount;
    //_
    public Transform tmPivot;
    //_
    private SACSVArenaUnlock.E_TYPE m_eType = SACSVArenaUnlock.E_TYPE.Total;
    public SACSVArenaUnlock.E_TYPE type
    {
        private get { return m_eType; }
        set
        {
            if (m_eType != value)
            {
                m_eType = value;
                switch (value)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        goChar.SetActive(true);
                        goWeapon.SetActive(false);
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        goChar.SetActive(false);
                        goWeapon.SetActive(true);
                        break;
                    // The Costume tab hides both sub-menus.
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        goChar.SetActive(false);
                        goWeapon.SetActive(false);
                        break;
                }
            }
        }
    }
    //_
    public int charID
    {
        // Write-only. An id of 0 is ignored, so the labels keep showing the previous character.
        set
        {
            if (value != 0)
            {
                // Counts the costumes with level above 0. For 2 owned out of 5 the label reads
                // "2/5"; a null list reads "0/0".
                List<int> costumeList = GSingleton<SACSVManager>.Inst.costume.GetDataList(value);
                int equipCount = 0;
                if (costumeList != null)
                {
                    for (int nIndex = 0, nCount = costumeList.Count; nIndex < nCount; nIndex++)
                    {
                        if (0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(costumeList[nIndex]))
                        {
                            equipCount++;
                        }
                    }
                }
                // Despite its name, noticeCount is given the character id; the notice count is
                // looked up from it.
                noticeCount = value;
                uiLabelCostumeCount.text = string.Format("{0}/{1}", equipCount, costumeList != null ? costumeList.Count : 0);
            }
        }
    }
    private int noticeCount
    {
        set
        {
            // The badge object is shown only for a count above 0, but the label text is updated in
            // every case.
            int remainCount = GSingletonMono<SAItemCountManager>.Inst.GetCostumeNoticeCount(value);
            goCostumeNotice.SetActive(remainCount > 0);
            uiLabelCostumeNoticeCount.text = remainCount.ToString();
        }
    }
    //_
    public override void Awake()
    {
        base.Awake();


        //_     갱신
        _FitPosition();
        // Re-applies the pivot offset on each screen-ratio change.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }
    //_
    private void _FitPosition()
    {
        // Picks a fixed pivot offset per screen ratio; any ratio not listed uses (-70, 0, 0).
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                tmPivot.localPosition = new Vector3(-70, 40, 0);
                break;
            case SAUIFitManager.E_RATIO._4x3:
                tmPivot.localPosition = new Vector3(-70, 51, 0);
                break;
            case SAUIFitManager.E_RATIO._18x9:
                tmPivot.localPosition = new Vector3(-21, 0, 0);
                break;
            case SAUIFitManager.E_RATIO._IPhoneX:
                tmPivot.localPosition = new Vector3(-30, 0, 0);
                break;
            default: tmPivot.localPosition = new Vector3(-70, 0, 0); break;
        }
    }

    // ###################################################################################################
    public void OnClickCostume()
    {
        // Clicks are ignored while the lobby is tweening.
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening == true)
        {
            return;
        }
        // Before opening the costume menu, the list's costume id is set to the character's saved
        // costume, so the costume tab starts on the equipped one.
        GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID =
            GSingletonMono<SAUserManager>.Inst.GetSelectCostume(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID);
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Costume;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    //_
    public void OnClickCharLevelUp()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening == true)
        {
            return;
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.CharLevelUp;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    //_
    public void OnClickWeaponLevelUp()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening == true)
        {
            return;
        }
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.WeaponLevelUp;
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MENU_IN));
    }
    public void OnClickCostumeSelect()
    {
        if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening == true)
        {
            return;
        }
        // Equips only a costume with level above 0 for the list's selected character. Unlike the
        // list's selectID, id 0 is not accepted here.
        if (0 < GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID))
        {
            GSingletonMono<SAUserManager>.Inst.SetSelectCostume(
                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID,
                GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCostumeID
            );
        }
    }
}

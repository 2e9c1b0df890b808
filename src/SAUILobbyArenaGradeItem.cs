/*
 * Shows one arena grade row in the lobby. Setting csv fills in the point threshold, icon and name,
 * then takes a pooled card for each unlock row of that grade and files it into the character,
 * costume or weapon grid. Show later shades each card by the level the player owns. UpdateInfo
 * toggles the marker for the player's current grade. The reward button hands this grade to the
 * shared box-info popup and opens it.
 */
using System.Collections.Generic;
using UnityEngine;


public class SAUILobbyArenaGradeItem : GUIBase
{
    public GameObject goMeMarker;
    public UILabel uiLabelNeedPoint;
    public UISprite uiSpriteIcon;
    public UILabel uiLabelGradeName;
    public UIGrid uiGridUnlockChar;
    public UIGrid uiGridUnlockCostume;
    public UIGrid uiGridUnlockWeapon;
    public UILocalize uiLocalizeGrade;
    public UILocalize uiLocalizeBoxInfo;
    public UILocalize uiLocalizeChar;
    public UILocalize uiLocalizeWeapon;
    public UILocalize uiLocalizeCostume;

    SAObjectBoxUI m_objBoxUI;

    /// <summary>
    /// Cards built by the csv setter; Show and _HideItem walk this list, and each setter call
    /// appends to it.
    /// </summary>
    List<SAUICardItem> m_listItem = new List<SAUICardItem>();
    SACSVArenaGrade.S_Data m_stCSV = new SACSVArenaGrade.S_Data();
    /// <summary>
    /// Stays -1 until csv is set, so UpdateInfo before that compares the player's grade against -1.
    /// </summary>
    int m_nArenaGrade = -1;



    public SACSVArenaGrade.S_Data csv
    {
        set
        {
            m_stCSV = value;
            m_nArenaGrade = m_stCSV.arenaGrade.value;

            // A needPoint of 1200 shows as "1200+".
            uiLabelNeedPoint.text = string.Format("{0}+", value.needPoint.value);
            uiSpriteIcon.spriteName = value.icon.value;
            uiLabelGradeName.text = Localization.Get(value.name.value);

            uiLocalizeGrade.setKey = value.name.value;

            uiLocalizeBoxInfo.setKey = "TEXT_ARENA_GRADE_REWARD_INFO";

            uiLocalizeChar.setKey = "TEXT_CHAR_MANAGE_TITLE";
            uiLocalizeWeapon.setKey = "TEXT_WEAPON_MANAGE_TITLE";
            uiLocalizeCostume.setKey = "TEXT_COSTUME_MANAGE_TITLE";

            List<SACSVArenaUnlock.S_Data> listData = null;
            // With no unlock rows for this grade, the labels stay filled but no cards are built
            // and the grids are not repositioned.
            if (null == (listData = GSingleton<SACSVManager>.Inst.arenaUnlock.GetData(value.arenaGrade.value)))
                return;

            // Per-type buckets exist only for the collider rule after the loop; each card is also
            // kept in m_listItem.
            var data = new Dictionary<SACSVArenaUnlock.E_TYPE, List<SAUICardItem>>()
            {
                { SACSVArenaUnlock.E_TYPE.Character, new List<SAUICardItem>() },
                { SACSVArenaUnlock.E_TYPE.Costume, new List<SAUICardItem>() },
                { SACSVArenaUnlock.E_TYPE.Weapon, new List<SAUICardItem>() }
            };

            for (int i = 0, max = listData.Count; i < max; ++i)
            {
                SAUICardItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUICardItem>(E_SHOW_TYPE.Default);
                // Zero-padded to three digits, so id 7 becomes "007".
                uiItem.name = listData[i].unlockID.value.ToString("000");

                uiItem.type = listData[i].unlockType.value;
                uiItem.id = listData[i].unlockID.value;

                uiItem.callbackClick = OnClickItemCB;
                // Cards here show no level, start unselected and have their press-scale effect
                // turned off.
                uiItem.visibleLevel = false;
                uiItem.selected = false;



                UIButtonScale uiBTscale = uiItem.uiSpriteBG.GetComponent<UIButtonScale>();
                uiBTscale.enabled = false;

                m_listItem.Add(uiItem);
                

                data[uiItem.type].Add(uiItem);

                //부모 지정 후 위치, 회전, 크기 초기화
                switch (uiItem.type)
                {
                    case SACSVArenaUnlock.E_TYPE.Character:
                        uiItem.tmCache.parent = uiGridUnlockChar.transform;
                        
                        // The category's title label is hidden as soon as that category receives a
                        // card, so a title stays visible only over an empty grid.
                        uiLocalizeChar.gameObject.SetActive(false);
                        break;
                    case SACSVArenaUnlock.E_TYPE.Costume:
                        uiItem.tmCache.parent = uiGridUnlockCostume.transform;
                        
                        uiLocalizeCostume.gameObject.SetActive(false);
                        break;
                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        uiItem.tmCache.parent = uiGridUnlockWeapon.transform;
                        
                        uiLocalizeWeapon.gameObject.SetActive(false);
                        break;
                }

                uiItem.tmCache.localPosition = Vector3.zero;
                uiItem.tmCache.localRotation = Quaternion.identity;
                uiItem.tmCache.localScale = Vector3.one;

                uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
            }

            //in categories with fewer than 5 items, disable the items' colliders
            foreach ( var skvp in data )
            {
                // For example, 3 costume cards lose their colliders, while a category with 5 or
                // more weapon cards keeps them.
                if (5 > skvp.Value.Count)
                {
                    for ( int i = 0, max = skvp.Value.Count; i < max; ++ i )
                    {
                        skvp.Value[i].uiSpriteBG.GetComponent<BoxCollider>().enabled = false;
                    }
                }
            }

            // Repositioned once, after every card has been parented, so each grid lays out its
            // full set.
            uiGridUnlockChar.Reposition();
            uiGridUnlockCostume.Reposition();
            uiGridUnlockWeapon.Reposition();
        }
    }
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // If the base class refuses the change, none of the card shading below runs.
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            for (int i = 0, max = m_listItem.Count; i < max; ++i)
            {
                SAUICardItem item = m_listItem[i];
                int level = _GetItemLevel(item);
                // -1 comes from _GetItemLevel for a type outside its switch; such cards are left
                // untouched.
                if (level == -1)
                    continue;

                if (level == 0)
                    item.hasItem = false;
                else
                    item.hasItem = true;

                // hasItem follows the real owned level, but fixedLevel replaces it for the
                // grayscale choice. Owned level 0 with fixedLevel 3 gives hasItem false and a
                // full-colour icon.
                if (item.fixedLevel != 0)
                    level = item.fixedLevel;

                if (level == 0)
                    item.uiTextureIcon.grayscale = 1f;
                else
                    item.uiTextureIcon.grayscale = 0f;

            }
        }
        else
        {
            // Hiding this row also closes the shared reward popup it may have opened.
            GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }


        return true;
    }

    public void UpdateInfo()
    {
        // The marker shows only on the row whose grade equals the grade level the player's
        // winPoint maps to.
        int currGradeLevel = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(GSingletonMono<SAUserManager>.Inst.winPoint);
        goMeMarker.SetActive(currGradeLevel == m_nArenaGrade);
    }

    /// <summary>
    /// Reads the player's level for the card's id from the matching user-manager lookup, or returns
    /// -1 for any other type.
    /// </summary>
    int _GetItemLevel(SAUICardItem uiItem)
    {
        switch (uiItem.type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                return GSingletonMono<SAUserManager>.Inst.GetCharLevel(uiItem.id);
            case SACSVArenaUnlock.E_TYPE.Weapon:
                return GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(uiItem.id);
            case SACSVArenaUnlock.E_TYPE.Costume:
                return GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(uiItem.id);
        }
        return -1;
    }

    void _HideItem()
    {
        // Hides every card and then relays all three grids.
        for (int i = 0; i < m_listItem.Count; ++i)
        {
            m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        
        }
        uiGridUnlockChar.Reposition();
        uiGridUnlockCostume.Reposition();
        uiGridUnlockWeapon.Reposition();
    }

    void _ReleaseObject()
    {
        if (null != m_objBoxUI)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBoxUI = null;
        }
    }

    public void OnClickRewardInfo()
    {
        // arenaGrade must be set before Show; the popup's setter only builds entries while its
        // list is empty.
        GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().arenaGrade = m_stCSV.arenaGrade.value;        
        GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
    }

    void OnClickItemCB(int id)
    {
    }
}

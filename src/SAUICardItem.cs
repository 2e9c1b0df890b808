/*
 * Displays one character, costume or weapon card. Setting type picks the background, frame and
 * name sprites and the label outline colors. Setting id looks up the CSV row for that type, loads
 * its icon and name key, and calls UpdateInfo, which reads the user's owned level. Type must be
 * set before id, because the id setter switches on type and each _UpdateInfo method reads the row
 * that setter cached. fixedLevel overrides the owned level for display only. selected toggles
 * goSelect, or restyles the card itself when goSelect is unassigned, and clicks report the id
 * through callbackClick.
 */
using UnityEngine;

// 카드 정보.
public class SAUICardItem : GUIBase
{
    public UILabel       uiLabelName;
    public UILabel       uiLabelLevel;
    public UITexture     uiTextureIcon;
    public GameObject    goMaxLevel;
    public GameObject    goLevel;
    public GameObject    goSelect;
    public Transform     tmSelectPos;
    public UISprite      uiSpriteBG;
    public UISprite      uiSpriteFrame;
    public UISprite      uiSpriteLevelBG;
    public UILocalize    uiLocalizeName;
    public UILocalize    uiLocalizeLevel;

    /// <summary>
    /// Rows cached by the id setter; only the one matching type is refreshed, so the others may
    /// still hold rows from an earlier id.
    /// </summary>
    protected SACSVCharacter.S_Data     m_stCSVChar;
    protected SACSVCostume.S_Data       m_stCSVCostume;
    protected SACSVWeapon.S_Data        m_stCSVWeapon;
    /// <summary>
    /// Held in GCryptValue wrappers and read or written only through .value.
    /// </summary>
    protected GCryptValue<int>          m_cvID = new GCryptValue<int>();
    protected GCryptValue<int>          m_cvFixedLevel = new GCryptValue<int>();

    /// <summary>
    /// Starts at Total, which no switch case handles, so the first real type assigned always counts
    /// as a change and gets styled.
    /// </summary>
    protected SACSVArenaUnlock.E_TYPE   m_eType = SACSVArenaUnlock.E_TYPE.Total;
    public SACSVArenaUnlock.E_TYPE      type
    {
        get { return m_eType; }

        set
        {
            // Setting the same type again does nothing; the deselect branch of selected relies on
            // this by resetting m_eType to Total first to force a restyle.
            if (m_eType != value)
            {
                m_eType = value;

                switch (value)
                {
                    // Each case sets the three sprites and two outline colors for that card kind;
                    // Total and any unlisted value only update m_eType.
                    case SACSVArenaUnlock.E_TYPE.Character:
                        uiSpriteBG.spriteName = "ui_card_creator_bg";
                        uiSpriteFrame.spriteName = "ui_card_creator_frame";
                        uiSpriteLevelBG.spriteName = "ui_card_creator_name_bg";

                        uiLabelName.effectColor = new Color32(12, 66, 54, 255);
                        uiLabelLevel.effectColor = new Color32(11, 38, 50, 255);
                        break;

                    case SACSVArenaUnlock.E_TYPE.Weapon:
                        uiSpriteBG.spriteName = "ui_card_weapon_bg";
                        uiSpriteFrame.spriteName = "ui_card_weapon_frame";
                        uiSpriteLevelBG.spriteName = "ui_card_weapon_name_bg";

                        uiLabelName.effectColor = new Color32(95, 26, 31, 255);
                        uiLabelLevel.effectColor = new Color32(76, 17, 21, 255);
                        break;

                    case SACSVArenaUnlock.E_TYPE.Costume:
                        uiSpriteBG.spriteName = "ui_card_costume_bg";
                        uiSpriteFrame.spriteName = "ui_card_costume_frame";
                        uiSpriteLevelBG.spriteName = "ui_card_costume_name_bg";

                        uiLabelName.effectColor = new Color32(8, 94, 46, 255);
                        uiLabelLevel.effectColor = new Color32(34, 50, 11, 255);
                        break;
                }
            }
        }
    }

    // 아이템 아이디.
    public int id
    {
        get { return m_cvID.value; }
        
        // There is no equality check, so assigning the same id again still reloads the icon and
        // refreshes the level display.
        set
        {
           
            m_cvID.value = value;

            // If type is still Total, no row, icon or name is loaded, and UpdateInfo then does
            // nothing either.
            switch (type)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    m_stCSVChar = GSingleton<SACSVManager>.Inst.character.GetData(value);
                    // Characters and costumes share the UI/Textures/Char folder and weapons use
                    // UI/Textures/Weapon; an icon value of X loads "UI/Textures/Char/X".
                    uiTextureIcon.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Char/{0}", m_stCSVChar.icon.value));
                    uiLocalizeName.setKey = m_stCSVChar.name.value;
                    break;

                case SACSVArenaUnlock.E_TYPE.Costume:
                    m_stCSVCostume = GSingleton<SACSVManager>.Inst.costume.GetData(value);
                    uiTextureIcon.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Char/{0}", m_stCSVCostume.icon.value));
                    uiLocalizeName.setKey = m_stCSVCostume.name.value;
                    break;

                case SACSVArenaUnlock.E_TYPE.Weapon:
                    m_stCSVWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(value);
                    uiTextureIcon.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Weapon/{0}", m_stCSVWeapon.icon.value));
                    uiLocalizeName.setKey = m_stCSVWeapon.name.value;
                    break;
            }

            UpdateInfo();
        }
    }

    // 고정 레벨.
    public int fixedLevel
    {
        get { return m_cvFixedLevel.value; }
        
        // Refreshes only on a real change; 0 means no override, because the updaters apply
        // fixedLevel only when it is not 0.
        set
        {
            if (m_cvFixedLevel.value != value)
            {
                m_cvFixedLevel.value = value;
                UpdateInfo();
            }
        }
    }

    // 보이는 상황인가?
    public bool visibleLevel
    {
        // Write-only; it switches both level groups together, while the updaters later set them to
        // opposite states.
        set
        {
            goMaxLevel.SetActive(value);
            goLevel.SetActive(value);
        }
    }

    // 선택이 되었는가?
    public bool selected
    {
        set
        {
            // With no goSelect object, the card shows selection by swapping its own sprites and
            // colors, raising the background by 15 and lowering the select anchor by 10.
            if (null == goSelect)
            {
                if (value)
                {
                    uiSpriteBG.spriteName = "ui_card_select_bg";
                    uiSpriteFrame.spriteName = "ui_card_select_frame";
                    uiSpriteLevelBG.spriteName = "ui_card_select_name_bg";

                    uiLabelName.effectColor = new Color32(161, 90, 20, 255);
                    uiLabelLevel.effectColor = new Color32(51, 30, 9, 255);

                    uiSpriteBG.cachedTransform.localPosition = new Vector3(0, 15, 0);
                    tmSelectPos.localPosition = new Vector3(0, -10, 0);
                }
                else
                {
                    // Saves the type and resets m_eType to Total so the type setter sees a change
                    // and reapplies that type's sprites and colors.
                    var temp = m_eType;
                    m_eType = SACSVArenaUnlock.E_TYPE.Total;
                    type = temp;

                    uiSpriteBG.cachedTransform.localPosition = new Vector3(0, 0, 0);
                    tmSelectPos.localPosition = new Vector3(0, 0, 0);
                }
            }
            else
            {
                goSelect.SetActive(value);
            }
        }
    }

    // 바운드.
    public Bounds bounds { get; set; }

    // 아이템이 있는가?
    public bool hasItem { get; set; }

    // 등록된 콜백.
    public System.Action<int> callbackClick { get; set; }

    // 초기화.
    public override void Awake()
    {
        base.Awake();
        
        // Computed once here from the widgets under tmCache, relative to it; the public setter
        // lets callers replace it later.
        bounds = NGUIMath.CalculateRelativeWidgetBounds(tmCache);
    }

    // 정보 갱신.
    public void UpdateInfo()
    {
        // Does nothing when type is Total or unset.
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:  _UpdateInfoChar();   break;
            case SACSVArenaUnlock.E_TYPE.Costume:    _UpdateInfoCostume();   break;
            case SACSVArenaUnlock.E_TYPE.Weapon:     _UpdateInfoWeapon(); break;
        }
    }

    // 캐릭터 정보 갱신.
    protected virtual bool _UpdateInfoChar()
    {
        int iLevel = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value);
        if (iLevel == 0)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        if (fixedLevel != 0)
        {
            iLevel = fixedLevel;
        }

        if (iLevel == 0)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }


        // At or above the table's max level the marker replaces the level label.
        if (GSingleton<SACSVManager>.Inst.characterLevel.GetMaxLevel(m_stCSVChar.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);
            return true;
        }
        else
        {
            if (iLevel == 0)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                // The localize component is enabled only for the not-owned text; with it disabled,
                // the plain "Lv.N" text set below is not replaced by a localized key.
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }
        }

        goMaxLevel.SetActive(false);
        uiLabelLevel.gameObject.SetActive(true);

        return false;
    }

    // 코스튬 정보 갱신.
    protected virtual bool _UpdateInfoCostume()
    {
        int iLevel = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value);
        if (iLevel == 0)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        if (fixedLevel != 0)
        {
            iLevel = fixedLevel;
        }

        if (iLevel == 0)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }


        if (GSingleton<SACSVManager>.Inst.costumeLevel.GetMaxLevel(m_stCSVCostume.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);
            return true;
        }
        else
        {
            if (iLevel == 0)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }
        }

        goMaxLevel.SetActive(false);
        uiLabelLevel.gameObject.SetActive(true);

        return false;
    }

    // 무기 정보 갱신.
    protected virtual bool _UpdateInfoWeapon()
    {
        int iLevel = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value);
        if (iLevel == 0)
        {
            hasItem = false;
        }
        else
        {
            hasItem = true;
        }

        if (fixedLevel != 0)
        {
            iLevel = fixedLevel;
        }

        if (iLevel == 0)
        {
            uiTextureIcon.grayscale = 1f;
        }
        else
        {
            uiTextureIcon.grayscale = 0f;
        }


        if (GSingleton<SACSVManager>.Inst.weaponLevel.GetMaxLevel(m_stCSVWeapon.id.value) <= iLevel)
        {
            goMaxLevel.SetActive(true);
            uiLabelLevel.gameObject.SetActive(false);
            return true;
        }
        else
        {
            if (iLevel == 0)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", iLevel);
            }
        }

        goMaxLevel.SetActive(false);
        uiLabelLevel.gameObject.SetActive(true);

        return false;
    }


    #region UI 콜백

    // 선택했을 때.
    public void OnClickSelect()
    {
        // Sends the stored id to the registered callback; with no callback the click is ignored.
        if (null != callbackClick)
        {
            callbackClick(m_cvID.value);
        }
    }

    #endregion UI 콜백
}

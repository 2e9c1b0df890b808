/*
 * Shows the name and level of the item picked in the management list and keeps the shown id in a
 * GCryptValue. The id setter uses the type property to pick the CSV table for the name key and
 * SAUserManager for the level. A costume id of 0 falls back to the selected character.
 */
using UnityEngine;

public class SAUIManagementName : GUIBase
{
    public UILabel uiLabelLevel;
    public UILabel uiLabelName;
    public UILocalize uiLocalizeName;
    public UILocalize uiLocalizeLevel;
    //_
    public Transform tmNameInfo;
    //_
    public SACSVArenaUnlock.E_TYPE type { get; set; }
    //_
    private GCryptValue<int> m_cvID;
    public virtual int id
    {
        get
        {
            return m_cvID.value;
        }
        set
        {
            SACSVArenaUnlock.E_TYPE typeSel = type;
            int nIDSel = value;
            // For example, type Costume with value 0 shows the list's selected character name and
            // level, and stores that character id.
            if (nIDSel == 0 && typeSel == SACSVArenaUnlock.E_TYPE.Costume)
            {
                nIDSel = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectCharID;
                typeSel = SACSVArenaUnlock.E_TYPE.Character;
            }
            //_ 이름
            switch (typeSel)
            {
                case SACSVArenaUnlock.E_TYPE.Character:
                    {
                        SACSVCharacter.S_Data data = GSingleton<SACSVManager>.Inst.character.GetData(nIDSel);
                        uiLocalizeName.setKey = data.name.value;
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Weapon:
                    {
                        SACSVWeapon.S_Data data = GSingleton<SACSVManager>.Inst.weapon.GetData(nIDSel);
                        uiLocalizeName.setKey = data.name.value;
                    }
                    break;

                case SACSVArenaUnlock.E_TYPE.Costume:
                    {
                        SACSVCostume.S_Data data = GSingleton<SACSVManager>.Inst.costume.GetData(nIDSel);
                        uiLocalizeName.setKey = data.name.value;
                    }
                    break;
            }

            //_ 레벨
            int nLevel = _GetLevel(typeSel, nIDSel);
            // Level 0 shows the localized TEXT_DO_NOT_HAVE_ITEM key. Otherwise the localizer is
            // turned off and the label reads, for example, "Lv.3".
            if (nLevel == 0)
            {
                uiLocalizeLevel.setKey = "TEXT_DO_NOT_HAVE_ITEM";
                uiLocalizeLevel.enabled = true;
            }
            else
            {
                uiLocalizeLevel.enabled = false;
                uiLabelLevel.text = string.Format("Lv.{0}", nLevel);
            }


            //_
            m_cvID.value = nIDSel;
        }
    }
    //_
    public override void Awake()
    {
        base.Awake();


        //_     갱신
        _FitPosition();
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
    }
    //_
    protected int _GetLevel(SACSVArenaUnlock.E_TYPE type, int id)
    {
        // Returns the user's level from SAUserManager for the type. Total or any other type gives
        // 0, which the setter shows as not owned.
        switch (type)
        {
            case SACSVArenaUnlock.E_TYPE.Character:
                SACSVCharacter.S_Data dataSC = GSingleton<SACSVManager>.Inst.character.GetData(id);
                return GSingletonMono<SAUserManager>.Inst.GetCharLevel(id);
            case SACSVArenaUnlock.E_TYPE.Weapon:
                SACSVWeapon.S_Data dataSW = GSingleton<SACSVManager>.Inst.weapon.GetData(id);
                return GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(id);
            case SACSVArenaUnlock.E_TYPE.Costume:
                SACSVCostume.S_Data dataSCos = GSingleton<SACSVManager>.Inst.costume.GetData(id);
                return GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(id);
        }
        return 0;
    }
    //_
    private void _FitPosition()
    {
        // Skips positioning when no tmNameInfo is assigned.
        if (null == tmNameInfo)
        {
            return;
        }
        // Only the y position changes: 400 for the 4x3 ratio and 193 otherwise; x and z are kept.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._4x3: tmNameInfo.localPosition = new Vector3(tmNameInfo.localPosition.x, 400, tmNameInfo.localPosition.z); break;
            default: tmNameInfo.localPosition = new Vector3(tmNameInfo.localPosition.x, 193, tmNameInfo.localPosition.z); break;
        }
    }
}

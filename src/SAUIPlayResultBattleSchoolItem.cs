/*
 * Fills one row of a battle result list with the player's name, rank, kill count, character and
 * weapon icons, a highlight for the local player, and a gold reward looked up from an adjusted
 * rank. Awake stores the row's widget bounds in bounds.
 */
using UnityEngine;

public class SAUIPlayResultBattleSchoolItem : GUIBase
{

    public Bounds bounds { get; set; }

    public UILabel uiLabelRank;
    public UILabel uiLabelName;
    public UILabel uiLabelKill;
    public UILabel uiLabelGold;
    public UITexture uiTextureChar;
    public UITexture uiTextureWeapon;
    public GameObject goSelect;

    public override void Awake()
    {
        base.Awake();

        bounds = NGUIMath.CalculateRelativeWidgetBounds(tmCache);
    }

    public void SetData(string nickName, int charID, int charLevel, int weaponID, int weaponLevel, bool myPlayer, int rank, int killCount)
    {
        uiLabelName.text = nickName;
        // A rank of 0 shows "?"; any other rank is passed to the localized TEXT_RANK format.
        uiLabelRank.text = (0 == rank) ? "?" : string.Format(Localization.Get("TEXT_RANK"), rank);
        uiLabelKill.text = string.Format("{0}", killCount);

        // An ID of 0 clears the icon instead of looking up a CSV row; the weapon icon below
        // follows the same rule.
        if (0 == charID)
            uiTextureChar.mainTexture = null;
        else
        {
            SACSVCharacter.S_Data csvChar = GSingleton<SACSVManager>.Inst.character.GetData(charID);
            uiTextureChar.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Char/{0}", csvChar.icon.value));
        }

        if (0 == weaponID)
            uiTextureWeapon.mainTexture = null;
        else
        {
            SACSVWeapon.S_Data csvWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(weaponID);
            uiTextureWeapon.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Weapon/{0}", csvWeapon.icon.value));
        }


        if (myPlayer)
            goSelect.SetActive(true);
        else
            goSelect.SetActive(false);

        // In a tutorial the gold label shows 0 without any reward lookup.
        if (GSingletonMono<SATutorialManager>.Inst.isPlay)
        {
            uiLabelGold.text = "0";
        }
        else
        {
            // The reward index shifts the rank by the map's user capacity minus the players who
            // joined. For example, with maxUser 10, 6 joined and rank 2, the lookup uses index 2 +
            // 10 - 6 = 6.
            int idx = rank + GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value - GSingletonMono<SAPlayManager>.Inst.playerJoinCount;
            SACSVBlackoutReward.S_Data csvData = GSingleton<SACSVManager>.Inst.blockoutReward.GetData(idx);
            uiLabelGold.text = string.Format("{0}", csvData.gold.value);
        }
    }
}

/*
 * Extends the card with piece progress. Each override first gathers a level row and the owned
 * piece count, then runs the base updater. When the base reports max level, the card shows "count
 * / MAX" with a full bar and no level-up marker. Otherwise it shows "count / required", a bar
 * filled to their ratio, and the level-up marker once the count meets the requirement. The new
 * badge works differently per kind: characters show a count, costumes a flag and weapons never
 * show it.
 */
using UnityEngine;

// 카드 정보.
public class SAUICardItemPiece : SAUICardItem
{
    public GameObject       goNew;
    public GameObject       goLevelUp;

    public UILabel          uiLabelPieceAmout;
    public UILabel          uiLabelNewCount;
    public UIProgressBar    uiProgressBarAmount;

    // 캐릭터 정보 갱신.
    protected override bool _UpdateInfoChar()
    {
        // The level row is fetched before the base call, but its pieceAmount is used only in the
        // branch below max level.
        int iNextLv = GSingletonMono<SAUserManager>.Inst.GetCharLevel(m_stCSVChar.id.value, 1);
        SACSVCharacterLevel.S_Data stCSVCharLvl = GSingleton<SACSVManager>.Inst.characterLevel.GetData(m_stCSVChar.id.value, iNextLv);
        int iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(m_stCSVChar.id.value);
        int newCount = GSingletonMono<SAItemCountManager>.Inst.GetCostumeNoticeCount(m_stCSVChar.id.value);
        uiLabelNewCount.text = newCount.ToString();
        // The badge label always gets the count, but the badge itself appears only when the count
        // is positive.
        goNew.SetActive(newCount > 0);

        if(base._UpdateInfoChar())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1;
            goLevelUp.SetActive(false);
            return true;
        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVCharLvl.pieceAmount.value);
            // For example, 30 of 50 pieces shows "30 / 50", a bar at 0.6 and no level-up marker;
            // 50 of 50 fills the bar to 1 and shows the marker.
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVCharLvl.pieceAmount.value;

            if (iPieceAmount >= stCSVCharLvl.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }

            return false;
        }
    }

    // 코스튬 정보 갱신.
    protected override bool _UpdateInfoCostume()
    {
        int iNextLv = GSingletonMono<SAUserManager>.Inst.GetCostumeLevel(m_stCSVCostume.id.value, 0);
        SACSVCostumeLevel.S_Data stCSVCostumeLvl = GSingleton<SACSVManager>.Inst.costumeLevel.GetData(m_stCSVCostume.id.value, iNextLv);
        int iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetCostumePieceAmount(m_stCSVCostume.id.value);

        // For costumes the badge depends only on the user's new-item flag, with no count shown.
        goNew.SetActive(GSingletonMono<SAUserManager>.Inst.IsCostumeNewItem(m_stCSVCostume.id.value));

        if (base._UpdateInfoCostume())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1;
            goLevelUp.SetActive(false);

            return true;

        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVCostumeLvl.pieceAmount.value);
            // Same ratio and threshold as the character case, using the costume level row's
            // pieceAmount.
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVCostumeLvl.pieceAmount.value;


            if (iPieceAmount >= stCSVCostumeLvl.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }


            return false;
        }
    }

    // 무기 정보 갱신.
    protected override bool _UpdateInfoWeapon()
    {
        int iNextLv = GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_stCSVWeapon.id.value, 1);
        SACSVWeaponLevel.S_Data stCSVWeaponLvl = GSingleton<SACSVManager>.Inst.weaponLevel.GetData(m_stCSVWeapon.id.value, iNextLv);
        int iPieceAmount = GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(m_stCSVWeapon.id.value);
        // Weapons never show the new badge.
        goNew.SetActive(false);

        if (base._UpdateInfoWeapon())
        {
            uiLabelPieceAmout.text = string.Format("{0} / MAX", iPieceAmount);
            uiProgressBarAmount.value = 1;
            goLevelUp.SetActive(false);
            return true;
        }
        else
        {
            uiLabelPieceAmout.text = string.Format("{0} / {1}", iPieceAmount, stCSVWeaponLvl.pieceAmount.value);
            // Same ratio and threshold as the character case, using the weapon level row's
            // pieceAmount.
            uiProgressBarAmount.value = (float)iPieceAmount / (float)stCSVWeaponLvl.pieceAmount.value;


            if (iPieceAmount >= stCSVWeaponLvl.pieceAmount.value)
            {
                goLevelUp.SetActive(true);
            }
            else
            {
                goLevelUp.SetActive(false);
            }

            return false;
        }
    }
}

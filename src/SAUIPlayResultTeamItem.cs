/*
 * Fills one team result row with a player's name, their kill, death and like counts read from
 * SAPlayManager by player index, the character icon, and a highlight when the row is the local
 * player's.
 */
using UnityEngine;

public class SAUIPlayResultTeamItem : GUIBase
{
    public UILabel uiLabelName;
    public UILabel uiLabelKill;
    public UILabel uiLabelDeath;
    public UILabel uiLabelLike;
    public UITexture uiTextureChar;
    public GameObject goSelect;

    public void SetData(SAObjectPlayer objPlayer, bool myPlayer)
    {
        // A null player blanks every label, removes the icon and hides the highlight, so a reused
        // pooled row shows nothing left over from before.
        if (null == objPlayer)
        {
            uiLabelName.text = string.Empty;
            uiLabelKill.text = string.Empty;
            uiLabelDeath.text = string.Empty;
            uiLabelLike.text = string.Empty;
            uiTextureChar.mainTexture = null;
            goSelect.SetActive(false);
        }
        else
        {
            uiLabelName.text = objPlayer.nickName;
            uiLabelKill.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, objPlayer.index));
            uiLabelDeath.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashDeathCount, objPlayer.index));
            uiLabelLike.text = string.Format("{0}", GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, objPlayer.index));
            // The icon path is built from the character CSV row's icon value under
            // UI/Textures/Char.
            uiTextureChar.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Char/{0}", objPlayer.csvChar.icon.value));

            if (myPlayer)
                goSelect.SetActive(true);
            else
                goSelect.SetActive(false);
        }   
    }
}

/*
 * Offers a choice of random weapons and sends the one picked. Show fills each icon slot with a
 * different weapon from the weapon table, seeded per slot from room and player values, and records
 * each slot's weapon ID in m_listWeapon. OnClickSelect maps the clicked slot back through that
 * list, sends the weapon change with its level, and hides the panel. Awake positions the grid and
 * guide for the screen ratio and reruns that on resize.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIPlayWeaponChange : GUIBase
{
    public UIGrid           uiGrid;
    public UITexture[]      uiTexutreIcon;
    public UILabel[]        uiLabelWeaponLevel;

    public GameObject goGuide;

    /// <summary>
    /// Slot index to weapon ID, filled by Show and read by OnClickSelect.
    /// </summary>
    private GList<int>      m_listWeapon = new GList<int>();

    public override void Awake()
    {
        base.Awake();

        _FitPosition();

        var iter = GSingletonMono<SAUIFitManager>.Inst;
        iter.callbackResize += _FitPosition;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        base.Show(IsShow, ePopup, eType);

        if(IsShow)
        {
            // A working copy of the weapon IDs; each drawn ID is removed, so slots never repeat
            // and later slots stay empty once the copy runs out.
            List<int> listKey = new List<int>(GSingleton<SACSVManager>.Inst.weapon.hashList.Keys);

            m_listWeapon.Clear();

            for(int ii = 0; uiTexutreIcon.Length > ii; ++ii)
            {
                if(0 < listKey.Count && null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
                {
                    // The seed mixes the room timestamp, player index, change count and slot, so
                    // every client with the same values draws the same weapons.
                    int nSeed       = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.index * 10000 + GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.weaponChangeSeed * 10 + ii;
                    // This reseeds UnityEngine.Random's shared state for each slot, e.g. index 2
                    // and change seed 3 at slot 1 give timestamp + 20000 + 30 + 1.
                    Random.InitState(nSeed);

                    int nRandom     = Random.Range(0, listKey.Count);
                    var tableData   = GSingleton<SACSVManager>.Inst.weapon.GetData(listKey[nRandom]);

                    m_listWeapon.Add(listKey[nRandom]);

                    uiTexutreIcon[ii].mainTexture   = Resources.Load<Texture>(string.Format("UI/Textures/Weapon/{0}", tableData.icon.value));
                    uiLabelWeaponLevel[ii].text     = string.Format("LV.{0}", GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(listKey[nRandom], 1));
                    listKey.RemoveAt(nRandom);
                }
                else
                {
                    uiTexutreIcon[ii].mainTexture   = null;
                    uiLabelWeaponLevel[ii].text     = string.Empty;
                }
            }

            if (null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
            {
                var weapon = GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.csvWeapon;
                // The guide shows only when the target holds no weapon (ID 0) and has no pending
                // change ID.
                if (0 == weapon.id.value && 0 == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.weaponChangeID)
                {
                    goGuide.SetActive(true);
                }
                else
                    goGuide.SetActive(false);
            }
            else
                goGuide.SetActive(false);

        }

        return true;
    }

    public void OnClickSelect(GameObject goItem)
    {
        if(false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        if(null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer)
            return;

        // The slot index is the number after the first underscore of the clicked object's name and
        // must be below the number of weapons recorded in m_listWeapon.
        string[] arrName = goItem.name.Split('_');
        int nIndex = GValueParse.IntParse(arrName[1]);
        // The change is sent with the room timestamp plus 1000.
        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponChange(m_listWeapon[nIndex], GSingletonMono<SAUserManager>.Inst.GetWeaponLevel(m_listWeapon[nIndex], 1), GSingletonPun<GPhotonManager>.Inst.timeStamp + 1000);
        Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
    }

    private void _FitPosition()
    {
        SAUIFitManager.E_RATIO eRatio = SAUIFitManager.ratio;
        // On the iPhone X ratio the grid and guide sit higher, at y 100 and 257 instead of 80 and
        // 236.4; their x positions are kept.
        if (SAUIFitManager.E_RATIO._IPhoneX == eRatio)
        {
            uiGrid.transform.localPosition          = new Vector3(uiGrid.transform.localPosition.x, 100f, 0f);
            goGuide.transform.localPosition         = new Vector3(goGuide.transform.localPosition.x, 257f, 0f);
        }
        else
        {
            uiGrid.transform.localPosition          = new Vector3(uiGrid.transform.localPosition.x, 80f, 0f);
            goGuide.transform.localPosition         = new Vector3(goGuide.transform.localPosition.x, 236.4f, 0f);
        }
    }
}

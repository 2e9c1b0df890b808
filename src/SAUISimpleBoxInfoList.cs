/*
 * Builds the reward-box popup for one arena grade. SAUISimpleBoxInfoList creates a pooled
 * SAUISimpleBoxInfo for box grades 1 to 3, and each one reads its reward ranges and open time from
 * CSV tables. Showing the list plays every box's spawn animation and a popup sound. Hiding it
 * hides and forgets the entries, so the next arenaGrade assignment builds them again. A box model
 * is active only while its parent is on the UI layer.
 */
using System.Collections.Generic;
using UnityEngine;


public class SAUISimpleBoxInfo : GUIBase
{
    public UILabel uiLabelGold;
    public UILabel uiLabelChar;
    public UILabel uiLabelWeapon;
    public UILabel uiLabelTime;
    public Transform tmBoxPos;

    SAObjectBoxUI m_objBoxUI;

    /// <summary>
    /// Must be set before boxGrade, because the boxGrade setter reads it to look up the reward row.
    /// </summary>
    int m_nArenaGrade = 0;
    int m_nBoxGrade = 0;

    SACSVBoxInfo.S_Data m_stCSVBoxInfo = new SACSVBoxInfo.S_Data();
    SACSVBoxReward.S_Data m_stCSVBoxReward = new SACSVBoxReward.S_Data();

    public SACSVBoxInfo.S_Data stCSVBoxInfo { get { return m_stCSVBoxInfo; } }
    public SACSVBoxReward.S_Data stCSVBoxReward { get { return m_stCSVBoxReward; } }

    public int arenaGrade
    {
        set
        {
            m_nArenaGrade = value;
        }
    }

    public int boxGrade
    {
        set
        {
            m_nBoxGrade = value;
            m_stCSVBoxReward = GSingleton<SACSVManager>.Inst.boxReward.GetData(m_nArenaGrade, m_nBoxGrade);
            m_stCSVBoxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_nBoxGrade);
            // The table value is multiplied by 60 before formatting, so 5 becomes 300.
            int openTime = m_stCSVBoxInfo.openTime.value * 60;
            // Each range shows as "min~max", for example 10 and 50 give "10~50".
            uiLabelGold.text = string.Format("{0}~{1}", m_stCSVBoxReward.goldMin.value.ToString(), m_stCSVBoxReward.goldMax.value.ToString());
            uiLabelChar.text = string.Format("{0}~{1}", m_stCSVBoxReward.characterMin.value.ToString(), m_stCSVBoxReward.characterMax.value.ToString());
            uiLabelWeapon.text = string.Format("{0}~{1}", m_stCSVBoxReward.weaponMin.value.ToString(), m_stCSVBoxReward.weaponMax.value.ToString());
            uiLabelTime.text = SAConfig.TimeToString(openTime);
        }
    }

    public void PlayBoxAnimation()
    {
        // The previous model goes back to the pool first, so repeated plays do not stack models.
        _ReleaseObject();

        // If the pool returns null, no animation runs and the layer is left alone.
        if (null != (m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(m_stCSVBoxInfo.prefab.value, true)))
        {
            m_objBoxUI.slot = -1;
            m_objBoxUI.parent = tmBoxPos;
            m_objBoxUI.animator.enabled = true;
            m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Spawn;
            m_objBoxUI.state = SAObjectBoxUI.E_STATE.Total;

            // The layer check runs at once, so a model spawned under a non-UI parent is
            // deactivated immediately.
            UpdateLayer(tmBoxPos.gameObject.layer);
        }

    }

    public void UpdateLayer(int layer)
    {
        if (null == m_objBoxUI)
            return;

        // The model is switched on only when the layer matches the UI entry, and it is then moved
        // to the UI_Render layer.
        if (SAObject.layerMask[(int)SAObject.E_LAYER.UI] == layer)
        {
            m_objBoxUI.gameObject.SetActive(true);
            GLayer.SetLayer(m_objBoxUI.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER.UI_Render]);
        }
        else
            m_objBoxUI.gameObject.SetActive(false);
    }

    void _ReleaseObject()
    {
        if (null != m_objBoxUI)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBoxUI = null;
        }
    }
}

public class SAUISimpleBoxInfoList : GUIBase
{
    public UIGrid uiGrid;

    int m_nArenaGrade = 0;

    List<SAUISimpleBoxInfo> m_listItem = new List<SAUISimpleBoxInfo>();
    public List<SAUISimpleBoxInfo> listItem { get { return m_listItem; } }

    public int arenaGrade
    {
        set
        {
            // Entries are built only when none exist. A second assignment while the popup is open
            // is ignored, including its grade.
            if (m_listItem.Count == 0)
            {
                m_nArenaGrade = value;
                // Creates one entry each for box grades 1, 2 and 3.
                for (int i = 1; i <= 3; ++i)
                {
                    _AddItem(i);
                }
                uiGrid.Reposition();
            }
        }
    }

    public override Transform parent
    {
        set
        {
            base.parent = value;
            for (int i = 0, max = m_listItem.Count; i < max; ++i)
            {
                // Moving the popup under a new parent re-runs each box's layer check against that
                // parent's layer.
                m_listItem[i].UpdateLayer(value.gameObject.layer);
            }
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
		if( !base.Show(IsShow, ePopup, eType) )
			return false;

        // The screen fade and the UI manager's popup tracking follow the same visibility as this
        // popup.
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUISimpleBoxInfoList>(this, IsShow, ePopup);

        if (IsShow)
        {
            for (int i = 0; i < m_listItem.Count; ++i)
                m_listItem[i].PlayBoxAnimation();

            GSingletonMono<GSoundManager>.Inst.Add(
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP),
                false);
        }
        else
        {
            for (int i = 0; i < m_listItem.Count; ++i)
                m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            // Clearing the list after hiding lets the next arenaGrade assignment rebuild the
            // entries.
            m_listItem.Clear();
        }

		return true;
    }



    void _AddItem(int boxGrade)
    {
        SAUISimpleBoxInfo uiBoxInfo = GSingletonMono<GUIManager>.Inst.GetPool<SAUISimpleBoxInfo>(E_SHOW_TYPE.Default);
        // arenaGrade is assigned before boxGrade, because the boxGrade setter does the CSV
        // lookups.
        uiBoxInfo.arenaGrade = m_nArenaGrade;
        uiBoxInfo.boxGrade = boxGrade;
        uiBoxInfo.name = boxGrade.ToString();

        uiBoxInfo.tmCache.parent = uiGrid.transform;
        uiBoxInfo.tmCache.localPosition = Vector3.zero;
        uiBoxInfo.tmCache.localRotation = Quaternion.identity;
        uiBoxInfo.tmCache.localScale = Vector3.one;

        uiBoxInfo.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

        m_listItem.Add(uiBoxInfo);
    }
    
    public void OnClickClose()
    {
        // Closing goes through Show(false), which also releases the entries, and then plays the
        // close sound.
        Show(false, E_POPUP_TYPE.Fixed);
        GSingletonMono<GSoundManager>.Inst.Add(
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE),
            false);
    }
}

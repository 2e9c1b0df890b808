/*
 * Runs a group of GUIToggleItem buttons as a radio-style selection; each of its methods leaves at
 * most one item selected. With eObject On, the GameObject at the same index in listObj is the only
 * one left active. Clicks arrive through toggleSelected, whose response to a repeated click
 * depends on eOverlap, while UpdateToggle sets a selection from code without those rules. Awake
 * wires up the items found under tmButtons, and OnEnable can reapply nResetIndex each time the
 * group is enabled.
 */
using System;
using UnityEngine;
using System.Collections.Generic;



public class GUIToggle : MonoBehaviour
{
    public enum E_TYPE
    {
        BUTTON,
        BUTTONOBJECT,

        TOTAL,
    }

    //오브젝트 온오프 유무
    public enum E_OBJECT
    {
        On,
        Off,

        Total,
    }

    //처음 열였을때 오버랩 유무
    public enum E_OVERLAP
    {
        Keep,
        Translate,
        Custom,

        Total,
    }

    //처음에 어떤 인덱스로 시작할꺼냐.
    //UpdateToggle( n ) 호출시 저장됨 기본 값은 0
    public enum E_RESET
    {
        On,
        Off,

        Total,
    }


    public delegate void FUNC();
    public FUNC m_callback;

    public Transform tmButtons;
    public List<GUIToggleItem> listItem;
    public List<GameObject> listObj;

    public GUIToggle.E_OBJECT           eObject = E_OBJECT.Off;
    public GUIToggle.E_OVERLAP          eOverlap = E_OVERLAP.Translate;
    public GUIToggle.E_RESET            eReset = E_RESET.Off;
    public Color colorSelect;
    public int nResetIndex;

    private int m_nToggleSelected;

    public int toggleSelected
    {
        get { return m_nToggleSelected; }
        set
        {
            // Out-of-range indexes are ignored, and Custom ignores every selection made through
            // this setter.
            if (value >= listItem.Count) { return; }

            if (E_OVERLAP.Custom == eOverlap) { return; }

      

            for (int i = 0; i < listItem.Count; i++)
            {
				if( i == value)
				{
					if( listItem[i].select ) 
					{
                        // A click on the already selected item deselects it under Translate and
                        // keeps it under Keep; m_nToggleSelected still records the index either
                        // way.
                        if (E_OVERLAP.Translate == eOverlap)
                        {
                            listItem[i].select = false;
                        }
                        else 
                        {
                            listItem[i].select = true;
                        }
                    }
					else 
                        listItem[i].select = true;
				}
				else listItem[i].select = false;
            }

            if (E_OBJECT.On == eObject)
            {
                for (int i = 0; i < listItem.Count && i < listObj.Count; i++)
                {
                    // A null entry stops the loop, so objects after it are left as they were.
                    if (null == listObj[i]) break;

                    if (i == value) listObj[i].SetActive(true);
                    else listObj[i].SetActive(false);
                }
            }

            m_nToggleSelected = value;
        }
    }

    /// <summary>
    /// Deselects every item and, with eObject On, deactivates the linked objects.
    /// </summary>
    public void ToggleClear()
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            listItem[i].select = false;
        }

        if (E_OBJECT.On == eObject)
        {
            for (int i = 0; i < listItem.Count && i < listObj.Count; i++) 
            {
                if (null == listObj[i]) break;

                listObj[i].SetActive(false);
            }
        }

        m_nToggleSelected = 100;
    }

    private void Awake()
    {
        if (null == tmButtons)
        {
            return;
        }

        // Items are numbered by their order under tmButtons and appended to listItem; their
        // numbers match listItem indexes only if the list starts empty.
        GUIToggleItem[] arrGUIToggleItem = tmButtons.GetComponentsInChildren<GUIToggleItem>();

        for (int i = 0; i < arrGUIToggleItem.Length; i++)
        {
            arrGUIToggleItem[i].nToggleNumber = i;
            arrGUIToggleItem[i].guiToggle = this;
            arrGUIToggleItem[i].colorSelect = colorSelect;
            listItem.Add(arrGUIToggleItem[i]);
        }

        m_nToggleSelected = 0;
    }

    /// <summary>
    /// Selects nIndex directly, ignoring eOverlap and without a range check, so an index matching
    /// no item deselects them all.
    /// </summary>
    public void UpdateToggle(int nIndex)
    {
        for (int i = 0; i < listItem.Count; i++)
        {
            if ( i == nIndex)
            {
                listItem[i].select = true;
            }
            else listItem[i].select = false;
        }

        if (E_OBJECT.On == eObject)
        {
            for (int i = 0; i < listItem.Count && i < listObj.Count; i++)
            {
                if (null == listObj[i]) break;
                if (i == nIndex) listObj[i].SetActive(true);
                else listObj[i].SetActive(false);
            }
        }

        m_nToggleSelected = nIndex;
    }

    /// <summary>
    /// With eReset On, every enable reselects nResetIndex.
    /// </summary>
    public void OnEnable()
    {
        if (E_RESET.On  == eReset)
        {
            UpdateToggle(nResetIndex);
        }
    }
}

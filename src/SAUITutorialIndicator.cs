/*
 * Places a tutorial pointer on a UI object found by name under the first UIRoot. The target is
 * resolved lazily and cached; when it has a collider, it is registered with
 * UICamera.SetCheckPressed and isCheckPressed turns true, which SAUITutorialClickBG reads to hide
 * its button. Update follows the target each frame and hides the icon while it is missing or
 * inactive. Hiding resets the check and clears the cache.
 */
using UnityEngine;

public class SAUITutorialIndicator : GUIBase
{
    public GameObject goIcon;

    private Transform m_tmTarget;
    private Transform m_tmIcon;
    private bool m_IsCheckPressed;
    private string m_strTargetUIName = string.Empty;

    public Vector3 localPos { get; set; }

    public bool isCheckPressed
    {
        get { return m_IsCheckPressed; }
    }

    public string targetUIName
    {
        set
        {
            // Only a changed name clears the cached transform, so the next read looks the target
            // up again.
            if (!m_strTargetUIName.Equals(value))
            {
                m_strTargetUIName = value;
                m_tmTarget = null;
            }
        }
    }

    private Transform target
    {
        get
        {
            if ((null == m_tmTarget) && !string.IsNullOrEmpty(m_strTargetUIName))
            {
                // Searches only the first UIRoot; the name may be a child path, as Transform.Find
                // accepts.
                if (null != (m_tmTarget = UIRoot.list[0].transform.Find(m_strTargetUIName)))
                {
                    if (null != m_tmTarget.GetComponent<Collider>())
                    {
                        UICamera.SetCheckPressed(m_tmTarget.gameObject);
                        m_IsCheckPressed = true;
                    }
                }
            }

            // An inactive target counts as missing but stays cached, so it is not searched for
            // again.
            if ((null != m_tmTarget) && !m_tmTarget.gameObject.activeInHierarchy)
                return null;

            return m_tmTarget;
        }
    }

    public override void Awake()
    {
        base.Awake();

        parent = GSingletonMono<SAUIManager>.Inst.tmTop;
        m_tmIcon = goIcon.transform;
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            Update();
        }
        else
        {
            if (m_IsCheckPressed)
            {
                UICamera.ResetCheckPressed();
                m_IsCheckPressed = false;
            }

            m_tmTarget = null;
        }

        return true;
    }

    private void Update()
    {
        if (null == target)
        {
            goIcon.SetActive(false);
        }
        else
        {
            tmCache.position = target.position;
            // The icon is offset from the target by localPos in this popup's local space.
            m_tmIcon.localPosition = localPos;
            goIcon.SetActive(true);
        }
    }
}

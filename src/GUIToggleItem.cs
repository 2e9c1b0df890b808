/*
 * One button of a GUIToggle group: it tints its UISprite with the group's select color while
 * selected and forwards clicks to the group by its number.
 */
using UnityEngine;



public class GUIToggleItem : MonoBehaviour
{
    public GUIToggle guiToggle;
    public int nToggleNumber;

    private UISprite uiSprite;
    private bool m_isSelect;
    private Color m_colorSelect = new Color();
    private Color m_colorDisSelect = new Color();


    public Color colorSelect { set { m_colorSelect = value; } }

    /// <summary>
    /// Fetched lazily, and the sprite's color at that moment becomes the deselected color. The
    /// select setter reaches this only on a real change, and m_isSelect starts false, so that first
    /// access happens before any tint is applied.
    /// </summary>
    public UISprite sprite
    {
        get
        {
            if (null == uiSprite)
            {
                uiSprite = GetComponent<UISprite>();
                m_colorDisSelect = uiSprite.color;
            }

            return uiSprite;
        }
    }

    public bool select
    {
        get { return m_isSelect; }
        set 
        {
            if ( value != m_isSelect )
            {
                m_isSelect = value;
                if (m_isSelect)
                {
                    sprite.color = m_colorSelect;
                }
                else
                {
                    sprite.color = m_colorDisSelect;
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the item was never attached to a group.
    /// </summary>
    public void OnClick()
    {
        if (null == guiToggle)
        {
            return;
        }

        guiToggle.toggleSelected = nToggleNumber;
    }
}

/*
 * Two-state switch that shows goON or goOFF to match isOn. Awake applies the serialized state, and
 * a click flips it unless type is Semi_Auto, which leaves changes to code that sets isOn.
 */
using UnityEngine;



public class GUIToggleSingle : MonoBehaviour
{
    public enum E_TYPE
    {
        Auto,
        Semi_Auto,

        Total,
    }

    public GameObject goON;
    public GameObject goOFF;

    public bool         m_IsOn = true;
    public GUIToggleSingle.E_TYPE        type;

    public bool isOn
    {
        get { return m_IsOn; }
        set 
        {
            m_IsOn = value;
   
            if ( m_IsOn)
            {
                goON.SetActive(true);
                goOFF.SetActive(false);
            }
            else
            {
                goON.SetActive(false);
                goOFF.SetActive(true);
            }
        }
    }

    private void Awake()
    {
        isOn = m_IsOn;
    }

    public void OnClick()
    {
        if (type == E_TYPE.Semi_Auto) 
        {
            return;
        }

        isOn = !m_IsOn;
    }
}

/*
 * Draws an HP bar that follows a world object, coloured by team and showing the HP number and
 * ratio. Show closes the bar again when there is no source object or its maxHP is 1 or less.
 * Update turns the panel off when the object is inactive, set invisible without the
 * character-change buff, or when the camera or target is missing. It polls HP every frame but
 * redraws only when the value changes.
 */
using UnityEngine;

public class SAUIObjectHP : GUIBase
{
	public UILabel					uiLabelHP;
	public UIProgressBar			uiProgressBarHP;
	public UIProgressBar			uiProgressBarHPTarget;
	public GUIWorldToScreen			uiWorldToScreen;
	public Color					colorRed;
	public Color					colorBlue;
	public Color					colorNone;
    public UIWidget                 uiWidgetAlpha;

	protected int					m_nHP;
	protected PunTeams.Team			m_eTeam;



	// Property
	public SAObject objSrc
	{
		get;
		set;
	}

	public virtual PunTeams.Team team
	{
		set
		{
			m_eTeam = value;


			// Team none uses colorNone, the viewer's own team uses blue, and every other team uses
			// red. Both bars always get the same colour, and the target bar always gets alpha 0.5.
			if (PunTeams.Team.none == value)
			{
				uiProgressBarHP.foregroundWidget.color = colorNone;
				uiProgressBarHPTarget.foregroundWidget.color = colorNone;
			}
			else
			{
				if (SAPlayManager.IsSameTeam(value))
				{
					uiProgressBarHP.foregroundWidget.color = colorBlue;
					uiProgressBarHPTarget.foregroundWidget.color = colorBlue;
				}
				else
				{
					uiProgressBarHP.foregroundWidget.color = colorRed;
					uiProgressBarHPTarget.foregroundWidget.color = colorRed;
				}
			}


			uiProgressBarHPTarget.alpha = 0.5f;
		}



		get
		{
			return m_eTeam;
		}
	}



	//=============================================
	// [멤버 함수]
	//=============================================
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;


		if (IsShow)
		{
			// Objects with maxHP of 1 or less get no bar; this Show call closes the panel that was
			// just opened.
			if (null == objSrc || 1 >= objSrc.maxHP)
			{
				Show(false, E_POPUP_TYPE.Total);
			}
			else
			{
				team = objSrc.team;
				_UpdateHP();
				// The target bar is reset to full and hidden on every show.
				uiProgressBarHPTarget.value = 1.0f;
				uiProgressBarHPTarget.gameObject.SetActive(false);
			}
		}

		return true;
	}

	public virtual void Update()
    {
        if (null == objSrc)
            return;
        
        if (objSrc.gameObject.activeSelf)
        {
            if(objSrc.buff.isChangeChar)
            {
                // While the character-change buff is active, the panel ignores setVisible and
                // depends only on the camera and target checks.
                nguiPanel.enabled = (true && _IsPanelVisible());
            }
            else
            {
                nguiPanel.enabled = (objSrc.setVisible && _IsPanelVisible());
            }
        }
        else
        {
			nguiPanel.enabled = false;
        }

        
        _UpdateHP();
    }

	void _UpdateHP()
	{
		if (null == objSrc)
			return;


		// m_nHP caches the last drawn value so the bar and label are rewritten only on change. For
		// example, 30 HP of 120 gives a bar value of 0.25 and the label "30".
		if(m_nHP != objSrc.hp)
		{
			m_nHP = objSrc.hp;

			uiProgressBarHP.value = (float)objSrc.hp / (float)objSrc.maxHP;
			uiLabelHP.text = string.Format("{0}", m_nHP);
		}
	}

	protected bool _IsPanelVisible()
	{
		// The panel counts as visible only with a camera that is active in the hierarchy and a
		// target set on the world-to-screen helper.
		if (null == uiWorldToScreen.mainCamera || null == uiWorldToScreen.target || !uiWorldToScreen.mainCamera.gameObject.activeInHierarchy)
			return false;


		return true;
	}
}

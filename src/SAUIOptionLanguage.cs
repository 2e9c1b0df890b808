/// <summary>
/// Language picker popup. Show selects the toggle for the current Localization.language and
/// OnClickSelect records the chosen member. Hiding applies the choice to Localization and the
/// SAUIOption label, but only if it differs from the current language. m_eLanguage stays Total
/// until a showing or a selection, so hiding before either changes nothing.
/// </summary>
public class SAUIOptionLanguage : GUIBase
{
	// Inspector
	public UIToggle[] uiToggleList;
	// local
	private SAUIOption.E_LANGUAGE m_eLanguage = SAUIOption.E_LANGUAGE.Total;

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override void Awake()
	{
		base.Awake();
		// Attaches the popup under the top UI root.
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		if (IsShow)
		{
			try
			{
				m_eLanguage = GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(Localization.language);
				// uiToggleList must follow E_LANGUAGE order; a language that fails to parse falls
				// back to selecting English.
				uiToggleList[(int)m_eLanguage].Set(true, false);
			}
			catch (System.Exception)
			{
				uiToggleList[(int)SAUIOption.E_LANGUAGE.English].Set(true, false);
			}
		}
		else if (SAUIOption.E_LANGUAGE.Total != m_eLanguage)
		{
			try
			{
				if (m_eLanguage != GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(Localization.language))
				{
					Localization.language = m_eLanguage.ToString();
					GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().language = m_eLanguage;
				}
			}
			catch (System.Exception)
			{
				uiToggleList[(int)SAUIOption.E_LANGUAGE.English].Set(true, false);
			}
		}
		return true;
	}

	///////////////////////////////////////////////////////////////////////////
	// link UI callback

	// method UIToggle	// event.Inspector
    public void OnClickSelect(string index)
	{
		try
		{
			// The toggle passes a member name; a string that fails to parse keeps the previous
			// choice.
			m_eLanguage = GValueParse.EnumParse<SAUIOption.E_LANGUAGE>(index);
		}
		catch (System.Exception)
		{
		}
	}

	// method UIButton	// event.Inspector
    public void OnClickClose()
	{
		Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}
}

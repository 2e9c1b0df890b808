using System.Collections.Generic;

/// <summary>
/// Dim layer behind the open popups. Each popup shows and hides it with itself as owner; it stays
/// while any owner is open. callbackFadeOut runs when the first popup opens, callbackFadeIn when
/// the last one closes.
/// </summary>
public class SAUIScreenFade : GUIBase
{
	private List<GUIBase> m_listOwner = new List<GUIBase>();

	public System.Action callbackFadeIn { get; set; }
	public System.Action callbackFadeOut { get; set; }

	public void Show(bool IsShow, GUIBase owner)
	{
		m_listOwner.Remove(owner);
		m_listOwner.RemoveAll(ui => null == ui || false == ui.isShow);
		if (IsShow)
			m_listOwner.Add(owner);

		if (0 < m_listOwner.Count)
		{
			// Sits just under the newest owner.
			GUIBase uiTop = m_listOwner[m_listOwner.Count - 1];
			if (null != nguiPanel && null != uiTop.nguiPanel)
				nguiPanel.depth = uiTop.nguiPanel.depth - 1;

			if (Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide) && null != callbackFadeOut)
				callbackFadeOut();
		}
		else if (Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide) && null != callbackFadeIn)
		{
			callbackFadeIn();
		}
	}
}

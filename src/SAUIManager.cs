using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's popup stack. Each popup reports its show and hide here; the back key closes the
/// newest one that allows it. tmTop is the layer above every panel.
/// </summary>
public class SAUIManager : GSingletonMono<SAUIManager>
{
	private struct S_Popup
	{
		public GUIBase ui;
		public bool IsBackKey;
	}

	private List<S_Popup> m_listPopup = new List<S_Popup>();
	private Transform m_tmTop;

	public Transform tmTop
	{
		get
		{
			if (null == m_tmTop)
			{
				m_tmTop = new GameObject("[UITop]").transform;
				m_tmTop.SetParent(GSingletonMono<GUIManager>.Inst.transform, false);
				GLayer.SetLayer(m_tmTop.gameObject, SAObject.layerMask[(int)SAObject.E_LAYER_MASK.UITop]);
			}
			return m_tmTop;
		}
	}

	/// <summary> Pushes the popup on show (to the top if already there), drops it on hide. </summary>
	public void Show<T>(T ui, bool IsShow, GUIBase.E_POPUP_TYPE ePopup, bool IsBackKey = true) where T : GUIBase
	{
		_RemovePopup(ui);
		if (IsShow)
		{
			S_Popup stPopup;
			stPopup.ui = ui;
			stPopup.IsBackKey = IsBackKey;
			m_listPopup.Add(stPopup);
		}
	}

	/// <summary> Closes every popup in the stack (logout). </summary>
	public void Destroy()
	{
		S_Popup[] arrPopup = m_listPopup.ToArray();
		m_listPopup.Clear();
		for (int i = arrPopup.Length - 1; 0 <= i; --i)
		{
			if (null != arrPopup[i].ui)
				arrPopup[i].ui.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		}
	}

	void Update()
	{
		if (false == Input.GetKeyUp(KeyCode.Escape))
			return;

		// Stale entries (destroyed or hidden elsewhere) are dropped before picking the newest one.
		for (int i = m_listPopup.Count - 1; 0 <= i; --i)
		{
			if (null == m_listPopup[i].ui || false == m_listPopup[i].ui.isShow)
				m_listPopup.RemoveAt(i);
		}

		if (0 < m_listPopup.Count && m_listPopup[m_listPopup.Count - 1].IsBackKey)
			m_listPopup[m_listPopup.Count - 1].ui.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
	}

	private void _RemovePopup(GUIBase ui)
	{
		for (int i = m_listPopup.Count - 1; 0 <= i; --i)
		{
			if (m_listPopup[i].ui == ui)
				m_listPopup.RemoveAt(i);
		}
	}
}

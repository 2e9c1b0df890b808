using System;
using UnityEngine;

/// <summary>
/// Sits on a UILabel with a collider: a click on a [url=...] link in the text passes the link's
/// data to callback.
/// </summary>
public class GUILinkLabelOnClick : MonoBehaviour
{
	private UILabel m_uiLabel;

	public Action<GUILinkLabelOnClick, string> callback { get; set; }

	void Awake()
	{
		m_uiLabel = GetComponent<UILabel>();
	}

	void OnClick()
	{
		if (null == m_uiLabel)
			return;

		string url = m_uiLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
		if (!string.IsNullOrEmpty(url) && null != callback)
			callback(this, url);
	}
}

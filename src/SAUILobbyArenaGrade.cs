/*
 * Builds and scrolls the arena grade list. Awake creates one pooled item per arena-grade CSV row
 * under the grid and lays it out. Show refreshes every item and scrolls to the user's current
 * grade. _FitPosition sets grid height and clip size per screen ratio and runs again on every
 * resize.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAUILobbyArenaGrade : GUIBase
{
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;
	public UIPanel uiPanelScroll;

	private List<SAUILobbyArenaGradeItem> m_listItem = new List<SAUILobbyArenaGradeItem>();

	public override void Awake()
	{
		base.Awake();
		_FitPosition();
		GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

		foreach (var item in GSingleton<SACSVManager>.Inst.arenaGrade.hashList)
		{
			var uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUILobbyArenaGradeItem>();
			// Item names are the key padded to three digits, so key 7 becomes "007".
			uiItem.gameObject.name = item.Key.ToString("000");
			uiItem.csv = item.Value;
			uiItem.tmCache.parent = uiGrid.transform;
			uiItem.tmCache.localPosition = Vector3.zero;
			uiItem.tmCache.localRotation = Quaternion.identity;
			uiItem.tmCache.localScale = Vector3.one;
			m_listItem.Add(uiItem);
			uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
		}
		uiGrid.Reposition();
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// Nothing is refreshed when the base class refuses the show request.
		if (base.Show(IsShow, ePopup, eType) == false) return (false);

		if (IsShow == true)
		{
			// Grade comes from winPoint. The tutorial replaces it with 1, and the list index is
			// level minus one, so level 1 scrolls to the first item. The level must be between 1
			// and the item count.
			int level = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(GSingletonMono<SAUserManager>.Inst.winPoint);
			for (int i = 0, max = m_listItem.Count; i < max; ++i)
			{
				m_listItem[i].UpdateInfo();
			}

			if (GSingletonMono<SATutorialManager>.Inst.isPlay == true)
			{
				level = 1;
			}

			GUIManager.SetScrollViewPos(uiScrollView, m_listItem[(level - 1)].tmCache.position);
		}

		return (true);
	}

	void _FitPosition()
	{
		// Only the grid's y position and the clip width change with the ratio. The clip center (0,
		// 370) and height 750 are the same in every case.
		switch (SAUIFitManager.ratio)
		{
			case SAUIFitManager.E_RATIO._16x10:
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 360, uiGrid.transform.localPosition.z);
				uiPanelScroll.baseClipRegion = new Vector4(0, 370, 1200, 750);
				break;
			case SAUIFitManager.E_RATIO._4x3:
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 434, uiGrid.transform.localPosition.z);
				uiPanelScroll.baseClipRegion = new Vector4(0, 370, 1200, 750);
				break;
			case SAUIFitManager.E_RATIO._18x9:
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315, uiGrid.transform.localPosition.z);
				uiPanelScroll.baseClipRegion = new Vector4(0, 370, 1350, 750);
				break;
			case SAUIFitManager.E_RATIO._IPhoneX:
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315, uiGrid.transform.localPosition.z);
				uiPanelScroll.baseClipRegion = new Vector4(0, 370, 1500, 750);
				break;
			default:
				uiGrid.transform.localPosition = new Vector3(uiGrid.transform.localPosition.x, 315, uiGrid.transform.localPosition.z);
				uiPanelScroll.baseClipRegion = new Vector4(0, 370, 1200, 750);
				break;
		}
	}
}

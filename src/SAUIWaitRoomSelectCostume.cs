/*
 * Slides in a list of costume cards for the character chosen in SAUIWaitRoomSelect; the first card
 * is the base character and the rest come from the costume table. Setting charID rebuilds the
 * cards from the pool, selectID marks one and scrolls to it, and play runs the show or hide
 * tweens. OnEndTweenAnimation hides the panel once the reverse tween ends. Clicks save the costume
 * choice and reassign charID on the select panel, whose setter reloads the model and voice.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SAUIWaitRoomSelectCostume : GUIBase
{
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;
	public TweenPosition tweenPosShow;
	public TweenAlpha tweenAlphaShow;

	public Transform tmAnchor;
	public UIPanel uiPanelCostume;
	public UISprite uiSpriteCostumeBg;
	public UISprite uiSpriteCostumeBgIn;
	
	private int m_nSelectID;
	private GCryptValue<int> m_cvCharID;

	private List<SAUICardItem> m_listItem = new List<SAUICardItem>();

	public int charID
	{
		get { return m_cvCharID.value; }
		set
		{
			// Assigning the same ID does nothing, which is why hiding resets the stored ID to 0 so
			// the next assignment rebuilds.
			if (m_cvCharID.value != value)
			{
				List<int> listCostume = SACSVManager.Inst.costume.GetDataList(value);

				if (0 < m_listItem.Count)
				{
					for (int i = 0, iMax = m_listItem.Count; i < iMax; ++i)
					{
						// Old cards are hidden and dropped from the list before new ones are taken
						// from the pool.
						m_listItem[i].Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
					}

					m_listItem.Clear();
				}

				m_cvCharID.value = value;
				// There is one more card than costumes: with 3 costumes iMax is 4, index 0 is the
				// base character and indices 1 to 3 map to listCostume[0] to [2]. A null list
				// yields only the base card.
				for (int i = 0, iMax = (null == listCostume ? 0 : listCostume.Count) + 1; i < iMax; ++i)
				{
					SAUICardItem ctrlItem = GUIManager.Inst.GetPool<SAUICardItem>(GUIBase.E_SHOW_TYPE.Default);

					if (i == 0)
					{
						ctrlItem.name = "000";
						ctrlItem.type = SACSVArenaUnlock.E_TYPE.Character;
						ctrlItem.id = value;
						ctrlItem.callbackClick = OnClickCharItemCB;
					}
					else
					{
						int nCostumeID = listCostume[i - 1];
						ctrlItem.name = nCostumeID.ToString("000");
						ctrlItem.type = SACSVArenaUnlock.E_TYPE.Costume;
						ctrlItem.id = nCostumeID;
						ctrlItem.callbackClick = OnClickCostumeItemCB;
					}

					ctrlItem.visibleLevel = true;
					ctrlItem.tmCache.parent = uiGrid.transform;
					ctrlItem.tmCache.localPosition = Vector3.zero;
					ctrlItem.tmCache.localRotation = Quaternion.identity;
					ctrlItem.tmCache.localScale = Vector3.one;
					ctrlItem.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					m_listItem.Add(ctrlItem);
				}
			}
		}
	}

	public int selectID
	{
		private get { return m_nSelectID; }
		set
		{
			int nSelectID = value;
			// 0 means no costume, so the base card, whose id is the character ID, is selected.
			if (nSelectID == 0)
				nSelectID = charID;

			for (int i = 0, max = m_listItem.Count; i < max; ++i)
			{
				if (m_listItem[i].id == nSelectID)
				{
					m_listItem[i].selected = true;
					// The last argument is 10000 while the show tween is set to forward and 10
					// otherwise.
					GUIManager.SetScrollViewPosRect(uiScrollView, m_listItem[i].tmCache, m_listItem[i].bounds, tweenPosShow.direction == AnimationOrTween.Direction.Forward ? 10000f : 10f);
				}
				else
				{
					m_listItem[i].selected = false;
				}
			}
		}
	}

	public bool play
	{
		// true shows the panel and starts the slide-in only when it is not already shown; false
		// plays the tweens in reverse, and the actual hide waits for OnEndTweenAnimation.
		set
		{
			uiGrid.Reposition();

			if (value)
			{
				if (!isShow)
				{
					tweenPosShow.PlayForward();
					tweenAlphaShow.PlayForward();
				}
				Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			}
			else
			{
				if (isShow)
				{
					tweenPosShow.PlayReverse();
					tweenAlphaShow.PlayReverse();
				}
			}
		}
	}

	public override void Awake()
	{
		base.Awake();

		_FitPosition();
		GUIManager.Inst.Get<SAUIFitManager>().callbackResize += _FitPosition;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		// The base result is not checked here.
		base.Show(IsShow, ePopup, eType);

		if (IsShow)
		{
			SACSVMap.S_Data csvMap = SAPlayManager.Inst.csvMap;
			if (csvMap.type.value == SACSVMap.E_TYPE.Practice)
			{
				// On practice maps only owned cards show, at level 1; if at most one card is
				// owned, the panel hides itself.
				int nCostumeCount = 0;
				for (int i = 0, max = m_listItem.Count; i < max; ++i)
				{
					if (m_listItem[i].hasItem)
					{
						m_listItem[i].visible = true;
						m_listItem[i].fixedLevel = 1;
						nCostumeCount++;
					}
					else
					{
						m_listItem[i].visible = false;
					}
				}

				if (nCostumeCount <= 1)
				{
					return Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
				}
			}
			else
			{
				for (int i = 0, max = m_listItem.Count; i < max; ++i)
				{
					m_listItem[i].visible = true;
					m_listItem[i].fixedLevel = 0;
				}
			}

			uiGrid.Reposition();
			selectID = SAUserManager.Inst.GetSelectCostume(charID);
			for (int i = 0, max = m_listItem.Count; i < max; ++i)
			{
				m_listItem[i].UpdateInfo();
			}

			// A lone base card means the character has no costumes, so there is nothing to choose
			// and the panel hides.
			if (m_listItem.Count == 1)
			{
				return Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
			}
		}
		else
		{
			// Clearing the stored ID lets the next charID assignment rebuild the cards, even for
			// the same character.
			m_cvCharID.value = 0;
		}
		return true;
	}

	private void _FitPosition()
	{
		// The costume backgrounds are pinned at their top before their heights change for the
		// current screen ratio.
		uiSpriteCostumeBg.pivot = UIWidget.Pivot.Top;
		uiSpriteCostumeBgIn.pivot = UIWidget.Pivot.Top;

		switch (SAUIFitManager.ratio)
		{
		case SAUIFitManager.E_RATIO._16x10:
			tmAnchor.localPosition = new Vector3(-640, -4, 0);
			uiSpriteCostumeBg.height = 600;
			uiSpriteCostumeBgIn.height = 570;
			uiPanelCostume.clipOffset = new Vector2(6, 5);
			uiPanelCostume.baseClipRegion = new Vector4(69, -185, 310, 560);
			break;

		case SAUIFitManager.E_RATIO._18x9:
			tmAnchor.localPosition = new Vector3(-720, 0, 0);
			uiSpriteCostumeBg.height = 598;
			uiSpriteCostumeBgIn.height = 564;
			uiPanelCostume.clipOffset = new Vector2(0, 0);
			uiPanelCostume.baseClipRegion = new Vector4(0, -179, 164, 562);
			break;

		case SAUIFitManager.E_RATIO._4x3:
			tmAnchor.localPosition = new Vector3(-640, 60, 0);
			uiSpriteCostumeBg.height = 760;
			uiSpriteCostumeBgIn.height = 727;
			uiPanelCostume.clipOffset = new Vector2(6, -91);
			uiPanelCostume.baseClipRegion = new Vector4(69, -167, 310, 720);
			break;

		case SAUIFitManager.E_RATIO._IPhoneX:
			tmAnchor.localPosition = new Vector3(-750, 0, 0);
			uiSpriteCostumeBg.height = 598;
			uiSpriteCostumeBgIn.height = 564;
			uiPanelCostume.clipOffset = new Vector2(0, 0);
			uiPanelCostume.baseClipRegion = new Vector4(0, -179, 164, 562);
			break;

		default:
			tmAnchor.localPosition = new Vector3(-640, 0, 0);
			uiSpriteCostumeBg.height = 598;
			uiSpriteCostumeBgIn.height = 564;
			uiPanelCostume.clipOffset = new Vector2(0, 0);
			uiPanelCostume.baseClipRegion = new Vector4(0, -179, 164, 562);
			break;
		}
	}

	/// <summary>
	/// The base card carries the character ID. Saving costume 0 for it and reassigning charID lets
	/// the select panel's setter detect the costume change and reload the model.
	/// </summary>
	private void OnClickCharItemCB(int id)
	{
		selectID = id;
		SAUserManager.Inst.SetSelectCostume(id, 0);
		SAUserManager.Inst.Save();
		GUIManager.Inst.Get<SAUIWaitRoomSelect>().charID = id;
	}

	private void OnClickCostumeItemCB(int id)
	{
		// Unowned costumes (level 0 or less) only get a toast; an owned one is selected, saved for
		// the current character and pushed to the select panel.
		if (0 >= SAUserManager.Inst.GetCostumeLevel(id))
		{
			GUIManager.Inst.Get<SAUIToastMessage>().Show("TEXT_MATCH_SETTING_NOT_HAVE_COSTUME");
			return;
		}

		selectID = id;
		SAUserManager.Inst.SetSelectCostume(charID, id);
		SAUserManager.Inst.Save();
		GUIManager.Inst.Get<SAUIWaitRoomSelect>().charID = charID;
		GSoundManager.Inst.Add(SACSVManager.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}

	public void OnEndTweenAnimation()
	{
		// Hides only when the position tween has run in reverse, which is what assigning false to
		// play starts.
		if (tweenPosShow.direction == AnimationOrTween.Direction.Reverse)
		{
			Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		}
	}
}

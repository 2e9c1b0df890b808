/*
 * Handles the previous and next buttons on the management screen. Each button moves the management
 * list's selection one step, pushes the newly selected id into the name/piece panel and the info
 * panel, and plays the basic button sound.
 */
using UnityEngine;
using System;


public class SAUIManagementSelect : GUIBase
{
	public GameObject goPrev;
	public GameObject goNext;



	// Property
	public SACSVArenaUnlock.E_TYPE type
	{
		private get;
		set;
	}

	public Action callbackPrev
	{
		private get;
		set;
	}

	public Action callbackNext
	{
		private get;
		set;
	}



	//=============================================
	// [멤버 함수]
	//=============================================
	public void OnClickPrev()
	{
		// The selection must move first, so that selectID already names the new entry when both
		// panels read it; the piece panel's id setter then refreshes its bar and label.
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectList--;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false);
	}

	public void OnClickNext()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectList++;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementNamePiece>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;
		GSingletonMono<GUIManager>.Inst.Get<SAUIManagementInfo>().id = GSingletonMono<GUIManager>.Inst.Get<SAUIManagementList>().selectID;

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON), false);
	}
}

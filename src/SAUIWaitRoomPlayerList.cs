using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Players of the room in the match settings, with their ready marks. The ready button sends the
/// local choice as final. Once everyone is ready, or the settings time is up, the match loads.
/// </summary>
public class SAUIWaitRoomPlayerList : GUIBase
{
	public UIGrid uiGrid;

	private List<SAUIWaitRoomPlayerItem> m_listItem = new List<SAUIWaitRoomPlayerItem>();
	private GCryptValue<int> m_cvCharID;
	private GCryptValue<int> m_cvWeaponID;
	private bool m_IsLoadLevel = false;

	public int charID
	{
		set { m_cvCharID.value = value; }
	}

	public int weaponID
	{
		set { m_cvWeaponID.value = value; }
	}

	/// <summary> Whether the local player has sent its choice as ready. </summary>
	public bool ready
	{
		get
		{
			SAObjectSync myPlayer = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
			return null != myPlayer && myPlayer.settingRoomReadyComplete.value;
		}
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		_ReleaseItem();
		m_IsLoadLevel = false;
		if (IsShow)
			_UpdateList();
		return true;
	}

	void Update()
	{
		_UpdateList();

		if (m_IsLoadLevel || false == GSingletonPun<GPhotonManager>.Inst.inRoom)
			return;

		SAUIWaitRoomInfo uiInfo = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>();
		if ((ready && SASceneLoading.isAllPlayerReadyComplete) || (0 < uiInfo.totalTime && 0f >= uiInfo.leftTime))
		{
			m_IsLoadLevel = true;
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLoading");
		}
	}

	/// <summary> Sends the chosen character, costume and weapon with the ready flag. </summary>
	public void SendReady()
	{
		SAObjectSync myPlayer = GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync;
		if (null == myPlayer)
			return;

		SAUserManager user = GSingletonMono<SAUserManager>.Inst;
		int nCharID = m_cvCharID.value;
		int nWeaponID = m_cvWeaponID.value;
		// Nothing chosen yet (the settings screen was never opened): the saved choice goes.
		if (0 == nCharID)
		{
			nCharID = user.charID;
			nWeaponID = SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value ? 0 : user.weaponID;
		}
		int nCostumeID = user.GetSelectCostume(nCharID);

		int nFixedLevel = GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomSelect>().fixedLevel;
		myPlayer.SendSettingRoomData(
			nCharID, 0 != nFixedLevel ? nFixedLevel : user.GetCharLevel(nCharID),
			nCostumeID, 0 != nFixedLevel ? nFixedLevel : user.GetCostumeLevel(nCostumeID),
			nWeaponID, 0 != nFixedLevel ? nFixedLevel : user.GetWeaponLevel(nWeaponID),
			true);
	}

	public void OnClickReady()
	{
		if (ready)
			return;

		SendReady();
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
	}

	private void _UpdateList()
	{
		PhotonPlayer[] arrPlayer = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		int nCount = null == arrPlayer ? 0 : arrPlayer.Length;

		if (m_listItem.Count != nCount)
		{
			_ReleaseItem();
			for (int i = 0; i < nCount; ++i)
			{
				SAUIWaitRoomPlayerItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIWaitRoomPlayerItem>();
				uiItem.parent = uiGrid.transform;
				uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
				m_listItem.Add(uiItem);
			}
			uiGrid.Reposition();
		}

		for (int i = 0; i < nCount; ++i)
		{
			SAUIWaitRoomPlayerItem uiItem = m_listItem[i];
			SAObjectSync objSync = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(arrPlayer[i].ID) as SAObjectSync;
			uiItem.id = arrPlayer[i].ID;
			uiItem.SetData(arrPlayer[i].NickName);
			uiItem.me = arrPlayer[i].IsLocal;

			bool IsReady = null != objSync && objSync.settingRoomReadyComplete.value;
			if (uiItem.ready != IsReady)
				uiItem.ready = IsReady;
		}
	}

	private void _ReleaseItem()
	{
		for (int i = 0; i < m_listItem.Count; ++i)
			m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		m_listItem.Clear();
	}
}

/*
 * Runs the team mode card on the mode select screen. It holds four pooled reward box items in a
 * grid and shows the shared star box panel alongside itself. Team battle sets map 2 and opens the
 * team-make menu. Practice sets map 3 and creates a one-player Photon room, whose join and leave
 * callbacks move the lobby to the room settings menu or back to mode select. Update greys out the
 * practice button while the team-make popup is open, and both click handlers refuse to act while
 * it is grey or while the lobby is tweening.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class SAUIModeSelectTeam : GUIBase
{
	public Transform tmStarBox;
    public Transform tmCenterPos;
    public UIGrid uiGrid;
	public UISprite uiSpritePracticeButton;

	private List<SAUIRewardBoxItem> m_listItem = new List<SAUIRewardBoxItem>();



	//=============================================
	// [MonoBehaviour 함수]
	//=============================================
	public override void Awake()
    {
        base.Awake();


        _FitPosition();
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;

		// The four reward items are created once, taking slots 0 to 3. Each is parented to the
		// grid with its scale and rotation reset, and Reposition runs after all are added so the
		// grid lays them out together.
		for (int i = 0, nCount = 4; i < nCount; ++i)
		{
			SAUIRewardBoxItem item = GSingletonMono<GUIManager>.Inst.GetPool<SAUIRewardBoxItem>(E_SHOW_TYPE.Default);
			item.slot = i;
			item.tmCache.parent = uiGrid.transform;
			item.tmCache.localScale = Vector3.one;
			item.tmCache.localRotation = Quaternion.identity;
            item.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

			m_listItem.Add(item);
		}

		uiGrid.Reposition();
    }


	void Update()
	{
		// A grayscale of exactly 1 also serves as the disabled flag that both click handlers read.
		if (uiSpritePracticeButton.gameObject.activeInHierarchy)
		{
			if (GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
				uiSpritePracticeButton.grayscale = 1.0f;
			else
				uiSpritePracticeButton.grayscale = 0.0f;
		}
	}



	//=============================================
	// [GUIBase 상속 함수]
	//=============================================
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;


		if (IsShow)
		{
			// Every show assigns item i slot i again, the same assignment UpdateBoxSlot makes for
			// a single slot.
			int nLength = m_listItem.Count;
			for (int i = 0; i < nLength; ++i)
				m_listItem[i].slot = i;


			// The collider and parent are set only when showing. The Show call below passes IsShow
			// through, so the star box also hides when this card hides.
			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().colliderButton.enabled = true;


			GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().parent = tmStarBox;
		}

		GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().Show(IsShow, E_POPUP_TYPE.Fixed);


		return true;
	}



	//=============================================
	// [멤버 함수]
	//=============================================
	public void UpdateBoxSlot(int slot)
	{
		// An out-of-range slot is ignored; with four items, slot 4 or -1 does nothing here and
		// makes GetItem return null.
		if (0 > slot || m_listItem.Count <= slot)
			return;

		m_listItem[slot].slot = slot;
	}

	public SAUIRewardBoxItem GetItem(int slot)
	{
		if (0 > slot || m_listItem.Count <= slot)
			return null;

		return m_listItem[slot];
	}
        
    private void _FitPosition()
    {
        // These are per-ratio offsets as in the survival card, but on the left side, with unlisted
        // ratios using (-417, -56).
        switch (SAUIFitManager.ratio)
        {            
            case SAUIFitManager.E_RATIO._16x10:
                tmCenterPos.localPosition = new Vector3(-417.0f, -14.0f);
                break;

            case SAUIFitManager.E_RATIO._18x9:
                tmCenterPos.localPosition = new Vector3(-470.0f, -56.0f);
                break;
                               
            case SAUIFitManager.E_RATIO._4x3:
                tmCenterPos.localPosition = new Vector3(-417.0f, 62.0f);
                break;

			case SAUIFitManager.E_RATIO._IPhoneX:
				tmCenterPos.localPosition = new Vector3(-492.0f, -56.0f);
				break;
            
            default:
                tmCenterPos.localPosition = new Vector3(-417.0f, -56.0f);
                break;
        }
    }


	//=============================================
	// [사용자 정의 콜백 함수]
	//=============================================
	public void OnClickSelect()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;


		// A grey practice button means the team-make popup is open, so selection is blocked until
		// it closes.
		if (Mathf.Approximately(uiSpritePracticeButton.grayscale, 1.0f))
			return;


		SAActon.Log(SAActon.E_TYPE.TeamBattle);


		if (!GSingletonMono<SATutorialManager>.Inst.isPlay)
		{
			GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();
			GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 2;
			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.TeamMake;
		}

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_TEAM), false);
	}

	public void OnClickPractice()
	{
		if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().isTweening)
			return;


		if (Mathf.Approximately(uiSpritePracticeButton.grayscale, 1.0f))
			return;


		GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();
		GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 3;
		// The leave callback is registered before the room is created so a failed or ended room
		// comes back through OnPhotonLeaveRoomCB. The wait panel shows only if CreateRoom returns
		// true.
		GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;
		if (GSingletonPun<GPhotonManager>.Inst.CreateRoom(string.Empty, 1, OnPhotonJoinCB, null))
			GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed);
	}

	public void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		// Nothing is done while SAWeb reports a disconnect, not even hiding the wait panel.
		if (SAWeb.DISCONNECT)
			return;



        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed);



		if (error)
		{
			if (SAConfig.DEV && null != codeAndMsg)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUIDebugLog>().Log(string.Format("방 생성에 실패하였습니다. error={0}", codeAndMsg));
			}


			GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("방 생성에 실패하였습니다.");


			// A failed creation reuses the leave handler, which returns the lobby to mode select
			// unless a rejoin is possible.
			OnPhotonLeaveRoomCB();
		}
		else
		{
			SAActon.Log(SAActon.E_TYPE.JoinRoom);



			// The menu is assigned only when it differs, so an unchanged menu is not set again.
			if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu != SAUISceneLobby.E_MENU.SettingRoom)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.SettingRoom;
			}


			GSingletonPun<GPhotonManager>.Inst.Instantiate("Prefabs/Player/PhotonObject");
		}
	}

	public void OnPhotonLeaveRoomCB()
	{
		if (SAWeb.DISCONNECT)
			return;



		// When a rejoin is possible, the room time and lobby menu are left as they are.
		if (!GSingletonPun<GPhotonManager>.Inst.isEnableRejoin)
		{
			GSingletonMono<SAPlayManager>.Inst.ResetRoomTime();



			GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Back();


			if (GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu != SAUISceneLobby.E_MENU.ModeSelect)
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.ModeSelect;
		}
	}
}

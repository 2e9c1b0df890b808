/*
 * Sets up the play scene and reacts to Photon events. Start points GPhotonManager's connect, join
 * and leave-room callbacks at this scene. It then initializes SAPlayManager, shows the HUD panels
 * and picks music and widgets by map type. Finally it starts the ready sequence, whose start and
 * end callbacks hide and restore input and camera shake. Leaving a room without rejoin goes back
 * to the lobby, connection errors mostly end the web session, and a successful join starts
 * OnRejoinRoom to resync single-user rooms.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class SAScenePlay : MonoBehaviour
{
	public static SAScenePlay g_inst = null;

	public GameObject[] goBG;
	public SAObject[] objHide;
	public GameObject[] goDoor = null;
	public GameObject[] goRoom = null;

	void Awake()
	{
		// Static handle set on load. It is never cleared in the code shown.
		g_inst = this;
	}

	// Use this for initialization
	void Start()
	{
		// Photon callbacks are assigned before SAPlayManager.Init, so events raised while the
		// scene sets up reach this scene.
		GSingletonPun<GPhotonManager>.Inst.callbackConnect = OnPhotonConnectCB;
		GSingletonPun<GPhotonManager>.Inst.callbackJoin = OnPhotonJoinCB;
		GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom = OnPhotonLeaveRoomCB;

		// 초기화
		GSingletonMono<SAPlayManager>.Inst.Init();

		// UI초기화
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayRespawn>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWarning>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		// The weapon change panel is shown or hidden to match the player's enableWeaponChange
		// flag.
		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.enableWeaponChange == true)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}

		// Blackout maps show the room minimap, hide the order widget and use their own battle
		// music.
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().uiWidgetOrder.gameObject.SetActive(false);
			GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/battle_school", true);
		}
		else
		{
			GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/team_battle", true);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().uiWidgetOrder.gameObject.SetActive(true);
		}

		SAMapReady.Create(OnReadyEventStart, OnReadyEventEnd);

		// Watch mode opens only on Blackout maps when the local player has no HP left and its
		// synced object has inGameReward set.
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Blackout && GSingletonMono<SAPlayManager>.Inst.myPlayer != null && GSingletonMono<SAPlayManager>.Inst.myPlayer.hp <= 0 && GSingletonPun<GPhotonManager>.Inst.objMyPlayer != null && (GSingletonPun<GPhotonManager>.Inst.objMyPlayer as SAObjectSync).inGameReward.value == true)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWatchMode>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}

		SAActon.Log(SAActon.E_TYPE.InGameEntered, GSingletonMono<SAPlayManager>.Inst.csvMap.id.value);
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private void OnPhotonLeaveRoomCB()
	{
		// Nothing is done while a web disconnect is in progress, and nothing while rejoin is
		// allowed.
		if (SAWeb.DISCONNECT == true)
			return;
		if (GSingletonPun<GPhotonManager>.Inst.isEnableRejoin == false)
		{
			// Practice maps and parties of one or fewer reserve the mode select menu for the
			// lobby. Otherwise the lobby's reserved menu is left unchanged.
			if (GSingletonMono<SAPlayManager>.Inst.csvMap.type.value == SACSVMap.E_TYPE.Practice)
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;
			}
			else
			{
				if (1 >= GSingletonMono<SAFriendManager>.Inst.teamCount)
				{
					GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;
				}
			}
			// 다른채널에 접속했던 문제가 있었음으로 인해서 접속시에 방을 나갔을 경우
			// 로비로 이동해주는게 맞음.
			GSingletonMono<SAPlayManager>.Inst.Destroy();
			GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
			GSingletonMono<GSoundManager>.Inst.PlayBGM("Audio/bgm/lobby", true);
		}
	}
	private void OnPhotonConnectCB(bool error, DisconnectCause cause)
	{
		if (error == true)
		{
			switch (cause)
			{
				// Hitting the CCU limit shows the in-game popup instead of disconnecting. A client
				// timeout is ignored, and any other cause ends the web session with the cause in
				// the message.
				case DisconnectCause.MaxCcuReached:
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
					GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
					break;
				case DisconnectCause.AuthenticationTicketExpired:
					SAWeb.Disconnect("Photon connection error=" + cause.ToString());
					break;
				case DisconnectCause.DisconnectByClientTimeout:
					break;
				default:
					SAWeb.Disconnect("Photon connection error=" + cause.ToString());
					break;
			}
		}
		else
		{
			// A successful connection hides the CCU popup shown by an earlier failure.
			GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}
	private void OnPhotonJoinCB(bool error, object[] codeAndMsg)
	{
		if (SAWeb.DISCONNECT == true)
			return;
		if (error == true)
		{
			// A failed join on a map with at most one user ends the web session. Larger maps just
			// leave the room.
			if (GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value <= 1)
			{
				SAWeb.Disconnect("tutorial timeout");
			}
			else
			{
				GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
			}
		}
		else
		{
			// Stopping first ensures only one rejoin coroutine runs after repeated joins.
			StopAllCoroutines();
			StartCoroutine(OnRejoinRoom());
		}
	}

	private IEnumerator OnRejoinRoom()
	{
		// Only single-user maps resync. The method waits until the local player object exists and
		// the room timestamp is nonzero.
		if (GSingletonMono<SAPlayManager>.Inst.csvMap.maxUser.value == 1)
		{
			while (GSingletonPun<GPhotonManager>.Inst.objMyPlayer == null)
			{
				yield return null;
			}
			while (GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp == 0)
			{
				yield return null;
			}
			if (GPhotonManager.callbackRPCRoomData != null)
				GPhotonManager.callbackRPCRoomData(null);
			if (GSingletonMono<SAPlayManager>.Inst.myPlayer.ride == true)
			{
				SAMapObjectRocket rocket = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindRocket(PunTeams.Team.blue, 1);
				if (rocket != null)
				{
					// Writing the rocket's own data back to it re-applies its state for a player
					// who was riding.
					rocket.SetData(rocket.GetData());
				}
			}

			// Flag set last, after the room data and rocket state have been re-applied.
			GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
		}
	}

	public void OnReadyEventStart()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().visible = false;
		if (GSingletonMono<SAPlayManager>.Inst.cameraShake != null)
		{
			GSingletonMono<SAPlayManager>.Inst.cameraShake.gameObject.SetActive(false);
		}
	}
	public void OnReadyEventEnd()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().visible = true;
		if (GSingletonMono<SAPlayManager>.Inst.cameraShake != null)
		{
			GSingletonMono<SAPlayManager>.Inst.cameraShake.gameObject.SetActive(true);
		}
		var data = GSingleton<SACSVManager>.Inst.characterVoice.GetData(GSingletonMono<SAPlayManager>.Inst.myPlayer.csvChar.id.value);
		if (0 < data.gameStart.Length)
		{
			// The integer maximum is exclusive, so a length of 3 picks index 0, 1 or 2. An empty
			// list plays no voice line.
			int rand = Random.Range(0, data.gameStart.Length);
			GSingletonMono<GSoundManager>.Inst.Add(data.gameStart[rand].value, false, null, false, 0f, false, 1f, 100f, 1.0f);
		}
		GSingletonMono<GUIManager>.Inst.Get<SAUIAnnouncement>().InGame = true;
	}
}

/*
 * Watches connection health every frame and shows the goActice warning when the Photon link is
 * down or a rejoin is pending, forcing a disconnect when either condition lasts too long. Update
 * runs two separate timers. One counts seconds of ping at or above 1000 while the room holds other
 * players, and disconnects Photon after 3 seconds. The other counts seconds while
 * _IsShowLimitMaxPing holds, and calls SAWeb.Disconnect after 10. Each timer resets as soon as its
 * condition stops holding.
 */
using UnityEngine;

public class SAUIPlayLimitMaxPing : GUIBase
{
	public GameObject goActice;

	private float m_fDisconnectTime = 0f;

	private float m_fLimitMaxPingTime = 0f;

	public override void Awake()
	{
		base.Awake();
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
		{
			return false;
		}

		if (IsShow == true)
		{
			// The warning starts hidden on each show; Update turns it on only once a
			// lost-connection case is detected.
			goActice.SetActive(false);
		}

		return true;
	}

	void Update()
	{
		if (GSingletonMono<SAUserManager>.Inst.enabled == false)
		{
			return;
		}

		if (GSingletonPun<GPhotonManager>.Inst.inRoom == true && GSingletonPun<GPhotonManager>.Inst.objMyPlayer != null) 
		{
			// Ping is judged only when at least two players are in the room; a solo room, or a
			// ping under 1000, resets the timer to zero.
			if (1 < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length && GSingletonPun<GPhotonManager>.Inst.objMyPlayer.ping >= 1000)
			{
				m_fLimitMaxPingTime += Time.deltaTime;

				if (3f <= m_fLimitMaxPingTime)
				{
					GSingletonPun<GPhotonManager>.Inst.Disconnect(null, true);
				}
			}
			else
			{
				m_fLimitMaxPingTime = 0f;
			}
		}

		if (_IsShowLimitMaxPing() == true)
		{
			if (goActice.activeSelf == false)
			{
				goActice.SetActive(true);
			}

			// Accumulates only while the warning is showing, so ten seconds of continuous loss
			// reaches the limit.
			m_fDisconnectTime += GDateTime.unscaledDeltaTime;
			if (10f <= m_fDisconnectTime)
			{
				SAWeb.Disconnect("SAConfig.INGAME_RECONNECT_TIME");
			}
		}
		else
		{
			if (goActice.activeSelf == true)
			{
				goActice.SetActive(false);
			}
			m_fDisconnectTime = 0f;
		}
	}

	#region Private
	/// <summary>
	/// An earlier web disconnect or a visible SAUIPhtonMaxCCU panel suppresses the warning before
	/// any connection check is made.
	/// </summary>
	private bool _IsShowLimitMaxPing()
	{
		if (SAWeb.DISCONNECT == true)
		{
			return false;
		}

		if (GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().isShow == true)
		{
			return false;
		}

		if (GSingletonPun<GPhotonManager>.Inst.connected == false)
		{
			// Not Connect Photon
			return true;
		}

		if (GSingletonPun<GPhotonManager>.Inst.isEnableRejoin == true)
		{
			if (GSingletonPun<GPhotonManager>.Inst.inRoom == false)
			{
				// Not Connect Photon
				return true;
			}

			// 재접속 가능
			if (GSingletonPun<GPhotonManager>.Inst.objMyPlayer == null)
			{
				// 재접속 중
				return true;
			}

			SAProperties.E_ROOM_STATE eState = GSingletonPun<GPhotonManager>.Inst.GetRoomProperties<SAProperties.E_ROOM_STATE>("RS");

			// Inside a room with rejoin enabled, the warning shows only while room property "RS"
			// reads RoomUpdateTime and the local player object reports itself not connected.
			if (eState == SAProperties.E_ROOM_STATE.RoomUpdateTime && GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connected == false)
			{
				// 재입장 시간 체크 중
				return true;
			}
		}

		return false;
	}
	#endregion
}

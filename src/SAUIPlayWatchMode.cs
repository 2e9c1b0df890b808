/*
 * Runs spectator mode: builds a list of living players, points the camera at one of them, and
 * cycles through them on each click. Show hides the weapon-change and input panels and picks the
 * first living player. Update rebuilds the list when the cached player or death counts change, or
 * when the camera loses its target, and each rebuild reselects the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class SAUIPlayWatchMode : GUIBase
{
	public UILabel	uiLabelDesc;

	/// <summary>
	/// These cached counts decide whether _UpdatePlayer needs to rebuild m_listPlayer.
	/// </summary>
	private int							m_nPlayerCount;
	private int							m_nDeathCount;
	/// <summary>
	/// Grows by one per click and is wrapped with modulo when used.
	/// </summary>
	private	int							m_nSel;
	private	SAObjectPlayer				m_objSelect;
	private List<int>					m_listPlayer		= new List<int>();
	public	SAObjectPlayer				objPlayerTarget
	{
		get;
		set;
	}

	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (false == base.Show(IsShow, ePopup, eType))
			return false;

		if (isShow)
		{
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayWeaponChange>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
			m_nSel											= 0;
			m_nPlayerCount									= 0;
			m_objSelect										= null;
			_UpdatePlayer();
			_SetPlayerTarget();
		}

		return true;
	}

	void Update()
	{
		if (null == SACamera.g_camera)
			return;

		if(null == SACamera.g_camera.target ||
		   false == SACamera.g_camera.target.gameObject.activeSelf)
		{
			// Zeroing the cached count forces _UpdatePlayer to rebuild and retarget when the
			// camera target is gone or inactive.
			m_nPlayerCount	= 0;
		}

		_UpdatePlayer();
	}

	public void OnClickNextView()
	{
		m_nSel++;
		_SetPlayerTarget();
	}

    public void OnClickExit()
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().OnClickExit();
    }

	private void _UpdatePlayer()
	{
		// Nothing is rebuilt while both cached counts match the current ones.
		if(m_nPlayerCount == GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count &&
			m_nDeathCount == GSingletonMono<SAPlayManager>.Inst.deathTimeCount)
			return;

		m_listPlayer.Clear();
		foreach(KeyValuePair<int, SAObjectPlayer> iter in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
		{
			if(null == iter.Value)
				continue;

			if(0 < iter.Value.hp)
			{
				m_listPlayer.Add(iter.Key);
			}
		}
		
		// The count cached for the next comparison is taken from the room's player list.
		m_nPlayerCount	= GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length;
		m_nDeathCount	= GSingletonMono<SAPlayManager>.Inst.deathTimeCount;
		_SetPlayerTarget();
	}

	private void _SetPlayerTarget()
	{
		// Walking backwards lets RemoveAt drop players that died or vanished without skipping the
		// next entry.
		for(int ii = m_listPlayer.Count; 0 < ii; )
		{
			--ii;
			var objPlayer	= GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(m_listPlayer[ii]);
			if(null == objPlayer ||
			   0 >= objPlayer.hp)
			{
				m_listPlayer.RemoveAt(ii);
			}
		}

		if(0 < m_listPlayer.Count)
		{
			// The selection wraps around the living players, e.g. m_nSel 5 with 3 alive picks
			// index 2.
			objPlayerTarget	= GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(m_listPlayer[m_nSel % m_listPlayer.Count]);
			if(null != objPlayerTarget)
			{
				SACamera.g_camera.target	= objPlayerTarget.tmCache;
			}

			// Only on a change of target are every other player's team and name colour refreshed
			// and the description rewritten; the local user is skipped.
			if(m_objSelect != objPlayerTarget)
			{
				foreach(KeyValuePair<int, SAObjectPlayer> iter in GSingletonMono<SAPlayManager>.Inst.hashPlayer)
				{
					if(null == iter.Value)
						continue;

					if(GSingletonPun<GPhotonManager>.Inst.localUser.ID == iter.Key)
						continue;

					iter.Value.team 			= GSingletonMono<SAPlayManager>.Inst.GetTeam(iter.Key);
					iter.Value.uiName.team		= iter.Value.team;
				}

				uiLabelDesc.text	= string.Format(Localization.Get("TEXT_WATCH_PLAYER_VIEW"), objPlayerTarget.nickName);

				m_objSelect	= objPlayerTarget;
			}
		}
		else
		{
	        objPlayerTarget	= null;
			m_objSelect		= null;
        	uiLabelDesc.text	= string.Empty;
		}
	}
}

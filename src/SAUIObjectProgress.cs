/*
 * Shows a bar that follows objPlayer on screen and fills from 0 to 1 over duration, then disables
 * itself and calls callbackEnd once. Time comes from frame time, or from the gap to a room
 * timestamp when endTimestamp is set. objPlayer must be set before Show, which reads its HP.
 */
using System;
using UnityEngine;

public class SAUIObjectProgress : GUIBase
{
	// Inspector
	public GUIWorldToScreen uiWorldToScreen;
	public UIProgressBar uiProgressBarTime;
	// gs
	public int index { get; set; }
	public int data { get; set; }
	// ps
	public int endTimestamp { get; set; }
	public bool enableHitReset { get; set; }
	public float duration { get; set; }
	public Action<SAUIObjectProgress> callbackEnd { get; set; }
	public string sound { get; set; }
	// local
	private SAObjectPlayer m_objPlayer;
	private float m_fTime;
	private GCryptValue<int> m_cvHP;
	private GSound m_sound;

	///////////////////////////////////////////////////////////////////////////
	// properly

	// ps
	public SAObjectPlayer objPlayer
	{
		get { return m_objPlayer; }
		set
		{
			m_objPlayer = value;
			if (null != m_objPlayer)
				uiWorldToScreen.target = m_objPlayer.tmCache;
			else
				Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
		}
	}

	///////////////////////////////////////////////////////////////////////////
	// base method

	// method GUIBase
	public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;
		if (IsShow)
		{
			// Baseline HP for the hit check in Update.
			m_cvHP.value = m_objPlayer.hp;
			m_fTime = 0f;
			enabled = true;
			if(false == string.IsNullOrEmpty(sound))
			{
				// Only whether sound is empty matters; the looped clip is always the LIKE_PROGRESS
				// entry.
				m_sound = GSingletonMono<GSoundManager>.Inst.Add(
					GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_PROGRESS),
					true,
					null,
					false,
					0f,
					false,
					1f,
					100f,
					1f);
			}
		}
		else
		{
			// Clears the end time so the next showing counts frame time unless it is set again.
			endTimestamp = 0;
			if(null != m_sound)
			{
				GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
				m_sound = null;
			}
		}
		return true;
	}

	// method SAUI
	private void Update()
	{
		if (false == enabled)
			return;
		if(true == enableHitReset)
		{
			// Any HP drop since the previous frame restarts the fill; this only matters in
			// frame-time mode, since the timestamp branch overwrites m_fTime.
			if (m_cvHP.value > m_objPlayer.hp)
				m_fTime = 0f;
			m_cvHP.value = m_objPlayer.hp;
		}
		// Timestamps are in milliseconds; e.g. duration 5 with 2000 ms left gives m_fTime 3 and
		// progress 0.6.
		if (0 == endTimestamp)
			m_fTime += GDateTime.deltaTime;
		else
			m_fTime = duration - ((endTimestamp - GSingletonPun<GPhotonManager>.Inst.timeStamp) / 1000f);
		float progress = Mathf.Clamp01(m_fTime / duration);
		uiProgressBarTime.value = progress;
		if (1f <= progress)
		{
			enabled = false;
			if (null != callbackEnd)
				callbackEnd(this);
		}
	}
}

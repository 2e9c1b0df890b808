/*
 * Updates a rocket's timer label and bar for its active, countdown and respawn phases, playing a
 * positional countdown sound whenever the whole second changes.
 */
using UnityEngine;

public class SAUIObjectRocketTime : GUIBase
{
	public enum E_STATE : int
	{
		Active,
		Countdown,
		Respawn,
		Total,
	}

	// Inspector
	public GUIWorldToScreen uiWorldToScreen;
	public UILabel uiLabelTime;
	public UIProgressBar uiProgressBarTime;
	// local - member
	private int m_nTime;

	///////////////////////////////////////////////////////////////////////////
	// custom

	// method
	public void SetTime(E_STATE state, float leftTime, SAMapObjectRocket objRocket)
    {
		float progress = 0f;
        switch(state)
        {
			// The bar rises as active time runs out; m_nTime is zeroed so the next countdown
			// sounds on its first second.
			case E_STATE.Active: progress = 1f - Mathf.Clamp01(leftTime / GSingletonMono<SAPlayManager>.Inst.csvMap.rocketActiveTime.value); m_nTime = 0; break;
			case E_STATE.Countdown:
				// Covers the last 2 seconds, e.g. leftTime 1.5 gives 0.75; the sound plays when
				// the truncated second changes.
				progress = Mathf.Clamp01(leftTime / 2f);
				if(m_nTime != (int)leftTime)
				{
					GSingletonMono<GSoundManager>.Inst.Add(
					   GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ROCKET_COUNTDOWN),
					   false,
					   objRocket.tmCache,
					   true,
					   0f,
					   true,
					   2f,
					   10f,
					   1f);
					m_nTime = (int)leftTime;
				}
				break;
			case E_STATE.Respawn: progress = 1f - Mathf.Clamp01(leftTime / GSingletonMono<SAPlayManager>.Inst.csvMap.rocketRespawnTime.value); m_nTime = 0; break;
		}
		// Rounded to the nearest second, e.g. 2.4 shows 2 and 2.6 shows 3.
		uiLabelTime.text = string.Format("{0}", (int)(leftTime + 0.5f));
		uiProgressBarTime.value = progress;
	}
}

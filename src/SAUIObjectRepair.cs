/*
 * Shows a repair countdown as a bar that fills as leftTime falls and a whole-second label.
 */
using UnityEngine;

public class SAUIObjectRepair : GUIBase
{
	// Inspector
	public GUIWorldToScreen uiWorldToScreen;
	public UIProgressBar uiProgressBar;
	public UILabel uiLabelTime;
	// gs
	public float endTime { get; set; }
	// ps
	public float leftTime
	{
		set
		{
			// E.g. endTime 10 and leftTime 4 give bar 0.6 and label 4; endTime must be non-zero.
			float progress = value / endTime;
			uiProgressBar.value = 1f - Mathf.Clamp01(progress);
			uiLabelTime.text = string.Format("{0}", (int)value);
		}
	}
	// ps
	public bool infinity
    {
        set
        {
			if(value)
			{
				uiProgressBar.value = 1f;
				uiLabelTime.text = "N/A";
			}
		}
    }
}

/*
 * Shows today's gold reward against its BLACKOUT_GOLD_REWARD_LIMIT as a "current/limit" label and
 * a clamped progress bar. Setting aniAmount animates the value up to the current total, and each
 * animation tick starts the scale tween if it is idle and releases the held sound once the target
 * is reached.
 */
using UnityEngine;

public class SAUIDailyGoldReward : GUIBase
{
    public UILabel uiLabelGold = null;
    public UIProgressBar uiProgressbarGold = null;
    public GUIValueAnimation uiValueAniAmount = null;
    public TweenScale tweenScaleDailyGold = null;
    public UISprite uiSpriteGoldIcon = null;

    private GSound m_sound = null;

    /// <summary>
    /// Takes the amount just gained and animates from the total before the gain up to the current
    /// total. For example, a total of 500 and a value of 100 animate from 400 to 500, with the bar
    /// scaled to the limit.
    /// </summary>
    public int aniAmount
    {
        set
        {
            uiValueAniAmount.progressBarTotal = GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT);
            uiValueAniAmount.value = GSingletonMono<SAUserManager>.Inst.dailyGoldReward - value;
            uiValueAniAmount.target = GSingletonMono<SAUserManager>.Inst.dailyGoldReward;
            uiValueAniAmount.enabled = true;
        }
    }

    public override void Awake()
    {
        base.Awake();

        // The animation stays off until aniAmount starts it, and the change callback is wired only
        // once, here.
        uiValueAniAmount.enabled = false;
        uiValueAniAmount.callbackChanged = OnValueAniDailyGoldCB;
    }

    /// <summary>
    /// Returns true whatever the base class answers. On show, it stops any running animation and
    /// tween and redraws the label and bar at the current total.
    /// </summary>
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        base.Show(IsShow, ePopup, eType);

        if (IsShow)
        {
            uiValueAniAmount.enabled = false;
            tweenScaleDailyGold.enabled = false;
            tweenScaleDailyGold.ResetToBeginning();

            uiLabelGold.text = string.Format("{0}/{1}",
                GSingletonMono<SAUserManager>.Inst.dailyGoldReward,
                (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT)
            );
            // Clamp01 keeps the bar full once the total goes past the limit.
            uiProgressbarGold.value = Mathf.Clamp01(
                GSingletonMono<SAUserManager>.Inst.dailyGoldReward / GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT)
            );
        }

        return true;
    }

    /// <summary>
    /// Removes the sound from the sound manager and clears the field, so later calls are no-ops.
    /// </summary>
    private void _ReleaseSOund()
    {
        if (null != m_sound)
        {
            GSingletonMono<GSoundManager>.Inst.Remove(m_sound);
            m_sound = null;
        }
    }

    private void OnValueAniDailyGoldCB(float value)
    {
        // Restarts the pop tween only when it is not already running, so rapid ticks don't restart
        // it mid-play.
        if (false == tweenScaleDailyGold.enabled)
        {
            tweenScaleDailyGold.ResetToBeginning();
            tweenScaleDailyGold.PlayForward();
        }

        if (Mathf.Approximately(uiValueAniAmount.target, value))
        {
            _ReleaseSOund();
        }
    }
}

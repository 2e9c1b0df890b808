/*
 * Drives the in-match HUD: FPS and ping readouts, match timer, team scores, emoticon picker,
 * Blackout survivor and buff panels, and the exit, zoom, option and practice buttons. Awake fills
 * the emoticon icons from the emoticon table and registers for screen-ratio changes. Show sets
 * which panels appear from the current map's type and mode and resets the cached values. Update
 * refreshes FPS and ping every frame, and refreshes the timer, survivor count, buff rates and
 * emoticon cooldown only while a room is joined with a nonzero update timestamp. UpdateScore is
 * public, so team-score labels change only when it is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SAUIPlayStatus : GUIBase
{
    public	UILabel			uiLabelFPS;
    public	UILabel			uiLabelTime;
    public	UILabel			uiLabelPing;

    public  UIProgressBar   uiProgressBarRed;
    public  UIProgressBar   uiProgressBarBlue;

    public  UILabel         uiLabelScoreRed;
    public  UILabel         uiLabelScoreBlue;

    public  GameObject      goTeamScore;

    public  GameObject      goExitButton;

    public	GameObject		goTime;
    public	GameObject		goTimeNormal;
    public	GameObject		goTimeHurry;

    public	GameObject		goEmoticonList;
    public	UISprite[]		uiSpriteEmoticonList;
    public	GameObject		goButtonEmoticonOn;
    public	GameObject		goButtonEmoticonOff;

    public	UIWidget		uiWidgetEmoticon;
    public	UIWidget		uiWidgetOrder;



    public	TweenScale		tweenScaleScoreRed;
    public	TweenScale		tweenScaleScoreBlue;

    public GameObject goSurvive;
    public UILabel		uiLabelSurvive;

    public UIGrid		uiGridRate;
    public GameObject   goAttackRate;
    public GameObject goMaxHPRate;
    public UILabel		uiLabelAttackRate;
    public UILabel		uiLabelMaxHPRate;
    public GameObject       goPractice;

    public Transform		tmPivot;

    /// <summary>
    /// m_fTime accumulates unscaled seconds and m_nFPS counts frames inside the current one-second
    /// window; Update turns the pair into the FPS label.
    /// </summary>
    private float			m_fTime;
    private int				m_nLeftTime;
    private int				m_nFPS;
    private int				m_nSurviveCount = 0;
	/// <summary>
	/// Seconds left before another emoticon may be sent; counted down by _UpdateEmoticon.
	/// </summary>
	private	float			m_fEmoticon;

    /// <summary>
    /// The -1 starting value differs from any score GetScore has reported yet, so the next
    /// UpdateScore always writes both labels; Show resets these for the same reason.
    /// </summary>
    private int				m_nScoreRed		= -1;
    private int				m_nScoreBlue	= -1;

	private bool			m_bEnableEmoticon	= true;
	/// <summary>
	/// Setting false starts a 5-second cooldown and turns the emoticon and order widgets gray;
	/// setting true clears the cooldown and restores their colour.
	/// </summary>
	private bool			emoticonEnable
	{
		get { return m_bEnableEmoticon; }
		set
		{ 
			m_bEnableEmoticon = value; 
			if(m_bEnableEmoticon) 
			{
				m_fEmoticon	= 0f;
				uiWidgetOrder.grayscale		= 0f;
				uiWidgetEmoticon.grayscale	= 0f;
			}
			else
			{
				m_fEmoticon	= 5f;
				uiWidgetOrder.grayscale		= 1f;
				uiWidgetEmoticon.grayscale	= 1f;
			}
		}
	}

    public override void Awake()
    {
        base.Awake();

        _FitPosition();

        var iter = GSingletonMono<SAUIFitManager>.Inst;
        iter.callbackResize += _FitPosition;

        int nCnt = 0;
        // Icons are assigned in the order the table's hashList enumerates; entries beyond the
        // sprite array's length get no icon, and surplus sprites keep their scene icon.
        foreach (KeyValuePair<int, SACSVEmoticon.S_Data> iter2 in GSingleton<SACSVManager>.Inst.emoticon.hashList)
        {
            if (uiSpriteEmoticonList.Length <= nCnt)
                break;

            var uiSprite = uiSpriteEmoticonList[nCnt];

            var tableData   = iter2.Value;

            uiSprite.spriteName = tableData.icon.value;

            ++nCnt;
        }
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // When the base class declines the show request, none of the panel setup below runs.
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
			emoticonEnable	= true;

            if (SAConfig.DEBUG)
            {
                uiLabelFPS.gameObject.SetActive(true);
                uiLabelPing.gameObject.SetActive(true);
            }

            SACSVMap.S_Data tableMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // A practice map outside the tutorial shows the practice panel instead of the exit
            // button; everywhere else the exit button appears only in DEBUG builds and never
            // during the tutorial.
            if ((SACSVMap.E_TYPE.Practice == tableMap.type.value) &&
                false == GSingletonMono<SATutorialManager>.Inst.isPlay)
            {
                goPractice.SetActive(true);
                goExitButton.SetActive(false);
            }
            else
            {
                goPractice.SetActive(false);
                if (SAConfig.DEBUG)
                {
                    if (GSingletonMono<SATutorialManager>.Inst.isPlay)
                        goExitButton.SetActive(false);
                    else
                        goExitButton.SetActive(true);
                }
                else   
                    goExitButton.SetActive(false);
            }

            SACSVMap.S_Data tableMap2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
            switch (tableMap2.mode.value)
            {
                case SACSVMap.E_MODE.FreeForAll:
                    goTeamScore.SetActive(false);
                    goTime.SetActive(false);
                    break;
                case SACSVMap.E_MODE.Team:
                    goTeamScore.SetActive(true);
                    goTime.SetActive(true);
                    break;
            }

            UpdateScore();

			float	fProgressTime	= GSingletonMono<SAPlayManager>.Inst.progressTime;
			SACSVMap.S_Data tableMap3	= GSingletonMono<SAPlayManager>.Inst.csvMap;
			// If the map's start delay has not yet elapsed, the countdown popup shows the
			// remaining part, e.g. a 5-second delay at progress time 1.5 gives 3.5.
			if(tableMap3.startDelay.value > fProgressTime)
			{
				var goCountDown					= GSingletonMono<GUIManager>.Inst.Get<SAUIPlayCountDown>();
				SACSVMap.S_Data tableMap4	= GSingletonMono<SAPlayManager>.Inst.csvMap;
				goCountDown.leftTime			= tableMap4.startDelay.value - fProgressTime;
				GSingletonMono<GUIManager>.Inst.Get<SAUIPlayCountDown>().Show(true,
									E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
			}

			goEmoticonList.SetActive(false);
            _UpdateButtonEmoticon();

            // Clearing the cached scores and the FPS window makes the next UpdateScore and Update
            // start fresh for the new match.
            m_nScoreRed		= -1;
            m_nScoreBlue	= -1;
            m_fTime			= 0.0f;

            tweenScaleScoreRed.ResetToBeginning();
            tweenScaleScoreBlue.ResetToBeginning();

            // Zeroing the cached survivor count makes _UpdateSurvive compare the current count
            // against 0.
            m_nSurviveCount  = 0;
            SACSVMap.S_Data tableMap5 = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (SACSVMap.E_TYPE.Blackout == tableMap5.type.value)
            {
                goSurvive.SetActive(true);
                uiGridRate.gameObject.SetActive(true);
            }
            else
            {
                goSurvive.SetActive(false);
                uiGridRate.gameObject.SetActive(false);
            }
            _UpdateSurvive();

            _UpdateStatusRate();
        }

        return true;
    }

    void Update()
    {
        // Frames are counted until one unscaled second passes; then the count is shown and one
        // second is subtracted, so any overshoot carries into the next window.
        m_fTime += Time.unscaledDeltaTime;
        if (1f > m_fTime)
			++m_nFPS;
        else
        {
            uiLabelFPS.text = string.Format("FPS {0}", m_nFPS);
            m_nFPS = 0;
            --m_fTime;
        }

        uiLabelPing.text = string.Format("PING {0}", PhotonNetwork.GetPing());

        // Timer, survivor, buff and emoticon cooldown updates all wait until the room has a
        // nonzero update timestamp, so the emoticon cooldown also pauses outside a room.
        if(GSingletonPun<GPhotonManager>.Inst.inRoom &&
           0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
        {
            int nLeftTime = (int)GSingletonMono<SAPlayManager>.Inst.leftTime;
            // The label and hurry state change only when the whole-second value changes, not every
            // frame.
            if (nLeftTime != m_nLeftTime)
            {
                uiLabelTime.text = string.Format("{0}", GUIManager.TimeToString(nLeftTime));
                m_nLeftTime = nLeftTime;

                SACSVMap.S_Data tableMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
                if(SACSVMap.E_TYPE.Blackout != tableMap.type.value)
                {
                    // Hurry styling appears only on maps whose limit exceeds 60 seconds and once
                    // 60 or fewer remain, e.g. limit 180 with 45 left is hurry, limit 60 with 45
                    // left stays normal.
                    if(60f >= GSingletonMono<SAPlayManager>.Inst.csvMap.limitTime.value ||
                       60 < nLeftTime)
                    {
                        goTimeNormal.SetActive(true);
                        goTimeHurry.SetActive(false);
                    }
                    else
                    {
                        goTimeNormal.SetActive(false);
                        goTimeHurry.SetActive(true);
                    }

					// m_nLeftTime was just set to nLeftTime, so this holds for 58, 59 and 60
					// seconds left, playing the countdown sound once on each of those three ticks.
					if(57f < nLeftTime &&
					   60f >= m_nLeftTime)
					{
						GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.INGAME_COUNTDOWN), false, null);
					}
                }
			}

            _UpdateSurvive();

            _UpdateStatusRate();
            _UpdateEmoticon();
		}
	}

    /// <summary>
    /// Free-for-all maps skip scoring entirely; in team mode each team's label and bar are
    /// rewritten only when its score differs from the cached one.
    /// </summary>
    public void UpdateScore()
    {
        SACSVMap.S_Data tableMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (SACSVMap.E_MODE.FreeForAll == tableMap.mode.value)
            return;

		int nScore	= GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.red);
        if (m_nScoreRed != nScore)
        {
            m_nScoreRed = nScore;
            // The scale pulse plays only for nonzero scores, so a reset to 0 updates the label
            // silently.
            if (0 != nScore)
            {
                tweenScaleScoreRed.ResetToBeginning();
                tweenScaleScoreRed.PlayForward();
            }

            // With a positive target the label reads score/target and the bar fills
            // proportionally, e.g. 7 of 10 shows 7/10 and 0.7; otherwise only a bold number is
            // shown and the bar is left as is.
            if (0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
            {
                uiLabelScoreRed.text                = string.Format("{0}/{1}", nScore, GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
                uiProgressBarRed.value              = ((float)nScore / GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
            }
            else
            {
                uiLabelScoreRed.text                = string.Format("[b]{0}[-]", GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.red));
            }
        }

		nScore														= GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.blue);
        if (m_nScoreBlue != nScore)
        {
            m_nScoreBlue = nScore;
            if (m_nScoreBlue != 0)
            {
                tweenScaleScoreBlue.ResetToBeginning();
                tweenScaleScoreBlue.PlayForward();
            }

            if (0 < GSingletonMono<SAPlayManager>.Inst.csvMap.target.value)
            {
                uiLabelScoreBlue.text = string.Format("{0}/{1}", nScore, GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
                uiProgressBarBlue.value             = ((float)nScore / GSingletonMono<SAPlayManager>.Inst.csvMap.target.value);
            }
            else
            {
                uiLabelScoreBlue.text               = string.Format("[b]{0}[-]", GSingletonMono<SAPlayManager>.Inst.GetScore(PunTeams.Team.blue));
            }
        }
    }

    /// <summary>
    /// On the iPhone X ratio the whole HUD pivot shifts 24 units left; Awake registers this with
    /// the fit manager so it reruns on every resize.
    /// </summary>
    private void _FitPosition()
    {
        SAUIFitManager.E_RATIO eRatio = SAUIFitManager.ratio;
        if (SAUIFitManager.E_RATIO._IPhoneX == eRatio)
            tmPivot.localPosition = new Vector3(-24f, 0f, 0f);
        else
            tmPivot.localPosition = Vector3.zero;
    } 

    public void OnClickExit()
    {
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        GSingletonMono<SAFriendManager>.Inst.DestroyTeam();
        GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
    }

    public void OnClickEmoticonList()
    {
        goEmoticonList.SetActive(!goEmoticonList.activeSelf);
        _UpdateButtonEmoticon();
    }

    /// <summary>
    /// Clicks are ignored without a local player or during the cooldown; a successful send closes
    /// the list and starts the 5-second cooldown.
    /// </summary>
    public void OnClickEmoticon(GameObject go)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            return;

		if(false == emoticonEnable)
			return;

		// The emoticon ID is the number after the first underscore of the clicked object's name,
		// e.g. a name ending in _3 sends 3.
		string[] arrSplit = go.name.Split('_');
        GSingletonMono<SAPlayManager>.Inst.myPlayer.SendEmoticon(GValueParse.IntParse(arrSplit[1]));

		goEmoticonList.SetActive(false);
		emoticonEnable	= false;
	}

    public void OnClickZoom()
    {
        // Toggles between the two zoom levels; any zoom other than -45 goes to -45.
        if (Mathf.Approximately(-45f, SACamera.Inst.zoomTarget))
            SACamera.Inst.zoomTarget = -35f;
        else
            SACamera.Inst.zoomTarget = -45f;
    }
    /// <summary>
    /// Clears the team-make map selection and reserves the mode-select menu so the lobby opens
    /// there after leaving the room.
    /// </summary>
    public void OnClickPracticeExit()
    {
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID    = 0;
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.ModeSelect;
	GSingletonMono<SAPlayManager>.Inst.LeaveRoom();
    }

    /// <summary>
    /// Clears the local player's ready flag, tears down the play manager and reserves the
    /// setting-room menu before loading the lobby scene.
    /// </summary>
    public void OnClickPacticeSetting()
    {
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
            return;

        ((SAObjectSync)GSingletonPun<GPhotonManager>.Inst.objMyPlayer).settingRoomReadyComplete.value = false;

        GSingletonMono<SAPlayManager>.Inst.Destroy();

        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menuReserve = SAUISceneLobby.E_MENU.SettingRoom;

        GSingletonPun<GPhotonManager>.Inst.LoadLevel("SceneLobby");
    }
	public void OnClickOption()
	{
		GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(true, E_POPUP_TYPE.Popup, E_SHOW_TYPE.Hide);
		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP), false, null, true);
	}

	/// <summary>
	/// Blackout only: survivors are joined players minus deaths, e.g. 8 joined with 3 deaths shows
	/// 5; the label is rewritten only when the count changes.
	/// </summary>
	private void _UpdateSurvive()
	{
        SACSVMap.S_Data tableMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (SACSVMap.E_TYPE.Blackout != tableMap.type.value)
            return;

        int nSurviveCount = GSingletonMono<SAPlayManager>.Inst.playerJoinCount - GSingletonMono<SAPlayManager>.Inst.deathTimeCount;

        if (m_nSurviveCount != nSurviveCount)
        {
            m_nSurviveCount = nSurviveCount;
            uiLabelSurvive.text = string.Format(Localization.Get("TEXT_BLACKOUT_REMAIN_USER"), nSurviveCount);
        }
    }

    /// <summary>
    /// Blackout only, and only once a target player exists; each passive buff row shows when its
    /// rate is above zero.
    /// </summary>
    private void _UpdateStatusRate()
    {
        SACSVMap.S_Data tableMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (SACSVMap.E_TYPE.Blackout != tableMap.type.value)
            return;

        if (null == GSingletonMono<SAPlayManager>.Inst.objPlayerTarget)
            return;

        SACSVBuff.S_Status status = GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.buff.statusPassive;
        if (0f < status.attackRate.value)
        {
            // Rates are fractions truncated to whole percent, e.g. 0.15 shows +15% and 0.125 shows
            // +12%.
            uiLabelAttackRate.text = string.Format("+{0}%", (int)(status.attackRate.value * 100));
            goAttackRate.SetActive(true);
        }
        else
            goAttackRate.SetActive(false);

        if (0f < status.maxHPRate.value)
        {
            uiLabelMaxHPRate.text = string.Format("+{0}%", (int)(status.maxHPRate.value * 100));
            goMaxHPRate.SetActive(true);
        }
        else
            goMaxHPRate.SetActive(false);
    }

    /// <summary>
    /// Keeps the on/off button art matching whether the emoticon list is open.
    /// </summary>
    private void _UpdateButtonEmoticon()
    {
        if (goEmoticonList.activeSelf)
        {
            goButtonEmoticonOn.SetActive(true);
            goButtonEmoticonOff.SetActive(false);
        }
        else
        {
            goButtonEmoticonOn.SetActive(false);
            goButtonEmoticonOff.SetActive(true);
        }
    }

    /// <summary>
    /// Called from Update each frame; once the cooldown reaches zero it sets emoticonEnable to true
    /// on every call, which also keeps the widgets ungrayed.
    /// </summary>
    private void _UpdateEmoticon()
    {
		if(0f < m_fEmoticon)
			m_fEmoticon	-= Time.unscaledDeltaTime;
		else
			emoticonEnable	= true;
	}
}

/*
 * Drives the pre-match wait-room panel: the countdown label, the progress bar, and the name and
 * level line. Show hides the time and level on Practice maps; otherwise it starts a label refresh
 * that runs once per second. Joined players count down locally to an end time fixed in Show. Other
 * players count from the server timestamp against the match-setting entry time plus the wait
 * length. Update refills the progress bar each frame while the player is connected.
 */
using UnityEngine;

public class SAUIWaitRoomInfo : GUIBase
{
	public GameObject goTime;
	public GameObject goLevel;

	public UILabel uiLabelTime;
	public UILabel uiLabelLevel;
	public UILabel uiLabelName;
    public UIProgressBar uiProgressBarTime;

	/// <summary>
	/// Wait length in seconds, chosen by map type; map types not listed give 0.
	/// </summary>
	public int totalTime
	{
		get
		{
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			switch( csvMap.type.value)
			{
			case SACSVMap.E_TYPE.Blackout:
				return (int)GSingleton<SACSVManager>.Inst.config.GetData( SACSVConfig.E_TYPE.BLACKOUT_SETTING_WAIT_TIME);

			case SACSVMap.E_TYPE.Antenna:
                return (int)GSingleton<SACSVManager>.Inst.config.GetData( SACSVConfig.E_TYPE.MATCH_TIME_SETTING_WAIT);

			}
			return 0;
		}
	}

	/// <summary>
	/// Set only in Show, and only on Join maps.
	/// </summary>
	private System.DateTime m_dtEndTime;

	/// <summary>
	/// Holds the last value computed from the server, so it is returned again whenever the server
	/// timestamp reads 0.
	/// </summary>
	private float m_fTime = 0f;

	public float leftTime
	{
		get
		{
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			if( csvMap.join.value == SACSVMap.E_JOIN.Join)
                return (float)(m_dtEndTime - GDateTime.Now).TotalSeconds;

			// Times here are in milliseconds. An entry time of 10000 with a 30 s wait gives a
			// start of 40000; at server time 25000 that leaves 15 s.
			int nCurServerTime = GSingletonPun<GPhotonManager>.Inst.serverTimestamp;
			// NOTE : 게임 시작 시간
            int nMatchStartTime = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime
                + (totalTime * 1000 );
			// NOTE : 현재 시간이 구해지지 않으면 이전 시간을 사용한다.
			if( nCurServerTime != 0)
				m_fTime = (nMatchStartTime - nCurServerTime) / 1000f;
            
			return m_fTime;
		}
	}

	/// <summary>
	/// Write-only. A selected costume takes precedence over the base character for both the name
	/// and the level.
	/// </summary>
	public int charID
	{
		set
		{
			int nCostumeID = GSingletonMono<SAUserManager>.Inst.GetSelectCostume( value);
			if( nCostumeID != 0)
			{
                SACSVCostume.S_Data csvCostume = GSingleton<SACSVManager>.Inst.costume.GetData( nCostumeID);
            
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().uiLabelName.text = Localization.Get( csvCostume.name.value);
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().uiLabelLevel.text = string.Format("Lv.{0}", GSingletonMono<SAUserManager>.Inst.GetCostumeLevel( nCostumeID));
			}
			else
			{
				SACSVCharacter.S_Data csvChar = GSingleton<SACSVManager>.Inst.character.GetData( value);
            
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().uiLabelName.text = Localization.Get( csvChar.name.value);
				GSingletonMono<GUIManager>.Inst.Get<SAUIWaitRoomInfo>().uiLabelLevel.text = string.Format("Lv.{0}", GSingletonMono<SAUserManager>.Inst.GetCharLevel( value));
			}
		}
	}

	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide )
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			if( csvMap.type.value == SACSVMap.E_TYPE.Practice)
			{
				goTime.SetActive( false);
				goLevel.SetActive( false);
			}
			else
			{
				goTime.SetActive( true);
				goLevel.SetActive( true);

                SACSVMap.S_Data csvMap2 = GSingletonMono<SAPlayManager>.Inst.csvMap;
				if( csvMap2.join.value == SACSVMap.E_JOIN.Join)
				{
                    // On Join maps the end time always uses the MATCH_TIME_SETTING_WAIT config,
                    // whatever the map type.
                    m_dtEndTime = GDateTime.Now.AddSeconds( GSingleton<SACSVManager>.Inst.config.GetData( SACSVConfig.E_TYPE.MATCH_TIME_SETTING_WAIT));
				}
                // The first call runs at once (delay 0) and then once per second. CancelInvoke in
                // the hide branch stops it.
                InvokeRepeating("_OnInvokeUpdateTime", 0f, 1f);
			}
		}
		else
		{
			CancelInvoke("_OnInvokeUpdateTime");
		}

		return true;
	}

	void Update()
	{
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || !GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connectting)
			return;

		// Shows the elapsed fraction: 15 s left of 30 gives 0.5. The clamp keeps a negative time
		// left at 1.
		uiProgressBarTime.value = 1- Mathf.Clamp01(leftTime / totalTime);
	}

	void _OnInvokeUpdateTime()
	{
		if (null == GSingletonPun<GPhotonManager>.Inst.objMyPlayer || !GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connectting)
			return;

		float fCurTime = leftTime;
		if( 0f < fCurTime)
		{
			// Shows whole seconds while time remains, and "GO" once it reaches 0 or below.
			uiLabelTime.text = string.Format("{0}", Mathf.RoundToInt(fCurTime));
		}
		else
		{
			uiLabelTime.text = "GO";
		}

	}
}

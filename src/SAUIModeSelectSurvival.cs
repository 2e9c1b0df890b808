/*
 * Runs the survival mode card on the mode select screen. On Awake it places its centre anchor for
 * the current screen ratio and repeats that whenever the fit manager reports a resize. Showing the
 * card attaches the daily gold reward panel under tmPos. Clicking select logs the choice; outside
 * the tutorial it sets the player properties and map 1. It then either starts matching at once for
 * free-for-all maps or opens the team-make menu, and it plays the mode sound in every case.
 */
using UnityEngine;

public class SAUIModeSelectSurvival : GUIBase
{
	public Transform tmPos;
    public Transform tmCenterPos;



	//=============================================
	// [MonoBehaviour 함수]
	//=============================================
    public override void Awake()
    {
        base.Awake();


        _FitPosition();
        // Subscribing to the resize callback keeps the anchor in step with ratio changes that
        // happen after Awake.
        GSingletonMono<SAUIFitManager>.Inst.callbackResize += _FitPosition;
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
			// The parent is set before Show so the shared reward panel opens under this card's
			// anchor.
			GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().parent = tmPos;
			GSingletonMono<GUIManager>.Inst.Get<SAUIDailyGoldReward>().Show(true, E_POPUP_TYPE.Fixed);
		}


		return true;
	}



	//=============================================
	// [멤버 함수]
	//=============================================        
    private void _FitPosition()
    {
        // Each known aspect ratio has its own fixed offset. Any ratio not listed falls back to
        // (247, -56).
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
				tmCenterPos.localPosition = new Vector3(250.0f, -14.0f);
                break;

            case SAUIFitManager.E_RATIO._18x9:
                tmCenterPos.localPosition = new Vector3(300.0f, -56.0f);
                break;

            case SAUIFitManager.E_RATIO._4x3:
                tmCenterPos.localPosition = new Vector3(250.0f, 62.0f);
                break;

			case SAUIFitManager.E_RATIO._IPhoneX:
				tmCenterPos.localPosition = new Vector3(360.0f, -56.0f);
				break;

            default:
                tmCenterPos.localPosition = new Vector3(247.0f, -56.0f);
                break;
        }
    }


	//=============================================
	// [사용자 정의 콜백 함수]
	//=============================================
	public void OnClickSelect()
	{
		SAActon.Log(SAActon.E_TYPE.BattleSchool);


		// While the tutorial is playing, only the log entry and the sound happen.
		if (!GSingletonMono<SATutorialManager>.Inst.isPlay)
		{
			GSingletonMono<SAUserManager>.Inst.SetPlayerProperties();
			GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().mapID = 1;


			// The mode of the play manager's current map decides the path: free-for-all goes
			// straight to matching, and any other mode opens the team-make menu.
			SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
			if (SACSVMap.E_MODE.FreeForAll == csvMap.mode.value)
				GSingletonMono<GUIManager>.Inst.Get<SAUITeamWait>().OnClickMatch();
			else
			{
				GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.TeamMake;
			}
		}

		GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.MODE_BATTLE_SCHOOL), false);
	}
}

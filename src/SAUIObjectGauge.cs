/*
 * Draws a world-space gauge for a player: a progress bar and, for the local player, a direction
 * arrow. Setting amount fills the bar and, for other players, hides it at zero. Every frame Update
 * fixes the gauge's rotation and, for the local player, hides the panel while riding. It also
 * shows the arrow only when no D-pad selection is active and turns the arrow smoothly toward the
 * auto-target direction, or toward the player's facing when there is none.
 */
using UnityEngine;

public class SAUIObjectGauge : GUIBase
{
    public UIProgressBar		uiProgressBar;
	public Transform			tmDir;

	public GameObject			goDirWait;
	public GameObject			goDirTarget;

	private Quaternion			m_qTarget = Quaternion.identity;



    // Property
    public SAObjectPlayer objPlayer
    {
        get;
        set;
    }

	public bool visibleDir
	{
		set
		{
			tmDir.gameObject.SetActive(value);
		}
	}

	public float amount
	{
		set
		{
			uiProgressBar.value = value;


			// The local player's bar stays visible even when empty; other players' bars disappear
			// at zero.
			if (objPlayer != GSingletonMono<SAPlayManager>.Inst.myPlayer)
			{
				if (Mathf.Approximately(value, 0.0f))
					uiProgressBar.gameObject.SetActive(false);
				else
					uiProgressBar.gameObject.SetActive(true);
			}
		}



		get
		{
			return uiProgressBar.value;
		}
	}



	//=============================================
	// [GUIBase 상속 함수]
	//=============================================
	public override void OnDisable()
    {
        base.OnDisable();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (!base.Show(IsShow, ePopup, eType))
            return false;


        if (IsShow)
        {
			nguiPanel.alpha = 1.0f;

			// Only the local player's gauge starts with the direction arrow shown.
			if (objPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer)
				tmDir.gameObject.SetActive(true);
			else
				tmDir.gameObject.SetActive(false);
        }


        return true;
    }



    // Update is called once per frame
    void Update()
    {
		// The rotation is forced to a fixed -90 degree yaw every frame, whatever the parent's
		// orientation.
		tmCache.rotation = Quaternion.Euler(new Vector3(0.0f, -90.0f, 0.0f));


		if (objPlayer == GSingletonMono<SAPlayManager>.Inst.myPlayer)
		{
			if (objPlayer.ride)
			{
				nguiPanel.enabled = false;
			}
			else
			{
				nguiPanel.enabled = true;
			}



			if (null == GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().uiPlayDPadSelect)
			{
				// A squared length below 0.001 counts as no auto target, so the wait marker shows
				// and the arrow follows the player's own yaw.
				if (0.001f > GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().dirAutoTarget.sqrMagnitude)
				{
					goDirWait.SetActive(true);
					goDirTarget.SetActive(false);

					// The arrow is tilted 90 degrees on X, and the negated yaw is applied on Z to
					// turn it within that tilted plane.
					m_qTarget = Quaternion.Euler(new Vector3(90.0f, 0.0f, -objPlayer.tmCache.rotation.eulerAngles.y));
				}
				else
				{
					goDirWait.SetActive(false);
					goDirTarget.SetActive(true);

					m_qTarget = Quaternion.Euler(new Vector3(90.0f, 0.0f, -Quaternion.LookRotation(GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().dirAutoTarget, Vector3.up).eulerAngles.y));
				}


				if (!tmDir.gameObject.activeSelf)
					tmDir.gameObject.SetActive(true);
			}
			else
			{
				if (tmDir.gameObject.activeSelf)
					tmDir.gameObject.SetActive(false);
			}



			// The turn uses a Lerp factor of 5 times the smoothed frame time. At 0.016 s per
			// frame, each frame closes about 8% of the remaining angle.
			tmDir.rotation = Quaternion.Lerp(tmDir.rotation, m_qTarget, GDateTime.smoothDeltaTime * 5.0f);
		}
	}
}

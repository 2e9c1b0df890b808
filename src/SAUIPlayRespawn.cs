/*
 * Shows a respawn countdown. Showing greys the screen, and Update drives the label and bar, hiding
 * the panel when the time runs out.
 */
using UnityEngine;

public class SAUIPlayRespawn : GUIBase
{
  public UILabel              uiLabelTime;
  public UIProgressBar        uiProgressBar;
  private bool                m_IsRespawn = false;



  public float leftTime
  {
    get
    {
      // Milliseconds until respawn, converted to seconds, e.g. 4500 ms ahead gives 4.5.
      return
        ((float)SAPlayManager.Inst.myPlayer.respawnTimestamp - (float)GPhotonManager.Inst.timeStamp) / 1000f;
    }
  }



  public override bool Show(
    bool IsShow,
    E_POPUP_TYPE ePopup,
    E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
  {
    if (false == base.Show(IsShow, ePopup, eType))
      return false;

    if (IsShow == true)
    {
      SAPlayManager.Inst.grayscaleTarget = 1f;
      // Lets hiding reset the grayscale only after this panel has set it.
      m_IsRespawn = true;
      // Fills the label and bar immediately rather than waiting for the next frame.
      Update();
    }
    else if (true == m_IsRespawn)
    {
      SAPlayManager.Inst.grayscaleTarget = 0f;
      m_IsRespawn = false;
    }

    return true;
  }


  private void Update()
  {
    if (false == GPhotonManager.Inst.inRoom)
      return;
    if (0 == GPhotonManager.Inst.roomUpdateTimestamp)
      return;

    if (null == SAPlayManager.Inst.myPlayer)
      return;

    float leftTime = this.leftTime;
    if (0f >= leftTime)
    {
      leftTime = 0f;
      Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
      return;
    }

    int nLeftTime = Mathf.RoundToInt(leftTime);
    uiLabelTime.text = string.Format("{0:N0}", GUIManager.TimeToString(nLeftTime));
    // Bar shows the remaining share, e.g. 4.5 of 10 seconds gives 0.45.
    uiProgressBar.value = Mathf.Clamp01(leftTime / SAPlayManager.Inst.playerRespawnTime);
  }
}

/*
 * Drives a fading skill indicator tied to a source object. Show schedules a fade-in or starts a
 * fade-out. Each Update tints the indicator by whether the skill is ready and hides it while the
 * local player rides. Once the indicator has fully faded out, with no fade-in pending, it tells
 * the source's skill slot to release it.
 */
using UnityEngine;

public class SAObjectSkillUI : SAObject
{
    #region EditorVariables
    public Transform                tmScale;
    #endregion EditorVariables

    #region Variables
    GCryptValue<int>            m_cvSkillID         = new GCryptValue<int>();
    #endregion Variables

    #region Properties
    public SAObject             objSrc              { get; set; }
    public int                  skillID
    {
        get { return m_cvSkillID.value; }
        set { m_cvSkillID.value = value; }
    }
    #endregion Properties

    #region MonoBehaviour
    public override void Update()
    {
        // Without a source there is nothing to track, so even the base update is skipped.
        if(null == objSrc) return;

        base.Update();

        // 자신이 플레이어일 경우
        if(objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
            if(objSrc.ride)
                visible = false;
            else
                visible = true;
        }

        // 스킬 사용 가능 여부에 따라서 UI가 다르게 보인다.
        if(0 != skillID)
        {
            if(objSrc.IsSkillReady(skillID, true))
                colorUpdate = SAConfig.SKILL_UI_ENABLE_COLOR;
            else
                colorUpdate = SAConfig.SKILL_UI_DISABLE_COLOR;
        }

        // 사용이 끝났을 경우 SKillSlot에 UI를 끈다고 알린다.
        if(false == IsInvoking("_OnInvokeAlphaFadeIn")
            && Mathf.Approximately(0f, alphaTarget)
            && Mathf.Approximately(0f, alpha))
            objSrc.skillSlot.ReleaseSelectUI();
    }
    public override void OnDisable()
    {
        base.OnDisable();

        // Drops a pending fade-in so it cannot raise alphaTarget after the object is disabled.
        CancelInvoke("_OnInvokeAlphaFadeIn");
    }
    #endregion MonoBehaviour

    #region Methods
    public void Show(bool active)
    {
        Show(active, 0, 0f);
    }
    public void Show(bool active, int skillID, float startDelay)
    {
        // Cancelling first means a repeated Show replaces any pending fade-in instead of stacking
        // a second one.
        CancelInvoke("_OnInvokeAlphaFadeIn");

        // Show(bool) passes 0 here, which switches off Update's readiness tint.
        this.skillID = skillID;

        if(active)
        {
            Invoke("_OnInvokeAlphaFadeIn", startDelay);

            // Only a freshly activated object is reset to the enable color at zero alpha. The
            // direct Update call then applies visibility and tint before the first frame.
            if(false == gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                colorUpdate = SAConfig.SKILL_UI_ENABLE_COLOR;
                alpha = 0f;
                Update();
            }
        }
        else
        {
            alphaTarget = 0f;
            alphaSpeed = 4f;
        }
    }

    void _OnInvokeAlphaFadeIn()
    {
        alphaTarget = 1f;
        alphaSpeed = 4f;
    }
    #endregion Methods
}

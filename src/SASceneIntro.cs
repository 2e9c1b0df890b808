/*
 * Applies app-wide settings once at startup, then hands off to the login scene. Start sets
 * quality, screen and frame-rate rules per platform, sets HTTP timeouts, loads sound, opens the
 * intro UI and a loading object, and turns on several singleton managers. Update polls each frame
 * until m_loading compares equal to null and the intro UI's alpha tween has stopped, then
 * _NextScene switches scenes.
 */
using UnityEngine;

public class SASceneIntro : MonoBehaviour
{
    SAUISceneIntro				m_uiIntro;
    SALoading					m_loading;

    void	Start()
    {
        QualitySettings.SetQualityLevel(2, false);
        QualitySettings.antiAliasing = 0;

        if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) == true)
        {
            // Only a 2960x1440 mobile screen is halved to 1480x720. Any other mobile size keeps
            // its native resolution and just goes full screen.
            if ((Screen.width == 2960 && Screen.height == 1440) == true)
                Screen.SetResolution(1480, 720, true);
            else
                Screen.fullScreen = true;
            Application.targetFrameRate = 60;
        }
        else
        {
            Screen.fullScreen = false;
            // A value of -1 leaves the frame rate to the platform default on desktop.
            Application.targetFrameRate = -1;
        }

        BestHTTP.HTTPManager.ConnectTimeout    = System.TimeSpan.FromSeconds(10.0);
        BestHTTP.HTTPManager.RequestTimeout    = System.TimeSpan.FromSeconds(10.0);
        BestHTTP.HTTPManager.IsCookiesEnabled  = false;

        GSingletonMono<GSoundManager>.Inst.Load();

        GSingletonMono<GUIManager>.Inst.resPath = "UI/Prefabs";
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        m_loading     = SALoading.Create();

        if (null != (m_uiIntro = GSingletonMono<GUIManager>.Inst.GetLoad<SAUISceneIntro>("UI/Prefabs")) )
            m_uiIntro.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Destroy);

        GSingletonMono<GUnityLogCallback>.Inst.enabled		= true;
        GSingletonMono<SAUIFitManager>.Inst.enabled			= true;
        GSingletonMono<GDateTime>.Inst.enabled				= true;

        GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCSkillReady");
        GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCSkillUse");
        GSingletonPun<GPhotonManager>.Inst.AddQueueRPCIgnore("OnRPCPressSkillApply");
    }

    void Update()
    {
        // Escape quits only when GUIManager reports an empty list, so a back press while UI is
        // open does not close the app.
        if (Input.GetKeyUp(KeyCode.Escape) == true && GSingletonMono<GUIManager>.Inst.IsEmptyList() == true)
        {
            Application.Quit();
        }

        // A missing intro UI counts the same as a finished fade, so a failed prefab load does not
        // block the scene change.
        if (null == m_loading && (null == m_uiIntro || false == m_uiIntro.tweenAlpha.enabled))
        {
            _NextScene();
        }
    }

    void _NextScene()
    {
        // The condition in Update stays true afterwards, so disabling the component keeps
        // GChangeScene.Run from being called every frame.
        enabled = false;
        GChangeScene.Run("SceneLogin");
    }
}

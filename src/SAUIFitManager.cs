/*
 * Polls the UI camera's aspect ratio each frame, invokes callbackResize when it changes, and sorts
 * the aspect into an E_RATIO bucket. The last aspect is kept in a static field that ratio also
 * reads.
 */
using UnityEngine;

public sealed class SAUIFitManager : GSingletonMono<SAUIFitManager>
{
    private Camera      m_camMain = null;
    private GameObject  _GO_GUIDE_LINE;
    private static float g_fAspect = 0;

    public override void Awake()
    {
        base.Awake();
        m_camMain = UICamera.mainCamera;
    }

    #region 변수 - property

    public System.Action callbackResize
    {
        get;
        set;
    }

    public bool isVisible
    {
        set;
        get;
    }

    /// <summary>
    /// Resolves lazily, trying the cached camera, then UICamera.mainCamera, then Camera.main, so
    /// Update keeps retrying until one exists.
    /// </summary>
    private Camera camera
    {
        get
        {
            if (null != m_camMain)
            {
                return m_camMain;
            }

            m_camMain = UICamera.mainCamera;
            if (null == m_camMain)
            {
                m_camMain = Camera.main;
            }

            return m_camMain;
        }
    }

	public enum E_RATIO
	{
		//< 가로 비율
		_18x9,
		_16x9,
		_16x10,
		_4x3,
		_IPhoneX,

		//< END
		Total
	}

	public static E_RATIO ratio {
		get {
			// For example, 16/9 ≈ 1.78 gives _16x9, 1.6 gives _16x10 and 4/3 ≈ 1.33 gives _4x3,
			// while anything under 1.3, such as a portrait screen, falls back to _16x9.
			var fRatio = Camera.main == null ? g_fAspect : Camera.main.aspect;
			if (fRatio >= 2.1f) {
				return E_RATIO._IPhoneX;
			} else if (fRatio >= 2f) {
				return E_RATIO._18x9;
			} else if (fRatio >= 1.7f) {
				return E_RATIO._16x9;
			} else if (fRatio >= 1.6f) {
				return E_RATIO._16x10;
			} else if (fRatio >= 1.3f) {
				return E_RATIO._4x3;
			} else {
				return E_RATIO._16x9;
			}
		}
	}
    #endregion 변수 - property

    void Update()
    {
        if (null == camera)
        {
            return;
        }

        // Because g_fAspect starts at 0, the first frame with a camera fires the callback.
        if (!Mathf.Approximately(camera.aspect, g_fAspect))
        {
            g_fAspect = camera.aspect;
            if (null != callbackResize)
            {
                callbackResize();
            }
        }
    }
}

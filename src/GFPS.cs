using UnityEngine;

/// <summary>
/// 코드 작성순서
/// =========== Field ===========
/// = Public =
/// = Private =
/// =========== Property ===========
/// =========== Event ===========
/// =========== Message ===========
/// =========== Function ===========
/// = Public =
/// = Protected =
/// = Private =
/// </summary>
/// 
[AddComponentMenu("Soltevo/Debug/FPS")]
public class GFPS : MonoBehaviour
{               
    /// <summary>
    /// =========== Field ===========
    /// </summary>
    #region Field
    // inspector 표시용
    public Font font = null;
    public int fontSize = 20;
    /// <summary>
    /// The index of the alignment is also used as a multiplier in OnGUI: 0 is left, 1 centre, 2
    /// right.
    /// </summary>
    public E_ALGIN algin = E_ALGIN.Left;
    #endregion

    /// <summary>
    /// =========== Property ===========
    /// </summary>
    #region Property
    public int fps
    {
        get
        {
            return m_nFPS;
        }
    }
    #endregion
    
    /// <summary>
    /// =========== Message ===========
    /// </summary>
    #region Message
    //---------------------------------------------------------------------------------------------------
    void Start()
    {
        // The counter keeps running across scene loads.
        DontDestroyOnLoad(this);
    }
    //---------------------------------------------------------------------------------------------------
    void Update()
    {
        // Unscaled time is used, so the count is unaffected by Time.timeScale.
        m_fTime += Time.unscaledDeltaTime;

        // Frames are counted until a full second has built up, then the count is published.
        // Subtracting 1.0 keeps the leftover time, so 1.02 s starts the next window at 0.02 s. The
        // frame that closes a window is not counted.
        if (1.0f > m_fTime)
        {
            m_nOldFPS++;
        }
        else
        {
            m_nFPS = m_nOldFPS;
            m_nOldFPS = 0;
            m_fTime -= 1.0f;
        }
    }
    //---------------------------------------------------------------------------------------------------
    void OnGUI()
    {
        Vector3 screenRatio = Vector3.zero;
        // Layout is written for an 800x480 screen and scaled to the real size. At 1600x960 every
        // GUI unit becomes 2 pixels.
        screenRatio.x = Screen.width / 800f;
        screenRatio.y = Screen.height / 480f;
        screenRatio.z = 1.0f;

        Matrix4x4 matrix = GUI.matrix;
        // The previous matrix is saved so it can be restored at the end and other OnGUI code is
        // not left scaled.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, screenRatio);

        GUIStyle style = new GUIStyle(GUI.skin.label);
        style.font = font;
        style.fontSize = fontSize;
        style.fontStyle = FontStyle.Normal;

        // 출력될 문자열 설정
        string str = "FPS:" + m_nFPS;

        // 정렬을 위한 문자열길이 처리
        Vector2 size = style.CalcSize(new GUIContent(str));

        // 정렬에 따른 x좌표 설정
        int nAlign = (int)algin;
        // For alignment 1 this gives half the screen minus half the text width. The result is
        // converted back to GUI units, since it is drawn under the scaling matrix.
        float nOffsetX = (nAlign * (Screen.width / 2.0f) - nAlign * (size.x * screenRatio.x / 2.0f)) / screenRatio.x;

        // 검은색 외각처리
        style.normal.textColor = Color.black;
        // The text is drawn eight times in black, offset one unit each way, to outline the white
        // text drawn last.
        for (int i = -1; i <= 1; ++i)
        {
            for (int j = -1; j <= 1; ++j)
            {
                if (i == 0 && j == 0)
                {
                    continue;
                }

                GUI.Label(new Rect(nOffsetX + i, j, size.x * screenRatio.x, size.y * screenRatio.y), str, style);
            }
        }

        // 테두리 중심 fps 표시
        style.normal.textColor = Color.white;
        GUI.Label(new Rect(nOffsetX, 0, size.x * screenRatio.x, size.y * screenRatio.y), str, style);

        GUI.matrix = matrix;
    }
    #endregion

    /// <summary>
    /// =========== Function ===========
    /// </summary>
    #region Function
    //---------------------------------------------------------------------------------------------------
    public static GFPS Create()
    {
        // Reuses an existing counter, so repeated calls do not stack up duplicates.
        GFPS fps = GameObject.FindObjectOfType<GFPS>();
        if (null != fps)
        {
            return fps;
        }

        GameObject kFPS = new GameObject("FPS");
        fps = kFPS.AddComponent<GFPS>();

        return fps;
    }
    #endregion

    /// <summary>
    /// =========== Field ===========
    /// </summary>
    #region Field
    public enum E_ALGIN
    {
        Left = 0,
        Center,
        Right,
        Total,
    }

    private float m_fTime = .0f;
    private int m_nFPS = 0;
    private int m_nOldFPS = 0;
    #endregion
}

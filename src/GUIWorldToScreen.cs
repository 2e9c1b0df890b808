/*
 * Positions a UI element over a point in the world. The point is projected through the main camera
 * to viewport space and back out through the UI camera, then snapped to whole local units and
 * scaled by distance. With updateOnce, play mode places the element on the first Update and then
 * disables the component, while edit mode keeps updating every frame. Start zeroes the scale and
 * the following Update restores it; with no main camera the element stays hidden.
 */
using UnityEngine;

[ AddComponentMenu("Soltevo/UI/GUIWorldToScreen")]
[ ExecuteInEditMode ]
public class GUIWorldToScreen : MonoBehaviour
{
    public Camera uiCamera = null;
	public Camera mainCamera = null;

    public Transform target;
    public Transform local;

    public float scaleDistance;
    public float minScale;
	public bool  useStdCameraPos = false;

    public Vector2 uiLocalPos = Vector2.zero;
    public Vector3 wolrdLocalPos = Vector3.zero;

    private Transform    m_tmCache;

    public float maxScale = 1f;

	public bool updateOnce = true;

    private Vector3      m_vTarget = Vector3.zero;
    private bool         m_IsPos = false;
    private Vector3      m_vInitScale = Vector3.one;

    public static Vector3 g_vStdCameraPos = Vector3.zero;

    /// <summary>
    /// Once set, this point is used instead of target for good, as m_IsPos is never reset.
    /// </summary>
    public Vector3 targetPos
    {
        set
        {
            m_IsPos = true;
            m_vTarget = value;
        }
    }

    void Start()
    {
        m_tmCache.localScale = Vector3.zero;
    }

	private void Awake() 
	{
        m_tmCache = transform;
        m_vInitScale = m_tmCache.localScale;
	}

	// Update is called once per frame
	void Update () 
    {
        _UpdatePos();
        if ( Application.isPlaying && updateOnce )
        {
            enabled = false;
        }
	}

    void OnEnable()
    {
        _UpdatePos();
    }

    private void _UpdatePos()
    {
		if( null == mainCamera )
		{
			mainCamera = Camera.main;
		}

        // Checks Camera.main even when mainCamera is assigned, and hides the element by zero scale
        // when there is none.
        if (null == Camera.main) 
        {
            m_tmCache.localScale = Vector3.zero;
            return;
        }
			
        // Restores the start scale, so the early returns below leave the element at its normal
        // size.
        m_tmCache.localScale = m_vInitScale;

		if( null == uiCamera )
		{
			if( UICamera.list.size > 0 )
			{
				uiCamera = GUIManager.uiCameraMain;
			}
			else
			{
				uiCamera = UICamera.currentCamera;
			}
		}
			
		if( null == uiCamera ) return;

		if (!m_IsPos && null == target)
        {
            return;
        }

        float scale = null != local ? local.localScale.x : 1f;

        if (!m_IsPos)
        {
			// wolrdLocalPos is scaled by the target's world scale, and local's localPosition is
			// added as a further world offset.
			m_vTarget = target.position + Vector3.Scale(target.lossyScale, wolrdLocalPos) + ( null != local ? local.localPosition : Vector3.zero);
        }

        // Viewport space bridges the two cameras; setting the world position and reading
        // localPosition turns the result into the parent's units.
        Vector3 pos = mainCamera.WorldToViewportPoint(m_vTarget);
        Vector3 screenPos = uiCamera.ViewportToWorldPoint(pos);
        m_tmCache.position = screenPos;
        screenPos = m_tmCache.localPosition;
        // Adds uiLocalPos and rounds to the nearest whole unit, e.g. 10.4 + 2 gives floor(12.9) =
        // 12.
        screenPos.x = Mathf.FloorToInt(screenPos.x + uiLocalPos.x + 0.5f);
        screenPos.y = Mathf.FloorToInt(screenPos.y + uiLocalPos.y + 0.5f);
        screenPos.z = 0;
        m_tmCache.localPosition = screenPos;

        float nScale = 1;

		// Scale shrinks with distance, e.g. scaleDistance 10 at distance 20 gives 0.5, and the
		// distance floor avoids division by zero. useStdCameraPos takes the reference distance
		// from the shared g_vStdCameraPos instead.
		if( true == useStdCameraPos )
		{
			float fMag = Mathf.Max(0.00001f, (mainCamera.transform.position - m_vTarget).magnitude);
			nScale = g_vStdCameraPos.magnitude / fMag;
		}
        else if ( 0 < scaleDistance )
        {
            float fMag = Mathf.Max(0.00001f, (mainCamera.transform.position - m_vTarget).magnitude);
            nScale = scaleDistance / fMag;
        }
        else
        {
            nScale = m_vInitScale.x;
        }

		// Clamped to the range minScale to maxScale only when maxScale is positive; the result is
		// then multiplied by local's x scale.
		if( 0f < maxScale )
		{
			nScale = Mathf.Max(minScale, Mathf.Min(nScale, this.maxScale));
		}

		m_tmCache.localScale = new Vector3(scale * nScale, scale * nScale, 1);
	}
}

/*
 * Implements a singleton camera rig. Awake stores the instance in g_camera, tilts the rig by
 * PITCH, and builds a child holding SACameraShake and a Camera when none are assigned. Each
 * LateUpdate eases the zoom toward zoomTarget and the grayscale toward grayscaleTarget at one unit
 * per second. It then glides the rig toward a point back along its view line from the target, and
 * SetPosition jumps straight to that point. xAxis and yAxis give the view's right and forward
 * flattened onto the ground.
 */
using UnityEngine;

// 인게임 카메라, 대상을 내려다 보며 따라간다
public class SACamera : MonoBehaviour
{
	public const float DEFAULT_ZOOM = -45f;
	public const float PITCH = 55f;

	public static SACamera g_camera = null;
	public static SACamera Inst { get { return g_camera; } }

	public Camera cameraMain;
	public SACameraShake cameraShake;
	public float followSpeed = 8f;
	public float zoomSpeed = 20f;

	private Transform m_tmCache;
	private float m_fZoom = DEFAULT_ZOOM;

	public Transform target { get; set; }
	public float zoomTarget { get; set; }
	public float grayscale { get; set; }
	public float grayscaleTarget { get; set; }

	// 화면 기준 지면 축
	public Vector3 xAxis
	{
		get
		{
			Vector3 v = m_tmCache.right;
			v.y = 0f;
			return v.normalized;
		}
	}

	public Vector3 yAxis
	{
		get
		{
			Vector3 v = m_tmCache.forward;
			v.y = 0f;
			return v.normalized;
		}
	}

	public static SACamera Create(Transform parent)
	{
		if (null != g_camera)
		{
			return g_camera;
		}
		GameObject go = new GameObject("SACamera");
		go.transform.SetParent(parent, false);
		return go.AddComponent<SACamera>();
	}

	void Awake()
	{
		g_camera = this;
		m_tmCache = transform;
		m_tmCache.rotation = Quaternion.Euler(PITCH, 0f, 0f);
		zoomTarget = DEFAULT_ZOOM;

		if (null == cameraShake)
		{
			GameObject goShake = new GameObject("Shake");
			goShake.transform.SetParent(m_tmCache, false);
			cameraShake = goShake.AddComponent<SACameraShake>();
			cameraShake.enabled = false;
		}
		if (null == cameraMain)
		{
			cameraMain = cameraShake.gameObject.AddComponent<Camera>();
			// Tagged so that Camera.main finds this camera.
			cameraMain.gameObject.tag = "MainCamera";
		}
	}

	void OnDestroy()
	{
		if (g_camera == this)
		{
			g_camera = null;
		}
	}

	void LateUpdate()
	{
		float fDelta = Time.deltaTime;
		m_fZoom = Mathf.MoveTowards(m_fZoom, zoomTarget, zoomSpeed * fDelta);
		grayscale = Mathf.MoveTowards(grayscale, grayscaleTarget, fDelta);

		if (null == target)
		{
			return;
		}
		// The zoom is negative, so the offset runs back along the camera's forward direction; at
		// DEFAULT_ZOOM of -45 the rig settles 22.5 units from the target.
		Vector3 vPos = target.position + m_tmCache.rotation * new Vector3(0f, 0f, m_fZoom * 0.5f);
		m_tmCache.position = Vector3.Lerp(m_tmCache.position, vPos, Mathf.Clamp01(followSpeed * fDelta));
	}

	// 대상 위치로 바로 이동
	public void SetPosition()
	{
		if (null != target)
		{
			m_fZoom = zoomTarget;
			m_tmCache.position = target.position + m_tmCache.rotation * new Vector3(0f, 0f, m_fZoom * 0.5f);
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Registry and pool of the NGUI panels. Each prefab is named after its class and lives under
/// resPath; Get gives the one instance of a panel, GetPool a free row. Everything it loads sits
/// under this object, which is the UI root and survives scene loads.
/// </summary>
public class GUIManager : GSingletonMono<GUIManager>
{
	private struct S_Object
	{
		public string path;
		public string name;
	}

	public static float TIME_SCALE = 1f;

	private static Camera g_uiCameraMain;

	private Queue<S_Object> m_queueObject = new Queue<S_Object>();
	private Dictionary<string, Component> m_hashObject = new Dictionary<string, Component>();
	private Dictionary<string, List<GUIBase>> m_hashPool = new Dictionary<string, List<GUIBase>>();
	private Dictionary<string, string> m_hashFont = new Dictionary<string, string>();
	private List<GUIBase> m_listShow = new List<GUIBase>();
	private List<GUIBase> m_listHide = new List<GUIBase>();
	private Transform m_tmPool;

	public string resPath { get; set; }

	public static Camera uiCameraMain
	{
		get
		{
			if (null == g_uiCameraMain && null != Inst)
				g_uiCameraMain = Inst.GetComponentInChildren<Camera>();
			return g_uiCameraMain;
		}
	}

	public override void Awake()
	{
		base.Awake();

		if (string.IsNullOrEmpty(resPath))
			resPath = "UI/Prefabs";

		int nLayer = LayerMask.NameToLayer("UI");
		if (0 <= nLayer)
			gameObject.layer = nLayer;
		gameObject.AddComponent<UIRoot>();

		GameObject goCamera = new GameObject("Camera");
		goCamera.transform.SetParent(transform, false);
		goCamera.layer = gameObject.layer;
		g_uiCameraMain = goCamera.AddComponent<Camera>();
		g_uiCameraMain.orthographic = true;
		g_uiCameraMain.clearFlags = CameraClearFlags.Depth;
		g_uiCameraMain.cullingMask = 1 << gameObject.layer;
		goCamera.AddComponent<UICamera>();

		m_tmPool = new GameObject("[Pool]").transform;
		m_tmPool.SetParent(transform, false);

		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	//=============================================
	// Load
	//=============================================
	/// <summary> Folder under Resources that holds the localization table. </summary>
	public static void SetLocalizationPath(string path)
	{
		Localization.path = path;
	}

	public void AddFont(string language, string fontPath)
	{
		m_hashFont[language] = fontPath;
	}

	/// <summary> Queues a prefab; LoadObject instantiates one per call. </summary>
	public void AddObject(string path, string name)
	{
		S_Object stObject;
		stObject.path = path;
		stObject.name = name;
		m_queueObject.Enqueue(stObject);
	}

	/// <summary> Loads the next queued prefab; true while more remain. </summary>
	public bool LoadObject()
	{
		if (0 == m_queueObject.Count)
			return false;

		S_Object stObject = m_queueObject.Dequeue();
		Component obj;
		if (false == m_hashObject.TryGetValue(stObject.name, out obj) || null == obj)
		{
			GUIBase ui = _Load<GUIBase>(stObject.path, stObject.name);
			if (null != ui)
				m_hashObject[stObject.name] = ui;
		}
		return 0 < m_queueObject.Count;
	}

	/// <summary> The one instance of T, loaded from resPath/T on first use. </summary>
	public T Get<T>() where T : Component
	{
		string name = typeof(T).Name;
		Component obj;
		if (m_hashObject.TryGetValue(name, out obj) && null != obj)
			return obj as T;

		T t = null;
		// Behaviours that are not panels (SAUIFitManager) already live as their own singleton.
		if (false == typeof(GUIBase).IsAssignableFrom(typeof(T)))
			t = FindObjectOfType<T>();
		if (null == t)
			t = _Load<T>(resPath, name);
		if (null != t)
			m_hashObject[name] = t;
		return t;
	}

	/// <summary> Instantiates path/T at once, before the loader has reached it. </summary>
	public T GetLoad<T>(string path) where T : Component
	{
		string name = typeof(T).Name;
		Component obj;
		if (m_hashObject.TryGetValue(name, out obj) && null != obj)
			return obj as T;

		T t = _Load<T>(path, name);
		if (null != t)
			m_hashObject[name] = t;
		return t;
	}

	/// <summary> A free row of T (hidden); Show(false) on it hands it back. </summary>
	public T GetPool<T>(GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Default) where T : GUIBase
	{
		string name = typeof(T).Name;
		List<GUIBase> list;
		if (false == m_hashPool.TryGetValue(name, out list))
		{
			list = new List<GUIBase>();
			m_hashPool.Add(name, list);
		}

		GUIBase ui = null;
		for (int i = list.Count - 1; 0 <= i; --i)
		{
			if (null == list[i])
				list.RemoveAt(i);
			else if (false == list[i].poolUse)
				ui = list[i];
		}

		if (null == ui)
		{
			if (null == (ui = _Load<T>(resPath, name)))
				return null;
			list.Add(ui);
		}

		ui.poolUse = true;
		return ui as T;
	}

	public void ReturnPool(GUIBase ui)
	{
		ui.poolUse = false;
		if (null != m_tmPool)
			ui.tmCache.SetParent(m_tmPool, false);
	}

	/// <summary> Unregisters the panel and destroys it. </summary>
	public void Remove(GUIBase ui)
	{
		if (null == ui)
			return;

		string name = ui.GetType().Name;
		Component obj;
		if (m_hashObject.TryGetValue(name, out obj) && obj == ui)
			m_hashObject.Remove(name);

		List<GUIBase> list;
		if (m_hashPool.TryGetValue(name, out list))
			list.Remove(ui);

		m_listShow.Remove(ui);
		m_listHide.Remove(ui);
		Destroy(ui.gameObject);
	}

	//=============================================
	// Show list
	//=============================================
	public void AddShowList(GUIBase ui)
	{
		if (false == ui.poolUse && false == m_listShow.Contains(ui))
			m_listShow.Add(ui);
	}

	public void RemoveShowList(GUIBase ui)
	{
		m_listShow.Remove(ui);
		m_listHide.Remove(ui);
	}

	/// <summary> True when no popup is open. </summary>
	public bool IsEmptyList()
	{
		for (int i = 0; i < m_listShow.Count; ++i)
		{
			if (null != m_listShow[i] && GUIBase.E_POPUP_TYPE.Popup == m_listShow[i].popupType)
				return false;
		}
		return true;
	}

	/// <summary>
	/// false hides every shown, visible panel that takes part in the list (full-screen views use
	/// it); true brings back the ones it hid.
	/// </summary>
	public void ShowList(bool IsShow)
	{
		if (false == IsShow)
		{
			for (int i = 0; i < m_listShow.Count; ++i)
			{
				GUIBase ui = m_listShow[i];
				if (null != ui && ui.isShowList && ui.visible)
				{
					ui.visible = false;
					m_listHide.Add(ui);
				}
			}
		}
		else
		{
			for (int i = 0; i < m_listHide.Count; ++i)
			{
				if (null != m_listHide[i] && m_listHide[i].isShow)
					m_listHide[i].visible = true;
			}
			m_listHide.Clear();
		}
	}

	//=============================================
	// Static helpers
	//=============================================
	/// <summary> Scrolls so that the world position sits at the centre of the view. </summary>
	public static void SetScrollViewPos(UIScrollView sv, Vector3 pos)
	{
		if (null == sv)
			return;

		UIPanel panel = sv.GetComponent<UIPanel>();
		Transform tmPanel = sv.transform;
		Vector3 vOffset = tmPanel.InverseTransformPoint(pos);
		if (null != panel)
		{
			vOffset.x -= panel.clipOffset.x;
			vOffset.y -= panel.clipOffset.y;
		}
		vOffset.z = 0f;
		if (UIScrollView.Movement.Horizontal == sv.movement)
			vOffset.y = 0f;
		else if (UIScrollView.Movement.Vertical == sv.movement)
			vOffset.x = 0f;

		tmPanel.localPosition -= vOffset;
		if (null != panel)
			panel.clipOffset += new Vector2(vOffset.x, vOffset.y);
	}

	/// <summary> Scrolls to the centre of a row's bounds (strength 10 eases, 10000 jumps). </summary>
	public static void SetScrollViewPosRect(UIScrollView sv, Transform tm, Bounds bounds, float strength = 10000f)
	{
		if (null == sv || null == tm)
			return;

		Vector3 pos = tm.TransformPoint(bounds.center);
		if (100f <= strength || null == Inst)
			SetScrollViewPos(sv, pos);
		else
			Inst.StartCoroutine(_OnScrollViewPos(sv, pos, strength));
	}

	private static IEnumerator _OnScrollViewPos(UIScrollView sv, Vector3 pos, float strength)
	{
		// Each frame covers the part of the way the strength gives, and snaps when close.
		for (int i = 0; i < 120 && null != sv; ++i)
		{
			Vector3 vTarget = sv.transform.InverseTransformPoint(pos);
			if (0.5f > new Vector2(vTarget.x, vTarget.y).magnitude)
				break;
			Vector3 vStep = Vector3.Lerp(Vector3.zero, vTarget, Mathf.Clamp01(strength * Time.unscaledDeltaTime));
			SetScrollViewPos(sv, sv.transform.TransformPoint(vStep));
			yield return null;
		}
		if (null != sv)
			SetScrollViewPos(sv, pos);
	}

	public static IEnumerator OnDelay(float sec)
	{
		float fTime = 0f;
		while (fTime < sec)
		{
			fTime += Time.deltaTime * TIME_SCALE;
			yield return null;
		}
	}

	/// <summary> "mm:ss", or "h:mm:ss" from an hour up; negative counts as 0. </summary>
	public static string TimeToString(int sec)
	{
		sec = Mathf.Max(sec, 0);
		int nHour = sec / 3600;
		int nMin = sec / 60 % 60;
		int nSec = sec % 60;
		if (0 < nHour)
			return string.Format("{0}:{1:00}:{2:00}", nHour, nMin, nSec);
		return string.Format("{0:00}:{1:00}", nMin, nSec);
	}

	//=============================================
	// Internal
	//=============================================
	private T _Load<T>(string path, string name) where T : Component
	{
		GameObject prefab = Resources.Load<GameObject>(string.Format("{0}/{1}", path.TrimEnd('/'), name));
		if (null == prefab)
			return null;

		GameObject go = Instantiate(prefab) as GameObject;
		go.name = name;
		go.transform.SetParent(transform, false);

		T t = go.GetComponent<T>();
		if (null == t)
		{
			Destroy(go);
			return null;
		}

		// Panels stay hidden until they are shown.
		if (t is GUIBase)
			go.SetActive(false);
		return t;
	}

	/// <summary>
	/// A scene change closes what the earlier scenes showed: Hide panels are hidden, Destroy ones
	/// destroyed; Default widgets stay up.
	/// </summary>
	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		m_listHide.Clear();
		GUIBase[] arrShow = m_listShow.ToArray();
		for (int i = arrShow.Length - 1; 0 <= i; --i)
		{
			GUIBase ui = arrShow[i];
			if (null != ui && ui.isShow && GUIBase.E_SHOW_TYPE.Default != ui.showType && ui.showScene != scene.name)
				ui.Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
		}
	}
}

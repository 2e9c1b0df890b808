using UnityEngine;

/// <summary>
/// Base of every NGUI panel and list row. GUIManager loads each panel once from its prefab and
/// keeps it hidden until Show(true); rows come from GUIManager's pool and go back to it on
/// Show(false).
/// </summary>
public class GUIBase : MonoBehaviour
{
	public enum E_POPUP_TYPE
	{
		Fixed,		// 씬, HUD 패널
		Popup,		// 쌓이는 팝업
		Total,		// 숨길 때 (종류 무관)
	}

	public enum E_SHOW_TYPE
	{
		Default,	// 풀 아이템, 항상 떠 있는 위젯
		Hide,		// 닫으면 비활성
		Destroy,	// 닫거나 씬이 바뀌면 삭제
	}

	private Transform		m_tmCache;
	private bool			m_IsShow		= false;
	private E_POPUP_TYPE	m_ePopupType	= E_POPUP_TYPE.Total;
	private E_SHOW_TYPE		m_eShowType		= E_SHOW_TYPE.Hide;

	/// <summary> Set by GUIManager: the row came from GetPool and is held by a caller. </summary>
	public bool poolUse { get; set; }

	/// <summary> Scene a Destroy-type UI was shown in; GUIManager frees it when the scene changes. </summary>
	public string showScene { get; private set; }

	public UIPanel nguiPanel { get; private set; }

	public Transform tmCache
	{
		get
		{
			if (null == m_tmCache)
				m_tmCache = transform;
			return m_tmCache;
		}
	}

	public bool isShow { get { return m_IsShow; } }
	public E_POPUP_TYPE popupType { get { return m_ePopupType; } }
	public E_SHOW_TYPE showType { get { return m_eShowType; } }

	/// <summary> Whether GUIManager.ShowList(false) hides this panel with the rest. </summary>
	public virtual bool isShowList { get { return true; } }

	/// <summary> Turns the object on or off with no show bookkeeping. </summary>
	public bool visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary> Reparents the panel with a reset local transform and the new parent's layer. </summary>
	public virtual Transform parent
	{
		get { return tmCache.parent; }
		set
		{
			tmCache.parent = value;
			tmCache.localPosition = Vector3.zero;
			tmCache.localRotation = Quaternion.identity;
			tmCache.localScale = Vector3.one;
			if (null != value)
				GLayer.SetLayer(gameObject, value.gameObject.layer);
		}
	}

	public virtual void Awake()
	{
		m_tmCache = transform;
		nguiPanel = GetComponent<UIPanel>();
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}

	public virtual void OnLocalize()
	{
	}

	public bool Show(bool IsShow)
	{
		return Show(IsShow, IsShow ? E_POPUP_TYPE.Fixed : E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
	}

	/// <summary>
	/// Returns false when nothing changes (already in that state). A hidden pooled row goes back to
	/// the pool; a Destroy-type UI is destroyed.
	/// </summary>
	public virtual bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
	{
		if (m_IsShow == IsShow)
		{
			// A row taken from the pool but never shown still goes back on a hide.
			if (false == IsShow && poolUse)
				GSingletonMono<GUIManager>.Inst.ReturnPool(this);
			return false;
		}

		m_IsShow = IsShow;
		if (IsShow)
		{
			m_ePopupType = ePopup;
			m_eShowType = eType;
			showScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			gameObject.SetActive(true);
			GSingletonMono<GUIManager>.Inst.AddShowList(this);
		}
		else
		{
			GSingletonMono<GUIManager>.Inst.RemoveShowList(this);
			if (E_SHOW_TYPE.Destroy == m_eShowType || E_SHOW_TYPE.Destroy == eType)
			{
				GSingletonMono<GUIManager>.Inst.Remove(this);
			}
			else
			{
				gameObject.SetActive(false);
				if (poolUse)
					GSingletonMono<GUIManager>.Inst.ReturnPool(this);
			}
		}
		return true;
	}
}

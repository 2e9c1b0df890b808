using UnityEngine;

/// <summary>
/// Reward box model shown in the lobby, the box popups and the reveal. The animator plays the
/// action triggers; with a slot (0 and up) the box follows that slot's unlock state by itself.
/// </summary>
public class SAObjectBoxUI : MonoBehaviour
{
	public enum E_ACTION
	{
		Spawn,
		SpawnReady,
		Open,

		Total
	}

	public enum E_STATE
	{
		Lock,		// 대기
		Opening,	// 여는 중
		Complete,	// 열 수 있음

		Total
	}

	public Animator animator;

	private Transform m_tmCache;
	private int m_nSlot = -1;
	private E_STATE m_eState = E_STATE.Total;

	public Transform tmCache
	{
		get
		{
			if (null == m_tmCache)
				m_tmCache = transform;
			return m_tmCache;
		}
	}

	public int slot
	{
		get { return m_nSlot; }
		set
		{
			m_nSlot = value;
			if (0 <= m_nSlot)
				_UpdateState();
		}
	}

	public Transform parent
	{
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

	public E_ACTION action
	{
		set { animator.SetTrigger(value.ToString()); }
	}

	public E_STATE state
	{
		get { return m_eState; }
		set
		{
			m_eState = value;
			animator.SetInteger("State", (int)value);
		}
	}

	void Update()
	{
		if (0 <= m_nSlot)
			_UpdateState();
	}

	private void _UpdateState()
	{
		SAUserManager.S_Box box = GSingletonMono<SAUserManager>.Inst.GetBoxData(m_nSlot);
		E_STATE eState = E_STATE.Total;
		if (null != box)
			eState = false == box.isOpen ? E_STATE.Lock : (0 < box.leftTime ? E_STATE.Opening : E_STATE.Complete);

		if (m_eState != eState)
			state = eState;
	}
}

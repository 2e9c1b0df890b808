using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The camera shot an animation cue starts: Play moves the shot's camera under the given parent
/// and fires its trigger; the object turns itself off when that animation has played through.
/// AddPlayCount lets each key play once.
/// </summary>
public class GCameraEvent : GSingletonMono<GCameraEvent>
{
	public enum E_CULLING_MASK
	{
		All,
		Player_Monster,
	}

	private HashSet<string> m_hashPlayCount = new HashSet<string>();
	private Camera m_camera = null;
	private Animator m_animator = null;
	private bool m_IsPlay = false;

	public override void Awake()
	{
		base.Awake();

		if (null == (m_camera = GetComponentInChildren<Camera>(true)))
			m_camera = gameObject.AddComponent<Camera>();
		if (null == (m_animator = GetComponentInChildren<Animator>(true)))
			m_animator = gameObject.AddComponent<Animator>();

		gameObject.SetActive(false);
	}

	public bool AddPlayCount(string strKey)
	{
		return m_hashPlayCount.Add(strKey);
	}

	public void SetRenderFlags(E_CULLING_MASK eMask, CameraClearFlags eFlags)
	{
		if (E_CULLING_MASK.Player_Monster == eMask)
			m_camera.cullingMask = (1 << LayerMask.NameToLayer("Character")) | (1 << LayerMask.NameToLayer("Monster"));
		else
			m_camera.cullingMask = -1;
		m_camera.clearFlags = eFlags;
	}

	public void Play(string strTrigger, Transform tmParent)
	{
		transform.parent = tmParent;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		gameObject.SetActive(true);

		m_animator.SetTrigger(strTrigger);
		m_IsPlay = true;
	}

	void Update()
	{
		if (!m_IsPlay)
			return;

		if (1f <= m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime)
		{
			m_IsPlay = false;
			transform.parent = null;
			gameObject.SetActive(false);
		}
	}
}

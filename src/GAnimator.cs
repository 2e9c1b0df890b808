using UnityEngine;

/// <summary>
/// Watches the Animator on this object (or under it) and reports its state changes: Enter when a
/// state starts, Update every frame while it runs, Exit when another state takes over. States are
/// named from the names in states, the controller's clips and the animator's parameters.
/// </summary>
public class GAnimator : MonoBehaviour
{
	public delegate void funcState(string strState, float fNormalizedTime, float fLength);

	public string[] states = new string[0];

	private Animator m_animator = null;
	private int m_nStateHash = 0;
	private string m_strState = string.Empty;
	private float m_fNormalizedTime = 0f;
	private float m_fLength = 0f;

	public funcState callbackEnter { get; set; }
	public funcState callbackUpdate { get; set; }
	public funcState callbackExit { get; set; }

	void Update()
	{
		if (null == m_animator && null == (m_animator = GetComponentInChildren<Animator>(true)))
			return;

		AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);
		if (info.shortNameHash != m_nStateHash)
		{
			if (0 != m_nStateHash && null != callbackExit)
				callbackExit(m_strState, m_fNormalizedTime, m_fLength);

			m_nStateHash = info.shortNameHash;
			if (0 == m_nStateHash)
				return;

			m_strState = _GetName(info);
			if (null != callbackEnter)
				callbackEnter(m_strState, info.normalizedTime, info.length);
		}
		if (0 == m_nStateHash)
			return;

		m_fNormalizedTime = info.normalizedTime;
		m_fLength = info.length;
		if (null != callbackUpdate)
			callbackUpdate(m_strState, m_fNormalizedTime, m_fLength);
	}

	private string _GetName(AnimatorStateInfo info)
	{
		for (int i = 0; i < states.Length; ++i)
		{
			if (info.IsName(states[i]))
				return states[i];
		}
		if (null != m_animator.runtimeAnimatorController)
		{
			AnimationClip[] clips = m_animator.runtimeAnimatorController.animationClips;
			for (int i = 0; i < clips.Length; ++i)
			{
				if (null != clips[i] && info.IsName(clips[i].name))
					return clips[i].name;
			}
		}
		AnimatorControllerParameter[] parameters = m_animator.parameters;
		for (int i = 0; i < parameters.Length; ++i)
		{
			if (info.IsName(parameters[i].name))
				return parameters[i].name;
		}
		return info.shortNameHash.ToString();
	}
}

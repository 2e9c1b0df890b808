/*
 * Wraps one AudioSource, added on the first Play and reused on later calls, which plays a clip
 * with the given loop, delay, 3D falloff, volume and mute settings. Removal goes through
 * GSoundManager when it exists, so its list stays in step; otherwise the object destroys itself.
 */
using UnityEngine;

/// <summary>
/// One playing effect. A sound that does not loop removes itself once its clip has played.
/// </summary>
public class GSound : MonoBehaviour
{
	private AudioSource m_audio = null;
	private string m_strName = string.Empty;

	public string soundName
	{
		get { return m_strName; }
	}

	public bool isPlaying
	{
		get { return null != m_audio && m_audio.isPlaying; }
	}

	public bool mute
	{
		set { if (null != m_audio) m_audio.mute = value; }
	}

	public void Play(string strName, AudioClip clip, bool IsLoop, float fDelay, bool Is3D, float fMinDistance, float fMaxDistance, float fVolume, bool IsMute)
	{
		m_strName = strName;
		if (null == m_audio)
			m_audio = gameObject.AddComponent<AudioSource>();

		m_audio.playOnAwake = false;
		m_audio.clip = clip;
		m_audio.loop = IsLoop;
		m_audio.spatialBlend = Is3D ? 1f : 0f;
		m_audio.minDistance = fMinDistance;
		m_audio.maxDistance = fMaxDistance;
		m_audio.volume = fVolume;
		m_audio.mute = IsMute;
		m_audio.PlayDelayed(fDelay);
	}

	public void Destroy()
	{
		// IsValid checks for an existing manager without creating one the way Inst would.
		if (GSingletonMono<GSoundManager>.IsValid())
			GSingletonMono<GSoundManager>.Inst.Remove(this);
		else
			Destroy(gameObject);
	}

	void Update()
	{
		if (null != m_audio && !m_audio.loop && !m_audio.isPlaying)
			Destroy();
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the background music on its own AudioSource and each effect as a GSound object (under a
/// given parent, else under this manager). Clips load from Resources once and are kept. The mute
/// switches persist in PlayerPrefs and are read by Load.
/// </summary>
public class GSoundManager : GSingletonMono<GSoundManager>
{
	private const string BGM_MUTE = "SOUND_BGM_MUTE";
	private const string SFX_MUTE = "SOUND_SFX_MUTE";

	private Dictionary<string, AudioClip> m_hashClip = new Dictionary<string, AudioClip>();
	private List<GSound> m_listSound = new List<GSound>();
	private AudioSource m_audioBGM = null;
	private string m_strBGM = string.Empty;
	private bool m_IsBGMMute = false;
	private bool m_IsSFXMute = false;

	public string bgm
	{
		get { return m_strBGM; }
	}

	public bool bgmMute
	{
		get { return m_IsBGMMute; }
		set
		{
			m_IsBGMMute = value;
			audioBGM.mute = value;
			PlayerPrefs.SetInt(BGM_MUTE, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public bool sfxMute
	{
		get { return m_IsSFXMute; }
		set
		{
			m_IsSFXMute = value;
			_RemoveDestroyed();
			for (int i = 0; i < m_listSound.Count; ++i)
			{
				m_listSound[i].mute = value;
			}
			PlayerPrefs.SetInt(SFX_MUTE, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	private AudioSource audioBGM
	{
		get
		{
			if (null == m_audioBGM)
			{
				m_audioBGM = gameObject.AddComponent<AudioSource>();
				m_audioBGM.playOnAwake = false;
				m_audioBGM.mute = m_IsBGMMute;
			}
			return m_audioBGM;
		}
	}

	public void Load()
	{
		m_IsBGMMute = (1 == PlayerPrefs.GetInt(BGM_MUTE, 0));
		m_IsSFXMute = (1 == PlayerPrefs.GetInt(SFX_MUTE, 0));
		audioBGM.mute = m_IsBGMMute;
	}

	/// <summary>
	/// IsUnique: while a sound of that name still plays, it is returned instead of starting another.
	/// Is3D: the volume falls off between fMinDistance and fMaxDistance from the sound.
	/// </summary>
	public GSound Add(string strName, bool IsLoop = false, Transform tmParent = null, bool IsUnique = false, float fDelay = 0f, bool Is3D = false, float fMinDistance = 1f, float fMaxDistance = 100f, float fVolume = 1f)
	{
		if (string.IsNullOrEmpty(strName))
			return null;

		_RemoveDestroyed();
		if (IsUnique)
		{
			for (int i = 0; i < m_listSound.Count; ++i)
			{
				if (m_listSound[i].soundName == strName && m_listSound[i].isPlaying)
					return m_listSound[i];
			}
		}

		AudioClip clip = _GetClip(strName);
		if (null == clip)
			return null;

		GameObject go = new GameObject(strName);
		go.transform.parent = (null != tmParent) ? tmParent : transform;
		go.transform.localPosition = Vector3.zero;

		GSound sound = go.AddComponent<GSound>();
		sound.Play(strName, clip, IsLoop, fDelay, Is3D, fMinDistance, fMaxDistance, fVolume, m_IsSFXMute);
		m_listSound.Add(sound);
		return sound;
	}

	public void Remove(GSound sound)
	{
		m_listSound.Remove(sound);
		if (null != sound)
			Destroy(sound.gameObject);
	}

	public void PlayBGM(string strName, bool IsLoop = true)
	{
		if (string.IsNullOrEmpty(strName))
		{
			StopBGM();
			return;
		}
		if (m_strBGM == strName && audioBGM.isPlaying)
			return;

		audioBGM.clip = _GetClip(strName);
		audioBGM.loop = IsLoop;
		audioBGM.mute = m_IsBGMMute;
		audioBGM.Play();
		m_strBGM = strName;
	}

	public void StopBGM()
	{
		audioBGM.Stop();
		m_strBGM = string.Empty;
	}

	private AudioClip _GetClip(string strName)
	{
		AudioClip clip;
		if (!m_hashClip.TryGetValue(strName, out clip) || null == clip)
		{
			clip = Resources.Load<AudioClip>(strName);
			if (null != clip)
				m_hashClip[strName] = clip;
		}
		return clip;
	}

	private void _RemoveDestroyed()
	{
		m_listSound.RemoveAll(sound => null == sound);
	}
}

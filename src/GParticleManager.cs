using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns effect prefabs from Resources under a parent (else under this manager) and plays their
/// particle systems. An effect whose particle systems have all finished is removed on its own;
/// one without particle systems stays until Remove.
/// </summary>
public class GParticleManager : GSingletonMono<GParticleManager>
{
	public class S_Data
	{
		public GameObject go = null;
		public ParticleSystem[] particles = null;
	}

	private List<S_Data> m_listData = new List<S_Data>();

	/// <summary>
	/// Always gives an S_Data; its go is null when the prefab does not load.
	/// </summary>
	public S_Data Add(string strPrefab, Transform tmParent)
	{
		S_Data data = new S_Data();
		GameObject prefab = Resources.Load<GameObject>(strPrefab);
		if (null == prefab)
			return data;

		data.go = Instantiate(prefab);
		data.go.transform.parent = (null != tmParent) ? tmParent : transform;
		data.go.transform.localPosition = Vector3.zero;
		data.go.transform.localRotation = Quaternion.identity;

		data.particles = data.go.GetComponentsInChildren<ParticleSystem>(true);
		for (int i = 0; i < data.particles.Length; ++i)
		{
			data.particles[i].Play(false);
		}

		m_listData.Add(data);
		return data;
	}

	public void Remove(S_Data data)
	{
		if (null == data)
			return;

		m_listData.Remove(data);
		if (null != data.go)
			Destroy(data.go);
		data.go = null;
	}

	void Update()
	{
		for (int i = m_listData.Count - 1; i >= 0; --i)
		{
			S_Data data = m_listData[i];
			if (null == data.go)
			{
				m_listData.RemoveAt(i);
			}
			else if (0 < data.particles.Length && !_IsAlive(data.particles))
			{
				Remove(data);
			}
		}
	}

	private static bool _IsAlive(ParticleSystem[] particles)
	{
		for (int i = 0; i < particles.Length; ++i)
		{
			if (null != particles[i] && particles[i].IsAlive(false))
				return true;
		}
		return false;
	}
}

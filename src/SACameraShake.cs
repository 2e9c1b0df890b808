/*
 * Each Update counts shakeTime down and moves the object to a random local position within
 * shakeAmount of its rest point. At zero it recentres and disables itself, and OnDisable also
 * recentres whenever the component is turned off.
 */
using UnityEngine;

// 카메라 흔들기, enabled 를 켜면 shakeTime 동안 흔든다
public class SACameraShake : MonoBehaviour
{
	public float shakeTime;
	public float shakeAmount = 0.3f;

	private Transform m_tmCache;

	void Awake()
	{
		m_tmCache = transform;
	}

	void Update()
	{
		shakeTime -= Time.deltaTime;
		if (0f >= shakeTime)
		{
			shakeTime = 0f;
			m_tmCache.localPosition = Vector3.zero;
			enabled = false;
			return;
		}
		m_tmCache.localPosition = Random.insideUnitSphere * shakeAmount;
	}

	void OnDisable()
	{
		if (null != m_tmCache)
		{
			m_tmCache.localPosition = Vector3.zero;
		}
	}
}

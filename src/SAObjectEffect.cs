/*
 * Pooled visual effect that either follows a transform or stays at a fixed spot under the play
 * manager. It returns itself to the pool after destroyDuration, and m_IsRelease makes sure it is
 * handed back only once per use.
 */
using UnityEngine;

// 풀에서 꺼내 쓰는 이펙트, destroyDuration 이 지나면 풀로 돌아간다 (0 이면 Destroy 호출까지 유지)
public class SAObjectEffect : SAObject
{
	public const float DEFAULT_DURATION = 2f;

	private float m_fTime;
	private bool m_IsRelease;

	public float destroyDuration { get; set; }

	// 대상을 따라다니는 이펙트
	public static SAObjectEffect Create(string prefab, Transform target)
	{
		return Create(prefab, target, false, true);
	}

	// isHitPos : 대상의 타격 위치에 생성, isFollow : 대상을 따라다님
	public static SAObjectEffect Create(string prefab, Transform target, bool isHitPos, bool isFollow)
	{
		if (string.IsNullOrEmpty(prefab) || null == target)
		{
			return null;
		}

		// Following effects are parented to the target and live until Destroy; others sit under
		// the play manager and expire after 2 s.
		Transform parent = isFollow ? target : GSingletonMono<SAPlayManager>.Inst.tmCache;
		SAObjectEffect obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectEffect>(prefab, true, parent);
		if (null == obj)
		{
			return null;
		}

		Vector3 pos = target.position;
		if (isHitPos)
		{
			SAObject objTarget = target.GetComponent<SAObject>();
			// Hit-position mode uses the target's tmHitPos when it has one, otherwise the target's
			// own position.
			if (null != objTarget && null != objTarget.tmHitPos)
			{
				pos = objTarget.tmHitPos.position;
			}
		}
		obj.tmCache.position = pos;
		obj.tmCache.rotation = target.rotation;
		obj.tmCache.localScale = Vector3.one;
		obj.destroyDuration = isFollow ? 0f : DEFAULT_DURATION;
		obj.m_fTime = 0f;
		obj.m_IsRelease = false;
		return obj;
	}

	public override void Update()
	{
		base.Update();

		if (0f < destroyDuration)
		{
			m_fTime += GDateTime.smoothDeltaTime;
			if (m_fTime >= destroyDuration)
			{
				Destroy();
			}
		}
	}

	public override void Destroy()
	{
		base.Destroy();

		// The flag is cleared on each Create, so a pooled object is returned once per use even if
		// Destroy runs again.
		if (false == m_IsRelease && null != this && gameObject.activeSelf)
		{
			m_IsRelease = true;
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
		}
	}
}

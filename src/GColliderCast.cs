using UnityEngine;

/// <summary>
/// Casts the shape of this object's collider (as a sphere as wide as it) from a given position,
/// reporting the nearest collider hit that is not part of this object.
/// </summary>
public class GColliderCast : MonoBehaviour
{
	public struct S_Collider
	{
		public float distance;
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}

	public class C_Cast
	{
		private GColliderCast m_owner;

		public C_Cast(GColliderCast owner)
		{
			m_owner = owner;
		}

		/// <summary>
		/// pos and rot stand for where the object would be; dir should be normalized.
		/// </summary>
		public bool Cast(Vector3 pos, Quaternion rot, Vector3 dir, out S_Collider hit, float fDistance, int nLayerMask)
		{
			hit = new S_Collider();
			Transform tm = m_owner.transform;
			Collider col = m_owner.collider;

			Vector3 center = pos;
			float fRadius = 0f;
			if (null != col)
			{
				Bounds bounds = col.bounds;
				center = pos + rot * (Quaternion.Inverse(tm.rotation) * (bounds.center - tm.position));
				fRadius = _GetRadius(col, bounds);
			}

			RaycastHit[] hits = Physics.SphereCastAll(center, fRadius, dir, fDistance, nLayerMask);
			for (int i = 0; i < hits.Length; ++i)
			{
				if (hits[i].collider.transform.IsChildOf(tm))
					continue;

				hit.distance = hits[i].distance;
				hit.point = hits[i].point;
				hit.normal = hits[i].normal;
				hit.collider = hits[i].collider;
				return true;
			}
			return false;
		}

		private static float _GetRadius(Collider col, Bounds bounds)
		{
			Vector3 scale = col.transform.lossyScale;
			float fScale = Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
			if (col is SphereCollider)
				return (col as SphereCollider).radius * fScale;
			if (col is CapsuleCollider)
				return (col as CapsuleCollider).radius * fScale;
			if (col is CharacterController)
				return (col as CharacterController).radius * fScale;
			return Mathf.Min(bounds.extents.x, bounds.extents.z);
		}
	}

	private Collider m_collider = null;
	private C_Cast m_colliderCast = null;

	public Collider collider
	{
		get
		{
			if (null == m_collider && null == (m_collider = GetComponent<Collider>()))
				m_collider = GetComponentInChildren<Collider>(true);
			return m_collider;
		}
	}

	public C_Cast colliderCast
	{
		get
		{
			if (null == m_colliderCast)
				m_colliderCast = new C_Cast(this);
			return m_colliderCast;
		}
	}
}

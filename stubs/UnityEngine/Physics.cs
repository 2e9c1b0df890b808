// Stand-in for UnityEngine physics: colliders as bounds, queries (Raycast, SphereCast, Overlap...) answered from those bounds, trigger messages; Rigidbody holds values (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Character", "Wall", "Object", "Forest", "Monster", "Box", "UI_Top", "Room", "BoxOpen" };
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_mask = i }; }
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(s_names, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Length ? s_names[layer] : ""; }
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public class PhysicMaterial : Object { public float bounciness, dynamicFriction = 0.6f, staticFriction = 0.6f; }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
		public float contactOffset = 0.01f;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
		// the world axis-aligned box around the collider's local box
		public Bounds bounds
		{
			get
			{
				Bounds l = LocalBounds;
				var b = new Bounds(transform.TransformPoint(l.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(l.center + Vector3.Scale(l.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return b;
			}
		}
		public Vector3 ClosestPoint(Vector3 p) { return bounds.ClosestPoint(p); }
		public Vector3 ClosestPointOnBounds(Vector3 p) { return bounds.ClosestPoint(p); }
		public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Physics.Hit(this, ray, 0f, maxDistance, out hit); }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBounds { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		internal override Bounds LocalBounds
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				s[direction] = Math.Max(height, radius * 2f);
				return new Bounds(center, s);
			}
		}
	}
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		internal override Bounds LocalBounds { get { return sharedMesh != null && sharedMesh.vertices.Length > 0 ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one); } }
	}
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
		public Vector3 center, velocity;
		public bool isGrounded { get { return transform.position.y <= 0.001f; } }
		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(radius * 2, height, radius * 2)); } }
		public CollisionFlags Move(Vector3 motion) { transform.position += motion; return CollisionFlags.None; }
		public bool SimpleMove(Vector3 speed) { transform.position += speed * Time.deltaTime; return isGrounded; }
	}
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
		public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyInterpolation interpolation;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += f / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) { }
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
		public void Sleep() { velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { }
		public bool IsSleeping() { return velocity == Vector3.zero; }
	}
	public class Rigidbody2D : Component
	{
		public Vector2 velocity, position;
		public float mass = 1f, gravityScale = 1f, drag, angularDrag = 0.05f, angularVelocity, rotation;
		public bool isKinematic, simulated = true, freezeRotation;
		public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
		public void AddForce(Vector2 f, ForceMode2D mode) { if (!isKinematic) velocity += mode == ForceMode2D.Impulse ? f / mass : f / mass * Time.fixedDeltaTime; }
		public void AddTorque(float t) { }
		public void MovePosition(Vector2 p) { transform.position = p; }
	}
	public class Collider2D : Component { public bool enabled = true, isTrigger; public Vector2 offset; }
	public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
	public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Vector2 textureCoord { get { return Vector2.zero; } }
		public int triangleIndex { get { return -1; } }
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool queriesHitTriggers = true;
		public static bool autoSimulation = true;
		static readonly HashSet<(int, int)> s_ignored = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Live(int mask, QueryTriggerInteraction q)
		{
			bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (((1 << go.layer) & mask) == 0 || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components)
					if (c is Collider col && col.enabled && !c.m_destroyed && (triggers || !col.isTrigger)) yield return col;
			}
		}

		internal static bool Hit(Collider c, Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
			if (radius > 0) b.Expand(radius * 2f);
			float d;
			if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
			Vector3 p = ray.GetPoint(d);
			Vector3 rel = p - b.center, ext = b.extents;
			Vector3 n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float f = ext[i] > 0 ? Math.Abs(rel[i]) / ext[i] : 0;
				if (f > best) { best = f; n = Vector3.zero; n[i] = Math.Sign(rel[i]); }
			}
			hit = new RaycastHit { point = p, distance = d, normal = n, collider = c };
			return true;
		}

		static RaycastHit[] Cast(Ray ray, float radius, float maxDistance, int mask, QueryTriggerInteraction q)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Live(mask, q))
			{
				RaycastHit h;
				if (Hit(c, ray, radius, maxDistance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ RaycastHit h; return Raycast(origin, direction, out h, maxDistance, layerMask, q); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, q); }
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask, q); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = Cast(ray, 0f, maxDistance, layerMask, q);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Cast(new Ray(origin, direction), 0f, maxDistance, layerMask, q); }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Cast(ray, 0f, maxDistance, layerMask, q); }
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Fill(Cast(ray, 0f, maxDistance, layerMask, q), results); }
		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return RaycastNonAlloc(new Ray(origin, direction), results, maxDistance, layerMask, q); }
		static int Fill<T>(T[] found, T[] results) { int n = Math.Min(found.Length, results.Length); Array.Copy(found, results, n); return n; }

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ RaycastHit h; return Linecast(start, end, out h, layerMask, q); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask, q); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return SphereCast(new Ray(origin, direction), radius, out hitInfo, maxDistance, layerMask, q); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = Cast(ray, radius, maxDistance, layerMask, q);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, q); }
		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Fill(Cast(new Ray(origin, direction), radius, maxDistance, layerMask, q), results); }
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask, q);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			float half = (point2 - point1).magnitude * 0.5f;
			return Cast(new Ray((point1 + point2) * 0.5f, direction), radius + half, maxDistance, layerMask, q);
		}
		public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Fill(CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask, q), results); }
		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default(Quaternion), float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			RaycastHit[] hits = Cast(new Ray(center, direction), halfExtents.magnitude, maxDistance, layerMask, q);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Live(layerMask, q).Where(c => c.bounds.SqrDistance(position) <= radius * radius).ToArray(); }
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Fill(OverlapSphere(position, radius, layerMask, q), results); }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ var box = new Bounds(center, halfExtents * 2f); return Live(layerMask, q).Where(c => c.bounds.Intersects(box)).ToArray(); }
		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Fill(OverlapBox(center, halfExtents, orientation, layerMask, q), results); }
		public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{
			var box = new Bounds((point0 + point1) * 0.5f, Vector3.zero);
			box.Encapsulate(point0); box.Encapsulate(point1); box.Expand(radius * 2f);
			return Live(layerMask, q).Where(c => c.bounds.Intersects(box)).ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return OverlapSphere(position, radius, layerMask, q).Length > 0; }
		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return OverlapBox(center, halfExtents, orientation, layerMask, q).Length > 0; }
		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return OverlapCapsule(start, end, radius, layerMask, q).Length > 0; }

		public static void IgnoreLayerCollision(int a, int b, bool ignore = true) { if (ignore) s_ignored.Add((Math.Min(a, b), Math.Max(a, b))); else s_ignored.Remove((Math.Min(a, b), Math.Max(a, b))); }
		public static bool GetIgnoreLayerCollision(int a, int b) { return s_ignored.Contains((Math.Min(a, b), Math.Max(a, b))); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
		public static void SyncTransforms() { }

		// trigger messages: pairs whose bounds overlap, one a trigger, one side with a Rigidbody
		internal static void Step()
		{
			Collider[] all = Live(AllLayers, QueryTriggerInteraction.Collide).ToArray();
			if (all.Length == 0 && s_touching.Count == 0) return;
			Bounds[] bounds = all.Select(c => c.bounds).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
					if (bounds[i].Intersects(bounds[j])) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			foreach (var p in now)
				Send(p, s_touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in s_touching)
				if (!now.Contains(p) && p.Item1 != null && p.Item2 != null) Send(p, "OnTriggerExit");
			s_touching = now;
		}
		static void Send((Collider a, Collider b) p, string message)
		{
			if (p.a.m_destroyed || p.b.m_destroyed) return;
			Messages.Send(p.a.gameObject, message, p.b);
			if (!p.b.m_destroyed && !p.a.m_destroyed) Messages.Send(p.b.gameObject, message, p.a);
		}
	}
}

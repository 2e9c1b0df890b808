// Stand-in for UnityEngine physics: colliders as bounds, queries (Raycast, SphereCastAll) answered from those bounds, trigger messages; Rigidbody holds values (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum ForceMode2D { Force, Impulse }

	public struct LayerMask
	{
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Character", "Wall", "Object", "Forest", "Monster", "Box", "UI_Top", "Room", "BoxOpen" };
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask m) { return m.m_mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { m_mask = i }; }
		public static int NameToLayer(string name) { return string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(s_names, name); }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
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
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		public Vector3 center;
		internal override Bounds LocalBounds { get { return new Bounds(center, new Vector3(radius * 2, height, radius * 2)); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
	}
	public class Rigidbody2D : Component
	{
		public Vector2 velocity, position;
		public float mass = 1f, rotation;
		public bool isKinematic;
		public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }
		/// <summary>
		/// The velocity changes at once, during the call, unlike Unity, which applies the force in
		/// the next physics step. In Force mode the change is f / mass times fixedDeltaTime: for
		/// example, (10, 0) on mass 2 with a fixedDeltaTime of 0.02 adds (0.1, 0).
		/// </summary>
		public void AddForce(Vector2 f, ForceMode2D mode) { if (!isKinematic) velocity += mode == ForceMode2D.Impulse ? f / mass : f / mass * Time.fixedDeltaTime; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public static bool queriesHitTriggers = true;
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
			// A sphere cast is tested against the box grown by the radius on every side, so near a
			// box's corners it hits sooner than Unity's true sphere would.
			if (radius > 0) b.Expand(radius * 2f);
			float d;
			if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
			// a cast that starts on the box's face and moves away from it only touches it: no hit
			if (d == 0f && !b.IntersectRay(new Ray(ray.GetPoint(1e-3f), ray.direction), out d)) return false;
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
			// Hits are sorted nearest first, which NavMesh.CalculatePath relies on when it takes
			// walls[0]; Unity's RaycastAll and SphereCastAll promise no order.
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

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
		{ return Cast(new Ray(origin, direction), radius, maxDistance, layerMask, q); }

		/// <summary>
		/// Nothing in this stub adds to the set, so every pair of layers counts as colliding,
		/// unlike Unity, where the project's layer collision matrix and IgnoreLayerCollision apply.
		/// </summary>
		public static bool GetIgnoreLayerCollision(int a, int b) { return s_ignored.Contains((Math.Min(a, b), Math.Max(a, b))); }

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

// Stand-in for UnityEngine.AI: the ground is one flat walkable plane at y = 0; paths are straight lines; an agent walks its path at its speed.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
	public enum NavMeshObstacleShape { Capsule, Box }

	public struct NavMeshHit
	{
		public Vector3 position, normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public sealed class NavMeshPath
	{
		internal Vector3[] m_corners = new Vector3[0];
		public Vector3[] corners { get { return (Vector3[])m_corners.Clone(); } }
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		public void ClearCorners() { m_corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
		public int GetCornersNonAlloc(Vector3[] results) { int n = Math.Min(results.Length, m_corners.Length); Array.Copy(m_corners, results, n); return n; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			var p = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
			float d = Math.Abs(sourcePosition.y);
			hit = new NavMeshHit { position = p, normal = Vector3.up, distance = d, mask = 1, hit = d <= maxDistance };
			if (!hit.hit) hit = new NavMeshHit { position = Vector3.positiveInfinity, distance = Mathf.Infinity };
			return d <= maxDistance;
		}
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.m_corners = new[] { new Vector3(sourcePosition.x, 0f, sourcePosition.z), new Vector3(targetPosition.x, 0f, targetPosition.z) };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, distance = (targetPosition - sourcePosition).magnitude, normal = Vector3.up };
			return false;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		Vector3 m_pos;
		bool m_placed;
		NavMeshPath m_path;
		int m_corner;
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset, obstacleAvoidanceType_priority;
		public bool updatePosition = true, updateRotation = true, updateUpAxis = true, autoBraking = true, autoRepath = true, autoTraverseOffMeshLink = true, isStopped;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public int avoidancePriority = 50, areaMask = -1, agentTypeID;
		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity { get { return velocity; } }

		Vector3 Pos { get { if (!m_placed) { m_pos = transform.position; m_placed = true; } return m_pos; } set { m_pos = value; m_placed = true; } }
		public Vector3 nextPosition { get { return Pos; } set { Pos = value; } }
		public bool isOnNavMesh { get { return enabled && gameObject.activeInHierarchy; } }
		public bool hasPath { get { return m_path != null; } }
		public bool pathPending { get { return false; } }
		public NavMeshPathStatus pathStatus { get { return m_path != null ? m_path.status : NavMeshPathStatus.PathInvalid; } }
		public NavMeshPath path { get { var p = new NavMeshPath(); if (m_path != null) { p.m_corners = m_path.m_corners; p.status = m_path.status; } return p; } set { SetPath(value); } }
		public Vector3 destination
		{
			get { return m_path != null && m_path.m_corners.Length > 0 ? m_path.m_corners[m_path.m_corners.Length - 1] : Pos; }
			set { SetDestination(value); }
		}
		public Vector3 steeringTarget { get { return m_path != null && m_corner < m_path.m_corners.Length ? m_path.m_corners[m_corner] : Pos; } }
		public float remainingDistance
		{
			get
			{
				if (m_path == null) return 0f;
				float d = 0f;
				Vector3 p = Pos;
				for (int i = m_corner; i < m_path.m_corners.Length; i++) { d += Vector3.Distance(p, m_path.m_corners[i]); p = m_path.m_corners[i]; }
				return d;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			var p = new NavMeshPath();
			NavMesh.CalculatePath(Pos, target, areaMask, p);
			return SetPath(p);
		}
		public bool SetPath(NavMeshPath p)
		{
			if (p == null || p.status == NavMeshPathStatus.PathInvalid) { ResetPath(); return false; }
			m_path = new NavMeshPath { m_corners = p.m_corners, status = p.status };
			m_corner = 0;
			return true;
		}
		public bool CalculatePath(Vector3 target, NavMeshPath p) { return NavMesh.CalculatePath(Pos, target, areaMask, p); }
		public void ResetPath() { m_path = null; velocity = Vector3.zero; }
		public bool Warp(Vector3 p) { Pos = p; transform.position = p; ResetPath(); return true; }
		public void Move(Vector3 offset) { Pos += offset; if (updatePosition) transform.position = Pos; }
		[Obsolete] public void Stop() { isStopped = true; }
		[Obsolete] public void Resume() { isStopped = false; }

		internal void Tick(float dt)
		{
			if (m_path == null || isStopped) { velocity = Vector3.zero; return; }
			Vector3 p = Pos;
			float step = speed * dt;
			Vector3 start = p;
			while (step > 0f && m_corner < m_path.m_corners.Length)
			{
				Vector3 c = m_path.m_corners[m_corner];
				float d = Vector3.Distance(p, c);
				bool last = m_corner == m_path.m_corners.Length - 1;
				if (last && d <= stoppingDistance) break;
				if (d <= step) { p = c; step -= d; m_corner++; }
				else { p = Vector3.MoveTowards(p, c, step); step = 0f; }
			}
			velocity = dt > 0 ? (p - start) / dt : Vector3.zero;
			Pos = p;
			if (m_corner >= m_path.m_corners.Length) m_path = null;	// arrived: no path any more
			if (updatePosition) transform.position = p;
			if (updateRotation && velocity.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(new Vector3(velocity.x, 0, velocity.z));
		}
	}

	public class NavMeshObstacle : Behaviour
	{
		public NavMeshObstacleShape shape = NavMeshObstacleShape.Box;
		public bool carving, carveOnlyStationary = true;
		public float radius = 0.5f, height = 1f, carvingMoveThreshold = 0.1f, carvingTimeToStationary = 0.5f;
		public Vector3 center, size = Vector3.one, velocity;
	}
}

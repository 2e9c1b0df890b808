// Stand-in for UnityEngine.AI: the ground is one flat walkable plane at y = 0 bounded by Wall-layer colliders; paths are straight lines ending short of the first wall; an agent walks its path at its speed.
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
			Vector3 from = new Vector3(sourcePosition.x, 0f, sourcePosition.z), to = new Vector3(targetPosition.x, 0f, targetPosition.z);
			// walls bound the baked plane: a path ends an agent's radius short of the first wall on its line
			RaycastHit[] walls = to == from ? new RaycastHit[0] : Physics.SphereCastAll(from, 0.5f, (to - from).normalized, (to - from).magnitude, 1 << LayerMask.NameToLayer("Wall"), QueryTriggerInteraction.Ignore);
			if (walls.Length > 0) to = from + (to - from).normalized * walls[0].distance;
			path.m_corners = new[] { from, to };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, distance = (targetPosition - sourcePosition).magnitude, normal = Vector3.up };
			// This always reports no obstacle and gives the target as the hit point. Unity instead
			// returns true and stops at the navmesh edge when the line leaves the walkable area.
			return false;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		Vector3 m_pos;
		bool m_placed;
		NavMeshPath m_path;
		int m_corner;
		public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f;
		public bool updatePosition = true, updateRotation = true, isStopped;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		public int areaMask = -1;
		public Vector3 velocity { get; set; }

		Vector3 Pos { get { if (!m_placed) { m_pos = transform.position; m_placed = true; } return m_pos; } set { m_pos = value; m_placed = true; } }
		public Vector3 nextPosition { get { return Pos; } set { Pos = value; } }
		public bool hasPath { get { return m_path != null; } }
		/// <summary>
		/// This is fixed at false because CalculatePath finishes inside SetDestination, unlike
		/// Unity, where pathPending can stay true for a while after SetDestination.
		/// </summary>
		public bool pathPending { get { return false; } }
		public Vector3 destination
		{
			get { return m_path != null && m_path.m_corners.Length > 0 ? m_path.m_corners[m_path.m_corners.Length - 1] : Pos; }
			set { SetDestination(value); }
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
		public void ResetPath() { m_path = null; velocity = Vector3.zero; }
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
		public float radius = 0.5f, height = 1f;
		public Vector3 size = Vector3.one;
	}
}

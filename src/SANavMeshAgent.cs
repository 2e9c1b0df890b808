/*
 * Wraps a Unity NavMeshAgent for path planning. An agent added by this class does not move the
 * transform. _Moving steps objSrc toward the agent's nextPosition itself, checks for collisions
 * and slides around blockers. m_listCheckPos records positions where a slide happened, and coming
 * back to one resets the path. objSrc must be set first.
 */
using UnityEngine;
using UnityEngine.AI;

public class SANavMeshAgent : MonoBehaviour
{
    private NavMeshAgent m_navMeshAgent;
    private NavMeshPath m_path;
    private CapsuleCollider m_collider;

    private int m_nColLayerMask;

    private GList<Vector3> m_listCheckPos = new GList<Vector3>();

    public SAObject objSrc
    {
        get;
        set;
    }

    public NavMeshAgent navMeshAgent
    {
        get
        {
            if (null == m_navMeshAgent)
            {
                // An added agent has turning and avoidance off and near-instant acceleration,
                // because _Moving handles rotation and motion.
                if (null == (m_navMeshAgent = GetComponent<NavMeshAgent>()))
                {
                    m_navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
                    m_navMeshAgent.angularSpeed = 0;
                    m_navMeshAgent.acceleration = 1000;
                    m_navMeshAgent.stoppingDistance = 0;
                    m_navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
                    m_navMeshAgent.updatePosition = false;
                }
            }
            return m_navMeshAgent;
        }
    }

    public NavMeshPath path
    {
        get
        {
            if (null == m_path)
                m_path = new NavMeshPath();
            return m_path;
        }
    }

    public CapsuleCollider collider
    {
        get
        {
            if (null == m_collider)
                m_collider = GetComponentInChildren<CapsuleCollider>();
            return m_collider;
        }
    }

    public bool isDestinationPos
    {
        get
        {
            if (!navMeshAgent.hasPath && !navMeshAgent.pathPending)  // 패스를 가지고 있지 않거나 패스를 계산중이지 않는다
            {
                // Counts as arrived only when no path remains and the object is within 0.001 of
                // the agent's next position.
                if (0.001f > (objSrc.tmCache.position - navMeshAgent.nextPosition).magnitude) // 다음위치만큼 갔다
                    return true;
            }
            return false;
        }
    }

    public int colLayerMask { get { return m_nColLayerMask; } }

    public virtual void Awake()
    {
        // Search and AI layers, used for the collision checks in _Moving.
        m_nColLayerMask = SAObject.layerMask[(int)SAObject.E_LAYER.Search] | SAObject.layerMask[(int)SAObject.E_LAYER.AI];
    }

    public virtual void OnEnable()
    {
        // Keeps the agent's radius equal to the capsule's radius, then syncs the agent to the
        // object.
        if (null != collider)
            navMeshAgent.radius = collider.radius;
        ResetPath();
    }

    public virtual void Update()
    {
        if (null == objSrc)
            return;

        navMeshAgent.speed = objSrc.movementSpeed;
    }

    public bool SetDestination(Vector3 pos)
    {
        NavMeshHit navMeshHit;
        // Snaps the goal to the nearest navmesh point. If a path is found but is incomplete, the
        // method returns false, even though the agent has already been given that path.
        if (NavMesh.SamplePosition(pos, out navMeshHit, float.PositiveInfinity, -1)) // 가장 근접한 네비메시 위치를 찾는다
        {
            if (NavMesh.CalculatePath(objSrc.tmCache.position, navMeshHit.position, -1, path)) // 키패스 유효성
            {
                // If the agent rejects the computed path, it falls back to pathing toward the raw
                // position.
                if (!navMeshAgent.SetPath(path))
                {
                    navMeshAgent.ResetPath();
                    navMeshAgent.SetDestination(pos);
                }

                if (NavMeshPathStatus.PathComplete != path.status) // 위치에 도달 가능여부
                    return false;
            }
            pos = navMeshHit.position;
        }

        // A new goal clears the history of slide positions.
        m_listCheckPos.Clear();
        navMeshAgent.SetDestination(pos);

        return true;
    }

    public void ResetPath()
    {
        if (null == objSrc)
            return;

        navMeshAgent.ResetPath();
        // Moves the agent's simulated position to the object, so the next path starts where the
        // object actually is.
        navMeshAgent.nextPosition = objSrc.tmCache.position;
    }

    protected SAObject.E_COLLISION _Moving(float movementSpeed, float deltaTime)
    {
        // Returns Total when the object may not move, and stops the agent.
        var collisionType = SAObject.E_COLLISION.Total;

        if (objSrc.enableMoving)
        {
            var pos = objSrc.tmCache.position;
            var moveDir = navMeshAgent.nextPosition - pos;
            var dir = moveDir.normalized;
            var moveDistance = moveDir.magnitude;
            var rot = objSrc.tmCache.rotation;
            // The step is capped at the distance to nextPosition. For example, speed 5 with dt
            // 0.02 gives 0.1, but only 0.05 if the next point is that close.
            var moveDelta = Mathf.Min(movementSpeed * deltaTime, moveDistance);

            collisionType = objSrc.IsCollsion(pos, dir, rot, moveDelta, m_nColLayerMask);
            if (SAObject.E_COLLISION.None == collisionType)
            {
                objSrc.tmCache.position = pos + dir * moveDelta;
                objSrc.tmCache.rotation = GPhotonObject.UpdateRotation(rot, dir, 6f);

                // A clear step from a position already recorded as a slide point counts as a loop,
                // so the path is reset. Otherwise the slide history is cleared.
                if (_IsCheckPos(pos))
                    ResetPath();
                else
                    m_listCheckPos.Clear();
            }
            else if (_IsCheckPos(pos) || (navMeshAgent.destination - pos).magnitude < 1)
                ResetPath();
            else
            {
                // Blocked: a repeated slide point, or being within 1 unit of the destination,
                // resets the path. Otherwise SAObjectSync.Moving slides along the obstacle, the
                // agent is moved onto the result and the start is recorded.
                bool isAllCollision = false;
                objSrc.tmCache.position = SAObjectSync.Moving(pos, navMeshAgent.nextPosition, objSrc.tmCache.rotation, movementSpeed, deltaTime, true, out isAllCollision, m_nColLayerMask, objSrc.gameObject.layer, objSrc.colliderCast);
                moveDir = objSrc.tmCache.position - pos;
                objSrc.tmCache.rotation = GPhotonObject.UpdateRotation(rot, moveDir.normalized, 6f);
                navMeshAgent.nextPosition = objSrc.tmCache.position;
                m_listCheckPos.Add(pos);
                // Moving at least 0.001 counts as unblocked. With no motion and a character as the
                // blocker, the straight step is forced through anyway.
                if (0.001f <= moveDir.magnitude)
                    collisionType = SAObject.E_COLLISION.None;
                else if (SAObject.E_COLLISION.Character == collisionType)
                {
                    objSrc.tmCache.position = pos + dir * moveDelta;
                    objSrc.tmCache.rotation = GPhotonObject.UpdateRotation(rot, dir, 6f);
                    m_listCheckPos.Clear();
                }
            }
            navMeshAgent.isStopped = false;
        }
        else
            navMeshAgent.isStopped = true;

        return collisionType;
    }

    /// <summary>
    /// Uses a 0.001 match radius, the same threshold used for arrival.
    /// </summary>
    private bool _IsCheckPos(Vector3 pos)
    {
        for (int i = 0, cnt = m_listCheckPos.Count; i < cnt; ++i)
            if (0.001f >= (m_listCheckPos[i] - pos).magnitude)
                return true;
        return false;
    }
}

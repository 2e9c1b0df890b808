/*
 * Gives objSrc a carving NavMeshObstacle so navmesh paths avoid it; assigning objSrc creates the
 * obstacle if needed and enables it.
 */
using UnityEngine;
using UnityEngine.AI;

public class SANavMeshObstacle : MonoBehaviour
{
    private SAObject m_objSrc;
    private NavMeshObstacle m_navMeshObstacle;

    public NavMeshObstacle navMeshObstacle
    {
        get
        {
            // An added obstacle starts disabled and takes half of objSrc.size as its radius, so
            // objSrc must be assigned before the first access. It carves only while stationary.
            if(null == m_navMeshObstacle)
            {
                if(null == (m_navMeshObstacle = GetComponent<NavMeshObstacle>()))
                {
                    m_navMeshObstacle = gameObject.AddComponent<NavMeshObstacle>();
                    m_navMeshObstacle.shape = NavMeshObstacleShape.Capsule;
                    m_navMeshObstacle.radius = objSrc.size * 0.5f;
                    m_navMeshObstacle.carving = true;
                    m_navMeshObstacle.carveOnlyStationary = true;
                    m_navMeshObstacle.enabled = false;
                }
            }
            return m_navMeshObstacle;
        }
    }

    public SAObject objSrc
    {
        get { return m_objSrc; }
        set
        {
            m_objSrc = value;
            navMeshObstacle.enabled = true;
        }
    }
}

/*
 * Points a UI arrow from the local player toward a world target and can place a pooled marker
 * object at that target. Set targetPos before calling Show, because Show moves the marker there
 * and hides the arrow. Update then aims the arrow each frame at the next navmesh path corner, or
 * straight at the target when no path is found, and rotates it in the UI camera's plane. Hiding
 * returns the marker to the pool and clears the screen-follow target.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class SAUITutorialTargetDir : GUIBase
{
	public string prefabPoint
	{
		get;
		set;
	}
	public Transform tmDir;
	public GUIWorldToScreen uiWorldToScreen;
	
	private Vector3 m_vTargetPos = Vector3.zero;
	public Vector3 targetPos
	{
		set { m_vTargetPos = value; }
	}
	
	private GameObject m_goTargetArrow;
	
	private NavMeshPath m_path;
	/// <summary>
	/// Created on first use and reused by every CalculatePath call in Update, so no new path object
	/// is made each frame.
	/// </summary>
	private NavMeshPath path
	{
		get
		{
			if (null == m_path)
			{
				m_path = new NavMeshPath();
			}
			return m_path;
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		// Sets the inherited parent to the UI manager's tmTop transform.
		parent = GSingletonMono<SAUIManager>.Inst.tmTop;
	}
	
	public override bool Show( bool IsShow, E_POPUP_TYPE ePopup, GUIBase.E_SHOW_TYPE eType = GUIBase.E_SHOW_TYPE.Hide )
	{
		if (!base.Show(IsShow, ePopup, eType))
			return false;

		if (IsShow)
		{
			if (!string.IsNullOrEmpty(prefabPoint))
			{
				if (null == m_goTargetArrow)
				{
					// A marker still held from earlier is reused rather than fetched again from
					// the pool.
					m_goTargetArrow = GSingletonMono<SAPlayManager>.Inst.pool.Add(prefabPoint , false, GSingletonMono<SAPlayManager>.Inst.tmCache);
				}
				if (null != m_goTargetArrow)
				{
					Transform tmTarget = m_goTargetArrow.transform;
					tmTarget.position = m_vTargetPos;
					tmTarget.localRotation = Quaternion.identity;
					tmTarget.localScale = Vector3.one;
				}
			}

			// The arrow stays hidden until Update finds the player at least 2 units from the
			// target.
			tmDir.gameObject.SetActive(false);
		}
		else
		{
			_ReleaseObject();
			uiWorldToScreen.target = null;
		}

		return true;
	}
	
	void Update()
	{
		if (null == GSingletonMono<SAPlayManager>.Inst.myPlayer || null == UICamera.currentCamera) return;

		if (GSingletonMono<SAPlayManager>.Inst.myPlayer.gameObject.activeSelf)
		{
			Vector3 vMyPos = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position;
			Vector3 vTargetPos = m_vTargetPos;
			
			NavMeshHit navmeshHit;
			// SamplePosition with infinite range snaps the target to the nearest navmesh point.
			// Corner 1 is the first waypoint after the start, so the arrow follows the route
			// instead of the straight line.
			if (NavMesh.SamplePosition(m_vTargetPos, out navmeshHit, Mathf.Infinity, NavMesh.AllAreas) &&
			    NavMesh.CalculatePath(vMyPos, navmeshHit.position, NavMesh.AllAreas, path))
			{
				if (0 < path.corners.Length)
				{
					vTargetPos = path.corners[1];
				}
			}
			
			// The distance uses the raw target, not the snapped point. For a player at (0,0,0) and
			// a target at (1,0,1), the distance is about 1.41, so the arrow is hidden.
			Vector3 vDir = (m_vTargetPos - vMyPos);
			if (2f <= vDir.magnitude)
			{
				Vector3 vWorldDir = Camera.main.WorldToScreenPoint(GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache.position);
				Vector3 vWorldTargetDir = Camera.main.WorldToScreenPoint(vTargetPos);
				
				// Both main-camera screen points are moved into UI camera space and flattened to z
				// 0, so the angle is measured in the screen plane.
				Vector3 p1 = UICamera.currentCamera.ScreenToWorldPoint(vWorldDir); 
				Vector3 p2 = UICamera.currentCamera.ScreenToWorldPoint(vWorldTargetDir); 
				p1.z = 0f;
				p2.z = 0f;
				
				Vector3 vDirP = (p2 - p1).normalized;
				// Atan2 measures the angle from +x, and subtracting 90 makes zero mean +y. A
				// direction of (0,1) gives 0 degrees, and (1,0) gives -90.
				tmDir.localRotation = Quaternion.Euler(new Vector3(0f, 0f, Mathf.Atan2(vDirP.y, vDirP.x) * Mathf.Rad2Deg - 90f));
				
				// This runs only the first time the arrow appears after Show. The target stays set
				// until Show(false) clears it.
				if (null == uiWorldToScreen.target)
				{
					uiWorldToScreen.target = GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache;
					if (null != m_goTargetArrow)
					{
						m_goTargetArrow.SetActive(true);
					}
				}
				tmDir.gameObject.SetActive(true);
			}
			else
			{
				tmDir.gameObject.SetActive(false);
			}
		}
	}
	
	void _ReleaseObject()
	{
		if (null != m_goTargetArrow)
		{
			// Dropping the reference makes the next Show fetch a fresh marker from the pool.
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goTargetArrow, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_goTargetArrow = null;
		}
	}
}

/*
 * Moves a practice dummy back and forth along the tmPath waypoints. Start takes the dummy from the
 * pool with the inspector's hp and speed and places it at the selected waypoint. Update runs only
 * while the dummy sits on its current targetPos and isTargetPos is false. At a waypoint it waits
 * delay seconds for that waypoint, then steps to the next one and reverses at either end. Each
 * frame it sets targetPos one speed*deltaTime step closer to the destination waypoint.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class SAMapObjectPractice : MonoBehaviour {
	//------------------------------------------
	// inspector
	public Transform[]				tmPath;
	/// <summary>
	/// Indexed by waypoint. A destination at or past the end of delay does not advance the path.
	/// </summary>
	public float[]					delay;
	public float					speed						= 3.5f;
	public int						hp							= 1000;
	//------------------------------------------
	// private : var
	SAObjectPractice				m_objPractice;
	int								m_nSelPath					= 0;
	float							m_fDelay					= 0.0f;
	/// <summary>
	/// Direction of travel along tmPath.
	/// </summary>
	bool							m_IsDirForward				= true;
	
	//------------------------------------------
	// get or set
	public SAMap map { get; set; }
	//------------------------------------------
	public int index { get; set; }

	public SAObjectPractice obj {
		get {
			return m_objPractice;
		}
	}

	//------------------------------------------
	// delegate / event
	//==========================================
	void Start() {
		// With fewer than two waypoints, the dummy stays at waypoint 0 and Update never moves it.
		if(1 < tmPath.Length) {
			m_nSelPath		= UnityEngine.Random.Range(1, tmPath.Length - 1);
			if(0 == m_nSelPath) {
				m_IsDirForward	= true;
			} else if(tmPath.Length - 1 == m_nSelPath) {
				m_IsDirForward	= false;
			} else {
				// 50 < Range(0,100) holds for 51 through 99, so forward is chosen 49 times in 100.
				if(50 < UnityEngine.Random.Range(0, 100)) {
					m_IsDirForward	= true;
				} else {
					m_IsDirForward	= false;
				}
			}
		}
		
		if(null != (m_objPractice = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectPractice>("Prefabs/Practice/player_dummy_black", true, transform))) {
			m_objPractice.index				= index;
			m_objPractice.maxHP				= hp;
			m_objPractice.hp				= m_objPractice.maxHP;
			m_objPractice.movementSpeed		= speed;
			
			m_objPractice.tmCache.position	= tmPath[m_nSelPath].position;
			m_objPractice.tmCache.rotation	= tmPath[m_nSelPath].rotation;
			// targetPos starts equal to the position, so the dummy begins at rest.
			m_objPractice.targetPos			= m_objPractice.tmCache.position;

			m_objPractice.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}

	void Update() {
		if(null == m_objPractice) {
			return;
		}
		
		if(1 < tmPath.Length && false == m_objPractice.isTargetPos) {
			float		deltaTime			= GDateTime.smoothDeltaTime;
			Vector3		posSelf				= m_objPractice.tmCache.position;
			Vector3		posDir				= m_objPractice.targetPos - posSelf;
			
			// The next waypoint index in the current direction.
			int			nDestPath			= m_IsDirForward ? m_nSelPath + 1 : m_nSelPath - 1;
			if(0.0001f >= posDir.magnitude) {
				if(0.0001f >= (tmPath[nDestPath].position - posSelf).magnitude) {
					// Wait time builds up only while the dummy is on the destination waypoint.
					m_fDelay += deltaTime;

					if(delay.Length > nDestPath && delay[nDestPath] <= m_fDelay) {
						m_fDelay = 0.0f;

						if(true == m_IsDirForward) {
							++m_nSelPath;
							// The ends reverse direction. For example, with 4 waypoints, moving
							// forward from 2 to 3 reaches the last one, so the dummy turns back
							// and the next destination is 2.
							if(tmPath.Length - 1 <= m_nSelPath) {
								m_nSelPath			= tmPath.Length - 1;
								m_IsDirForward		= false;
							}
						} else {
							--m_nSelPath;
							if(0 >= m_nSelPath) {
								m_nSelPath			= 0;
								m_IsDirForward		= true;
							}
						}

						nDestPath					= m_IsDirForward ? m_nSelPath + 1 : m_nSelPath - 1;
					}
				}

				Vector3		posDest				= tmPath[nDestPath].position;
				Vector3		dir					= posDest - posSelf;
				float		dist				= dir.magnitude;
				float		nextDist			= m_objPractice.movementSpeed * deltaTime;

				// The step is clamped to the remaining distance so it cannot overshoot. For
				// example, speed 3.5 with deltaTime 0.02 gives a step of 0.07.
				nextDist						= Mathf.Min(nextDist, dist);

				m_objPractice.targetPos			= posSelf + dir.normalized * nextDist;
			}
		}
	}
	//==========================================
	// public
	public void Destroy() {
		// Returns the dummy to the pool under the play manager's tmCache and drops the reference,
		// so Update stops.
		if(null != m_objPractice) {
			m_objPractice.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objPractice.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			m_objPractice = null;
		}
	}
}

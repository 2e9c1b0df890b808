/*
 * Spawns "like" points around this object on a fixed schedule taken from the map CSV's
 * autoViewPeriod. nextTimestamp holds the next due time, aligned to a multiple of the period, and
 * int.MaxValue parks it while SAPlayFuncManager disables creation. When the time is due, the
 * master client picks a seeded random offset, advances the schedule by one period and sends
 * SendLikeCreate.
 */
using System;
using UnityEngine;

public class SAMapObjectLikeBox : MonoBehaviour {
	//------------------------------------------
	// private : component
	private Transform				m_tmCache;

	private GCryptValue<int>		m_cvNextTimestamp;
	//------------------------------------------
	// get or set
	public SAMap map { get; set; }
	//------------------------------------------
	public Transform tmCache {
		get {
			if(null == m_tmCache) {
				m_tmCache = transform;
			}
			return m_tmCache;
		}
	}
	
	/// <summary>
	/// Converts the period from seconds to timestamp units, rounding; for example, 12.5 becomes
	/// 12500. A value of 0 disables this object in Update.
	/// </summary>
	private int autoViewperiod {
		get {
			return Mathf.RoundToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewPeriod.value * 1000.0f);
		}
	}

	public int nextTimestamp {
		get {
			return m_cvNextTimestamp.value;
		}
		set {
			m_cvNextTimestamp.value = value;
		}
	}
	//------------------------------------------
	// delegate / event
	//==========================================
	void Update() {
		if(false == GSingletonPun<GPhotonManager>.Inst.inRoom) {
			return;
		}

		if(GSingletonMono<SAPlayManager>.Inst.gameOver) {
			return;
		}

		if(0 == autoViewperiod) {
			return;
		}

		// On first use, schedules the next multiple of the period after now. For example,
		// timeStamp 25000 with period 10000 gives index 3, so the time is 30000. A negative period
		// leaves the value at 0.
		if(0 == nextTimestamp) {
			int		nAutoViewperiod	= autoViewperiod;

			if(0 < nAutoViewperiod) {
				int		nNextIndex	= (GSingletonPun<GPhotonManager>.Inst.timeStamp / nAutoViewperiod) + 1;

				nextTimestamp = nNextIndex * nAutoViewperiod;
			}
		}

		// Re-enabling from the parked int.MaxValue resumes immediately at the current time.
		if(GSingletonMono<SAPlayFuncManager>.Inst.enableCreateLikePoint) {
			if(int.MaxValue == nextTimestamp) {
				nextTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			}
		} else {
			nextTimestamp = int.MaxValue;
		}

		if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer) {
			if(nextTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp) {
				if(GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
					Vector3			posLike				= tmCache.position;
					Vector3			posLikeEnd			= posLike;
					// Offsets extend up to half of autoViewRange.
					float			maxDistance			= GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewRange.value / 2.0f;

					// Seeding with the room timestamp plus the slot number makes the same slot
					// yield the same offset within a room.
					UnityEngine.Random.InitState(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + nextTimestamp / autoViewperiod);

					Vector2			rand				= UnityEngine.Random.insideUnitCircle;
					// The direction is flattened onto the XZ plane and normalized, and the
					// distance is uniform in [0, maxDistance].
					Vector3			dir					= new Vector3(rand.x, 0.0f, rand.y).normalized;

					posLikeEnd										+= dir * UnityEngine.Random.Range(0.0f, maxDistance);
					
					// The schedule is advanced before sending, so the last argument is the
					// following slot. The other time argument is the current time plus 10,000.
					nextTimestamp									+= autoViewperiod;

					GSingletonMono<SAPlayManager>.Inst.myPlayer.SendLikeCreate(GSingletonMono<SAPlayManager>.Inst.like.nextAllocIndex, posLike, posLikeEnd, GSingletonMono<SAPlayManager>.Inst.csvMap.autoViewPoint.value, GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt(10 * 1000), nextTimestamp);
				}
			}
		}
	}
}

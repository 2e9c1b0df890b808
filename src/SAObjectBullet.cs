/*
 * Moves one pooled projectile from its fire point to a target point along a sine arc at constant
 * ground speed, then applies damage and healing through SAObjectSkill. Create fills an S_Bullet
 * record, and _Fire sets up the flight. Update advances it each frame, stops flat shots at walls
 * and, in search mode, ends on the first target found. _End deals the hits, sets down any rider
 * and returns the object to the pool; m_IsEnd keeps Update from running the flight again after
 * that.
 */
using System.Collections.Generic;
using UnityEngine;

// 날아가는 총알 (포물선), 벽/대상에 맞거나 도착하면 데미지
public class SAObjectBullet : SAObject
{
	public const float SPEED = 15f;
	public const float HIT_RADIUS = 1.5f;

	private SAObjectSkill.S_Bullet m_stBullet;
	private Vector3 m_vBegin;
	private Vector3 m_vEnd;
	private float m_fDuration;
	private float m_fTime;
	private float m_fMaxHeight;
	private string m_strWallEffect;
	private string m_strDestinationEffect;
	private bool m_IsEnd;

	public SAObjectPlayer objRiderPlayer { get; set; }
	public bool isSearch { get; set; }

	public static SAObjectBullet Create(int bulletID, List<S_Index> searchIndex, Vector3 firePos, Vector3 dir, float distance, Vector3 targetPos, int senderIndex, E_OBJECT sendType,
		int charID, int damage, int summonDamage, int heal, int skillID, int costumeBuffID, int seq, int buffID, SACSVSkill.E_TARGET target, int layerMask, PunTeams.Team senderTeam, Vector3 charPos)
	{
		SACSVBullet.S_Data csv = GSingleton<SACSVManager>.Inst.bullet.GetData(bulletID);
		// Takes an instance from the pool under the play manager. If none is returned, an empty
		// GameObject with this component is made, so the bullet still flies and hits without
		// visuals.
		SAObjectBullet obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBullet>(csv.prefab.value, true, GSingletonMono<SAPlayManager>.Inst.tmCache);
		if (null == obj)
		{
			GameObject go = new GameObject("Bullet");
			go.transform.SetParent(GSingletonMono<SAPlayManager>.Inst.tmCache, false);
			obj = go.AddComponent<SAObjectBullet>();
		}

		SAObjectSkill.S_Bullet st = new SAObjectSkill.S_Bullet();
		st.timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		st.bulletID = bulletID;
		st.charPos = charPos;
		st.firePos = firePos;
		st.forward = dir;
		st.distance = distance;
		st.targetPos = targetPos;
		st.sendType = sendType;
		st.senderIndex = senderIndex;
		st.damage = damage;
		st.summonDamage = summonDamage;
		st.heal = heal;
		st.seq = seq;
		st.searchIndex = searchIndex;
		st.charID = charID;
		st.skillID = skillID;
		st.target = target;
		st.costumeBuffID = costumeBuffID;
		st.buffID = buffID;
		st.senderTeam = senderTeam;
		st.layerMask = layerMask;

		bool bSearchType = false;
		SACSVBullet.GetSearchType(bulletID, out bSearchType);
		// Search mode applies only to search-type bullets without a preset target list;
		// CreateBullet overwrites this flag afterwards.
		obj.isSearch = bSearchType && null == searchIndex;
		obj.m_strWallEffect = csv.wallEffect.value;
		obj.m_strDestinationEffect = csv.destinationEffect.value;
		obj._Fire(st, csv.maxHeight.value);
		return obj;
	}

	private void _Fire(SAObjectSkill.S_Bullet st, float maxHeight)
	{
		m_stBullet = st;
		m_vBegin = st.firePos;
		m_vEnd = st.targetPos;
		m_fMaxHeight = maxHeight;
		m_fTime = 0f;
		// Flight time is distance over SPEED with a 0.05 s floor: 6 units gives 0.4 s, and
		// anything under 0.75 units gives 0.05 s.
		m_fDuration = Mathf.Max(0.05f, (m_vEnd - m_vBegin).magnitude / SPEED);
		m_IsEnd = false;
		objRiderPlayer = null;
		team = st.senderTeam;
		tmCache.position = m_vBegin;
		Vector3 vDir = m_vEnd - m_vBegin;
		// A zero-length path keeps the current rotation, since LookRotation needs a direction.
		if (0.001f < vDir.sqrMagnitude)
		{
			tmCache.rotation = Quaternion.LookRotation(vDir.normalized, Vector3.up);
		}
	}

	public override void Update()
	{
		base.Update();
		if (m_IsEnd)
		{
			return;
		}

		Vector3 vPrev = tmCache.position;
		// Time is scaled by GPhotonManager.TIME_SCALE, so the whole flight stretches or shrinks
		// with it.
		m_fTime += GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;
		float fRatio = Mathf.Clamp01(m_fTime / m_fDuration);
		Vector3 vPos = Vector3.Lerp(m_vBegin, m_vEnd, fRatio);
		// Height above the straight line is maxHeight times sin(π·ratio): zero at both ends and
		// full height at ratio 0.5.
		vPos.y += Mathf.Sin(Mathf.PI * fRatio) * m_fMaxHeight;

		Vector3 vMove = vPos - vPrev;
		if (0.0001f < vMove.sqrMagnitude)
		{
			tmCache.rotation = Quaternion.LookRotation(vMove.normalized, Vector3.up);

			// 벽 충돌
			RaycastHit hit;
			// Only flat shots (maxHeight about zero) with a nonzero mask test walls, by a ray
			// along this frame's step. A hit stops the bullet at the wall with no arrival damage.
			if (0 != m_stBullet.layerMask && Mathf.Approximately(m_fMaxHeight, 0f) && Physics.Raycast(vPrev, vMove.normalized, out hit, vMove.magnitude, m_stBullet.layerMask))
			{
				tmCache.position = hit.point;
				SAObjectEffect.Create(m_strWallEffect, tmCache, false, false);
				_End(false);
				return;
			}
		}
		tmCache.position = vPos;

		if (isSearch)
		{
			GList<SAObject> list = _Search(vPos);
			// Search mode hits only the first object found and ends with arrive true; isSearch
			// then skips the second damage pass in _End.
			if (0 < list.Count)
			{
				List<S_Index> listIndex = new List<S_Index>();
				listIndex.Add(new S_Index(list[0].type, list[0].index));
				SAObjectSkill.ApplyDamage(listIndex, m_stBullet.sendType, m_stBullet.senderIndex, m_stBullet.charID, m_stBullet.skillID, m_stBullet.buffID, m_stBullet.costumeBuffID, m_stBullet.damage, m_stBullet.seq, GSingletonPun<GPhotonManager>.Inst.timeStamp);
				_End(true);
				return;
			}
		}

		if (1f <= fRatio)
		{
			_End(true);
		}
	}

	private GList<SAObject> _Search(Vector3 pos)
	{
		bool isBlackout = SACSVMap.E_TYPE.Blackout == GSingletonMono<SAPlayManager>.Inst.csvMap.type.value;
		// Full-circle search at half the hit radius around pos, using the sender's team and target
		// rule, with a flag set on blackout maps.
		return GSingletonMono<SAPlayManager>.Inst.Search(pos, tmCache.forward, tmCache.rotation, 360f, HIT_RADIUS * 0.5f, 0f, m_stBullet.senderIndex, m_stBullet.sendType, m_stBullet.senderTeam,
			m_stBullet.target, true, isBlackout);
	}

	// 도착 : 대상 목록이 있으면 그 대상, 없으면 주변 대상
	private void _End(bool arrive)
	{
		// Set first so no later Update repeats the flight or the hits.
		m_IsEnd = true;
		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		if (arrive)
		{
			SAObjectEffect.Create(m_strDestinationEffect, tmCache, false, false);
			if (false == isSearch)
			{
				// Damage and heal go to the same list, and each Apply call skips zero amounts.
				List<S_Index> listIndex = m_stBullet.searchIndex;
				if (null == listIndex)
				{
					listIndex = new List<S_Index>();
					GList<SAObject> list = _Search(tmCache.position);
					for (int i = 0; i < list.Count; ++i)
					{
						listIndex.Add(new S_Index(list[i].type, list[i].index));
					}
				}
				SAObjectSkill.ApplyDamage(listIndex, m_stBullet.sendType, m_stBullet.senderIndex, m_stBullet.charID, m_stBullet.skillID, m_stBullet.buffID, m_stBullet.costumeBuffID, m_stBullet.damage, m_stBullet.seq, timestamp);
				SAObjectSkill.ApplyHeal(listIndex, m_stBullet.sendType, m_stBullet.senderIndex, m_stBullet.charID, m_stBullet.skillID, m_stBullet.heal, m_stBullet.seq, timestamp);
			}
		}

		// 탑승자 내려주기
		if (null != objRiderPlayer)
		{
			SAObjectPlayer objPlayer = objRiderPlayer;
			Vector3 vPos = tmCache.position;
			// The rider is put down at ground height (y 0) under the play manager, and its network
			// sync is snapped there so it does not move back toward an old position.
			vPos.y = 0f;
			objPlayer.tmCache.parent = GSingletonMono<SAPlayManager>.Inst.tmCache;
			objPlayer.tmCache.position = vPos;
			objPlayer.ride = false;
			objPlayer.cannonMotion = SAObjectPlayer.E_CANNON_MOTION.Total;
			if (null != objPlayer.objSync)
			{
				objPlayer.objSync.position = vPos;
				objPlayer.objSync.ResetPos();
				objPlayer.objSync.ResetTargetPos();
			}
			objRiderPlayer = null;
		}

		Destroy();
		// Destroy runs before the pool takes the object back.
		GSingletonMono<SAPlayManager>.Inst.pool.Remove(gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
	}
}

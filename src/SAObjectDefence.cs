/*
 * Runs a defence turret whose state is pushed in through SetState and whose head is re-aimed by
 * SetAttack. SetAttack resolves the first searched target and clamps the aim point to attack
 * range. It then spawns a summon and either queues direct damage or queues one or more bullets.
 * Update hides the head renderer once the lowering animation ends in Hide or Destroy, and slerps
 * the head toward the aim point over moveDelay seconds. SetDamage uses the same two-pass shape as
 * the antenna, and on death the master client broadcasts a regeneration time.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SAObjectDefence : SAObject
{
	public enum E_STATE
	{
		Hide,
		Wake,
		Attack,
		Destroy,
		Total,
	}

	public const float moveDelay = 0.1f;
	public Transform tmHead = null;
	public Renderer rendererHead;

	float		m_fTime				= 0;
	Quaternion	m_qNow				= Quaternion.identity;
	Quaternion	m_qTarget			= Quaternion.identity;
	Vector3		m_vTargetPos		= Vector3.zero;
	E_STATE		m_eState			= E_STATE.Total;

	public SACSVIngameDefenceObject.S_Data csv { get; set; }
#region SAMapObjectDefence
	public SAMapObjectDefence mapObjDefence { get; set; }
#endregion
#region SAObject
	public override SAObject.E_OBJECT type								{ get{ return E_OBJECT.Defence; } }
	public override int id												{ get{ return csv.id.value; } }
	/// <summary>
	/// Setting the team also passes it on to the HP bar.
	/// </summary>
	public override PunTeams.Team team									{ get{ return base.team; } set{ base.team = value; uiHP.team = team; } }
	public override int maxHP											{ get{ return csv.hp.value + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncHP( team ); } }
	public override float size											{ get{ return csv.size.value; } }
#endregion
#region SAObjectDefence
	public Vector3 targetPos
	{
		set
		{
			// Changes under a squared distance of 0.001 are ignored so the rotation is not
			// restarted. Otherwise the point is pulled back to attack range: owner at the origin,
			// value (10,0,0) and range 6 give (6,0,0). The current head rotation becomes the slerp
			// start and the timer resets.
			if( 0.001f <= ( m_vTargetPos - value ).sqrMagnitude )
			{
				Vector3 vOwnerPos = tmCache.position;
				Vector3	vToPos = value - vOwnerPos;
				float	fDistance = vToPos.magnitude;
				fDistance = Mathf.Min( fDistance, csv.attackDistance.value );

				m_fTime			= 0.0f;
				m_vTargetPos	= vOwnerPos + vToPos.normalized * fDistance;
				m_qNow			= tmHead.rotation;
			}
		}
	}

	public bool isAniAttack
	{
		get
		{
			AnimatorStateInfo csInfo = animator.GetCurrentAnimatorStateInfo( 0 );
			// True only while an Attack-tagged state is still within its first play-through.
			if( csInfo.IsTag( "Attack" ) && 1.0f > csInfo.normalizedTime )
			{
				return true;
			}
			return false;
		}
	}
#endregion

	public override void Awake()
	{
		base.Awake();

		GLayer.SetLayer(gameObject, SAObject.layerMask[ 12 ]);

		navMeshObstacle.enabled = true;

		m_vUIHPPos = SAConfig.UI_DEFENCE_NAME_POS;
	}
	public override void Update()
	{
		base.Update();

		AnimatorStateInfo csInfo = animator.GetCurrentAnimatorStateInfo( 0 );
		switch( m_eState )
		{
		case E_STATE.Hide		:
			// Hide and Destroy both turn the head off once an Off-tagged clip has finished or a
			// Ready-tagged state is playing.
			if( ( csInfo.IsTag( "Off" ) && 1.0f <= csInfo.normalizedTime ) ||
				csInfo.IsTag( "Ready" ) )
			{
				rendererHead.enabled = false;
			}
			break;
		case E_STATE.Wake		: break;
		case E_STATE.Attack		: break;
		case E_STATE.Destroy	:
			if( ( csInfo.IsTag( "Off" ) && 1.0f <= csInfo.normalizedTime ) ||
				csInfo.IsTag( "Ready" ) )
			{
				rendererHead.enabled = false;
			}
			break;
		}

		// rotate
		if( 0 < hp && m_fTime < moveDelay )
		{
			// Rotation stops at zero hp and after moveDelay seconds; at 0.05 s the head is halfway
			// between start and target.
			m_fTime += GDateTime.smoothDeltaTime;

			Vector3	vToPos = m_vTargetPos - tmCache.position;
			if( 0.001f <= vToPos.sqrMagnitude )
			{
				Vector3 vEuler = Quaternion.LookRotation( ( m_vTargetPos - tmCache.position ).normalized, Vector3.up ).eulerAngles;
				// The 90 degree yaw offset makes the head's right axis, not its forward axis, face
				// the target, matching the default aim along tmHead.right in SetAttack.
				vEuler.y -= 90;
				m_qTarget = Quaternion.Euler( vEuler );

				float fRate = Mathf.Clamp01( m_fTime / ( moveDelay ) );
				tmHead.rotation = Quaternion.Slerp( m_qNow, m_qTarget, fRate );
			}
		}
	}
	public override void OnEnable()
	{
		base.OnEnable();

		// The head stays hidden until SetState(Wake) turns it on.
		rendererHead.enabled = false;
	}
#region SoldierObject
	public override void SetHeal( SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp ) { }
	public override bool SetDamage(
		SAObject.E_OBJECT sendType, int sendIndex,
		int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq,
		bool sendRPC, int timestamp, bool Invincibility, int shieldResult )
	{
		int nDamage			= Mathf.CeilToInt( (float)( damage ) * ( 1.0f + buff.status.damageRate.value ) );

		SABuff cBuffShieldStatus = buff.Find( SACSVBuff.E_TYPE.Shield );
		int nResultDamage	= nDamage;
		// The sendRPC pass computes invincibility and shield absorption, forwards them with the
		// raw damage and applies nothing; unlike the antenna there is no global invincibility
		// switch.
		if( sendRPC )
		{
			if( false == ( Invincibility = buff.Has( SACSVBuff.E_TYPE.Invincibility ) ) && null != cBuffShieldStatus && cBuffShieldStatus.UpdateValue( out nResultDamage, nDamage ) )
			{
				shieldResult = nDamage - nResultDamage;
			}

			SAObjectPlayer objPlayer = _GetSenderPlayer( sendType, sendIndex );
			if( null != objPlayer )
			{
				objPlayer.SendDamageObject( sendType, sendIndex, type, index, charID, skillID, buffID, costumeBuffID, damage, seq, Invincibility, shieldResult );
			}
			return false;
		}

		if( 0 != buffID ) { buff.Add( buffID ); }
		if( 0 != costumeBuffID ) { buff.Add( costumeBuffID ); }

		if( Invincibility )
		{
			SAUIPlayDamage.Create( tmCache, Localization.Get( "TEXT_INGAME_DAMAGE_TEXT_NO_DAMAGE" ) );
			return false;
		}
		if( 0 < shieldResult )
		{
			// Applies the forwarded absorbed amount to both the damage and the shield buff.
			nResultDamage -= shieldResult;
			if( null != cBuffShieldStatus ) { cBuffShieldStatus.UpdateValue( shieldResult ); }
			SAUIPlayDamage.Create( tmCache, Localization.Get( "TEXT_INGAME_DAMAGE_TEXT_SHIELD" ) );
		}

		if( base.SetDamage( sendType, sendIndex, charID, skillID, buffID, costumeBuffID, nResultDamage, seq, sendRPC, timestamp, Invincibility, shieldResult ) )
		{
			// A turret already at zero hp ignores further hits.
			if( 0 == hp ) { return false; }

			hp -= nResultDamage;

			if( 0 >= hp )
			{
				if( GSingletonPun<GPhotonManager>.Inst.isMasterClient )
				{
					// Only the master announces the respawn time, now plus regenTime in
					// milliseconds: regenTime 30 gives 30000 ms ahead.
					GSingletonMono<SAPlayManager>.Inst.myPlayer.SendDefenceDestroy( index, GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt( csv.regenTime.value * 1000 ) );
				}

				GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint( sendIndex, 10 );
				GSingletonMono<GUIManager>.Inst.Get< SAUIPlayMessageKill >().Defence( sendIndex, index );
				hp = 0;

				// 파괴 사운드
				if( null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex )
				{
					SACSVCharacterVoice.S_Data	csvCharacterVoice	= GSingleton<SACSVManager>.Inst.characterVoice.GetData( charID );
					if( 0 < csvCharacterVoice.destroyObject.Length )
					{
						int nIndex	= UnityEngine.Random.Range( 0, csvCharacterVoice.destroyObject.Length );
						GSingletonMono<GSoundManager>.Inst.Add(
							csvCharacterVoice.destroyObject[ nIndex ].value,
							false,
							GSingletonMono<SAPlayManager>.Inst.myPlayer.tmCache );
					}
				}
			}

			return true;
		}
		return false;
	}
	public void SetAttack( int damage, string jsonSearchIndex, int timestamp )
	{
		Vector3 vTargetPos = Vector3.zero;

		// The JSON holds the searched target indices; only the first is aimed at, while the full
		// list goes to damage and bullets.
		List< S_Index > cIndexs = JsonConvert.DeserializeObject< List< S_Index > >( jsonSearchIndex );
		// Without a target, it aims attackDistance along the head's right axis from the first
		// attack point.
		vTargetPos = tmAttackPos[ 0 ].position + tmHead.right * csv.attackDistance.value;
		if( null != cIndexs && 0 < cIndexs.Count )
		{
			SAObject objTarget = GetIndexTarget( cIndexs[ 0 ] );
			if( null != objTarget )
			{
				SACSVBullet.S_Data	csvBullet	= GSingleton< SACSVManager >.Inst.bullet.GetData( csv.bulletID.value );
				// Arcing bullets, with maxHeight above zero, land on the target's root position;
				// flat ones land on its hit point.
				if( 0.0f < csvBullet.maxHeight.value )
				{
					vTargetPos = objTarget.tmCache.position;
				}
				else
				{
					vTargetPos = objTarget.tmHitPos.position;
				}
			}
		}

		// The setter clamps to attack range, so the summon, the direction and the bullets below
		// use m_vTargetPos rather than vTargetPos.
		targetPos = vTargetPos;

		Vector3 vFirePos = tmAttackPos[ 0 ].position;
		Vector3 vDir = ( m_vTargetPos - vFirePos ).normalized;

		GSingletonMono<GSoundManager>.Inst.Add( csv.attackSound.value, false, tmCache, true );

		if( 0 != csv.summonID.value )
		{
			GSingletonMono<SAPlayManager>.Inst.summon.Add( type, index, csv.summonID.value, m_vTargetPos, tmCache.rotation, 0, 0, csv.summonDamage.value );
		}

		// 스킬탄이 아니면
		if( 0 == csv.bulletID.value )
		{
			if( 0 < damage )
			{
				// Without a bullet, damage is queued straight onto the searched targets, and zero
				// damage queues nothing.
				skill.AddQueueDamage( 0, damage, 0, 0, cIndexs, type, index, 0, 0, 0, 0, timestamp );
			}
		}
		else
		{
			SACSVBullet.S_Data		csvBullet	= GSingleton< SACSVManager >.Inst.bullet.GetData( csv.bulletID.value );
			float		fDistance					= csv.attackDistance.value;
			int			nDelay						= 0;
			// At least one bullet is fired, and each later one is delayed by continuousAttackDelay
			// in ms, so 3 shots at 0.2 get delays 0, 200 and 400.
			int			nCount						= Mathf.Max( 1, csvBullet.continuousAttackCount.value );

			bool bSearchType = false;
			SACSVBullet.GetSearchType( csv.bulletID.value, out bSearchType );

			for( int d=0; d<nCount; d++ )
			{
				// Bullet damage and summon damage both get the team's defence attack bonus.
				skill.AddQueueBullet(
					nDelay, csv.bulletID.value, vFirePos, vDir, fDistance, m_vTargetPos, index, E_OBJECT.Defence,
					damage + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncAttack( team ),
					csv.summonDamage.value + GSingletonMono<SAPlayManager>.Inst.GetDefenceIncAttack( team ), 0, 0, cIndexs, bSearchType,
					0, 0, 0, SACSVSkill.E_TARGET.Enemy, 0, team, timestamp, tmCache.position, SAObject.layerMask[ 1 ] );

				nDelay += Mathf.CeilToInt( csvBullet.continuousAttackDelay.value * 1000 );
			}
		}
	}
	public void SetState( E_STATE state, bool playSound )
	{
		// m_eState decides what Update does with the head renderer.
		m_eState = state;
		switch( state )
		{
		case E_STATE.Hide		:
			animator.SetBool(	"Visible", false	);
			mapObjDefence.visibleObjDestroyed = false;
			break;
		case E_STATE.Wake		:
			animator.SetBool(	"Visible", true		);
			rendererHead.enabled	=	true;
			if( playSound ){ GSingletonMono<GSoundManager>.Inst.Add(    csv.wakeUpSound.value	, false, tmCache, true	); }
			mapObjDefence.visibleObjDestroyed = false;
			break;
		case E_STATE.Attack		:
			animator.SetTrigger(	"Attack"			);
			if( playSound ){ GSingletonMono<GSoundManager>.Inst.Add(    csv.attackSound.value	, false, tmCache, true	); }
			mapObjDefence.visibleObjDestroyed = false;
			break;
		case E_STATE.Destroy	:
			// Destroy drops the HP bar reference and marks the map object destroyed; playSound
			// false applies any state silently.
			uiHP = null;
			animator.SetBool(	"Visible", false	);
			if( playSound ){ GSingletonMono<GSoundManager>.Inst.Add(    csv.destroySound.value	, false, tmCache, true	); }
			mapObjDefence.visibleObjDestroyed = true;
			break;
		}
	}
#endregion
}

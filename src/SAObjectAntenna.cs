/*
 * Drives a team antenna that fades in after creation, adds score to its team every fixed period
 * while standing, and on destruction fades out and takes back score awarded past the destroy time.
 * Update runs the catch-up scoring loop and then steps a lazily built Respawn/Idle/Destroy state
 * machine. Its handlers move to Idle at full alpha and remove the map object at zero alpha. All
 * timestamps are compared with the room's network timestamp in milliseconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SAObjectAntenna : SAObject
{
	public enum E_STATE
	{
		Respawn,
		Idle ,
		Destroy,
		Total
	}

	GFSM<E_STATE>		m_fsm				= null;

	GCryptValue<int>	m_cvCreateTimestamp;
	GCryptValue<int>	m_cvDestroyTimestamp;
	GCryptValue<int>	m_cvUpdateTimestamp;

#region SAMapObjectAntenna
	public SAMapObjectAntenna mapObjAntenna { get;set; }
#endregion
#region SAObject
	public override SAObject.E_OBJECT type { get { return SAObject.E_OBJECT.Antenna; } }
	public override int maxHP { get { SACSVMap.S_Data data = GSingletonMono<SAPlayManager>.Inst.csvMap; return data.atennaHP.value + GSingletonMono<SAPlayManager>.Inst.GetAntennaIncHP( team ); } }
	public override float size { get{ return 2.0f; } }
#endregion
#region SAObjectAntenna
	public int updateTimestamp { get { return m_cvUpdateTimestamp.value; } set { m_cvUpdateTimestamp.value = value; } }

	public GFSM<E_STATE> fsm
	{
		get
		{
			if( null == m_fsm )
			{
				m_fsm = new GFSM<E_STATE>();
				m_fsm.AddState( this, E_STATE.Respawn	);
				m_fsm.AddState( this, E_STATE.Idle		);
				m_fsm.AddState( this, E_STATE.Destroy	);
			}
			return m_fsm;
		}
	}

	public E_STATE state { get { return fsm.state; } set { fsm.state = value; } }

	public int createTimestamp
	{
		get
		{
			return m_cvCreateTimestamp.value;
		}
		set
		{
			if( m_cvCreateTimestamp.value != value )
			{
				m_cvCreateTimestamp.value = value;

				if( 0 == value )
				{
					alpha = 1;
				}
				else
				{
					// A nonzero creation time starts the fade part way along a 300 ms window:
					// created 150 ms ago gives 150 / 1000 / 0.3 = 0.5, and 300 ms or older starts
					// fully opaque.
					float fAlpha = Mathf.Clamp01( ( GSingletonPun<GPhotonManager>.Inst.timeStamp - value ) / 1000.0f / 0.3f );
					alpha = fAlpha;
				}

				alphaTarget = 1;
			}
		}
	}
	public int destroyTimestamp
	{
		get
		{
			return m_cvDestroyTimestamp.value;
		}
		set
		{
			if( m_cvDestroyTimestamp.value != value )
			{
				m_cvDestroyTimestamp.value = value;

				// Destruction is scheduled 300 ms ahead, so the elapsed time is negative at first
				// and the clamp leaves alpha at 1 before it moves toward the zero target.
				float fAlpha = Mathf.Clamp01( ( GSingletonPun<GPhotonManager>.Inst.timeStamp - value ) / 1000.0f / 0.3f );
				alpha = 1.0f - fAlpha;
				alphaTarget = 0;
			}
		}
	}
#endregion

	public override void Awake()
	{
		base.Awake();

		GLayer.SetLayer(gameObject, SAObject.layerMask[ 12 ]);

		alphaSpeed = 1.0f / 0.30f;

		m_vUIHPPos = SAConfig.UI_ANTENNA_NAME_POS;
	}
	public override void OnEnable()
	{
		base.OnEnable();

		Update();
	}
	public override void Update()
	{
		base.Update();

		// 네트워크가 종료중인지
		if( false == GSingletonPun<GPhotonManager>.Inst.inRoom ) { return; }
		// A zero room timestamp or a zero createTimestamp means there is nothing to score yet.
		if( 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp ) { return; }
		if( 0 == createTimestamp ) { return; }

		if( GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaLike )
		{
			if( 0 == updateTimestamp )
			{
				updateTimestamp = createTimestamp;
			}

			int nTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
			int nScore = GSingletonMono<SAPlayManager>.Inst.GetScore( team );
			int nWaitTime = Mathf.CeilToInt( GSingletonMono<SAPlayManager>.Inst.csvMap.viewPeriod.value * 1000 );
			// Catches up every whole period that has elapsed: with a 5000 ms period,
			// updateTimestamp 1000 and now 12500, it awards twice and stops at 11000.
			while( updateTimestamp + nWaitTime < nTimestamp )
			{
				if( false == GSingletonPun<GPhotonManager>.Inst.inRoom )
				{
					break;
				}

				GSingletonMono<SAPlayManager>.Inst.UpdateScore( team, GSingletonMono<SAPlayManager>.Inst.csvMap.viewPoint.value );

				updateTimestamp += nWaitTime;
			}
		}

		fsm.Update();
	}
	/// <summary>
	/// Zeroing the timestamps makes Update skip scoring until the next creation, which then
	/// restarts the scoring clock from its own creation time.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();

		fsm.Reset();

		createTimestamp		= 0;
		destroyTimestamp	= 0;
		updateTimestamp		= 0;
	}
	public void SetDestroy()
	{
		// Only the master client schedules and broadcasts destruction; every client zeroes hp.
		if( GSingletonPun<GPhotonManager>.Inst.isMasterClient )
		{
			destroyTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt( 300.0f );
			state = E_STATE.Destroy;
			GSingletonMono<SAPlayManager>.Inst.myPlayer.SendDestroyAntenna( team, destroyTimestamp );
		}
		hp = 0;
	}
	void OnIdleEnter()
	{
		GSingletonMono<GSoundManager>.Inst.Add( GSingletonMono<SAPlayManager>.Inst.csvMap.antennaInstallSound.value, false, tmCache );
	}
	void OnRespawnUpdate()
	{
		if( Mathf.Approximately( alpha, 1 ) )
		{
			state = E_STATE.Idle;
		}

		mapObjAntenna.visibleObjDestroyed = false;
	}
	void OnDestroyEnter()
	{
		// 비파괴시 사망에 대한 점수 환원
		if( updateTimestamp > destroyTimestamp )
		{
			// Scoring can run past the destroy time, which lies 300 ms in the future. Each pass
			// removes one viewPoint award and steps back one period: update 22000, destroy 20000
			// and period 5000 refund once and leave 17000.
			int nWaitTime = Mathf.CeilToInt( GSingletonMono<SAPlayManager>.Inst.csvMap.viewPeriod.value * 1000 );
			while( updateTimestamp > destroyTimestamp )
			{
				if( false == GSingletonPun<GPhotonManager>.Inst.inRoom )
				{
					break;
				}

				GSingletonMono<SAPlayManager>.Inst.UpdateScore( team, -GSingletonMono<SAPlayManager>.Inst.csvMap.viewPoint.value );

				updateTimestamp -= nWaitTime;
			}
		}

		GSingletonMono<GSoundManager>.Inst.Add( GSingletonMono<SAPlayManager>.Inst.csvMap.antennaDestroySound.value, false, tmCache, true );

		mapObjAntenna.visibleObjDestroyed = true;
	}
	void OnDestroyUpdate()
	{
		if( Mathf.Approximately( alpha, 0 ) && null != mapObjAntenna )
		{
			mapObjAntenna.Remove();
		}
	}
#region SoldierObject
	public override void SetHeal( SAObject.E_OBJECT sendType, int sendIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, bool sendRPC, int timestamp ) { }
	public override bool SetDamage(
		SAObject.E_OBJECT sendType, int sendIndex,
		int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq,
		bool sendRPC, int timestamp, bool Invincibility, int shieldResult )
	{
		// Scaled by the damage-rate buff and rounded up: 100 with a 0.25 rate gives 125.
		int nDamage			= Mathf.CeilToInt( (float)( damage ) * ( 1.0f + buff.status.damageRate.value ) );

		SABuff cBuffShieldStatus = buff.Find( SACSVBuff.E_TYPE.Shield );
		int nResultDamage	= nDamage;
		// The sendRPC pass only decides invincibility and shield absorption, forwards the raw
		// damage and those results through the sender's player object, and returns false without
		// applying anything.
		if( sendRPC )
		{
			if( GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaInvincibility )
			{
				Invincibility = true;
			}
			else if( false == ( Invincibility = buff.Has( SACSVBuff.E_TYPE.Invincibility ) ) && null != cBuffShieldStatus && cBuffShieldStatus.UpdateValue( out nResultDamage, nDamage ) )
			{
				// Reached only when not invincible and the shield absorbed something; shieldResult
				// is the absorbed part, e.g. 125 in with 45 left gives 80.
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
			// The forwarded absorbed amount is taken off the damage and drained from the shield
			// buff.
			nResultDamage -= shieldResult;
			if( null != cBuffShieldStatus ) { cBuffShieldStatus.UpdateValue( shieldResult ); }
			SAUIPlayDamage.Create( tmCache, Localization.Get( "TEXT_INGAME_DAMAGE_TEXT_SHIELD" ) );
		}

		if( base.SetDamage( sendType, sendIndex, charID, skillID, buffID, costumeBuffID, nResultDamage, seq, sendRPC, timestamp, Invincibility, shieldResult ) )
		{
			// An antenna already at zero hp takes no further damage, so the kill is not repeated.
			if( 0 == hp ) { return false; }

			hp -= nResultDamage;

			if( 0 >= hp )
			{
				if( GSingletonPun<GPhotonManager>.Inst.isMasterClient )
				{
					destroyTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + Mathf.CeilToInt( 300.0f );
					state = E_STATE.Destroy;
					GSingletonMono<SAPlayManager>.Inst.myPlayer.SendDestroyAntenna( team, destroyTimestamp );
				}
				hp = 0;

				// 파괴 사운드
				if( E_OBJECT.Player == sendType && null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.index == sendIndex && 0 != charID )
				{
					// The voice plays only for the local player's killing blow with a character,
					// choosing a random destroy-object line.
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

				GSingletonMono<GUIManager>.Inst.Get< SAUIPlayMessageKill >().Antenna( sendIndex, index );
				// The attacker gets 10 like points for the kill.
				GSingletonMono<SAPlayManager>.Inst.UpdateLikePoint( sendIndex, 10 );
			}

			return true;
		}
		return false;
	}
#endregion
}

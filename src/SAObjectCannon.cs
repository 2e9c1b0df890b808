/*
 * Exposes a cannon's animator controls: the motion setter maps Ready, Fire and Default onto the
 * Ready bool and the Fire trigger, and isIdleState reports whether layer 0 is in a Default-tagged
 * state.
 */
using UnityEngine;

public class SAObjectCannon : SAObject
{
	public enum E_MOTION
	{
		Ready,
		Fire,
		Default,
		Total,
	}

#region SAObject
	public Transform tmReadyPos;
	public Transform tmFirePos;

	public GameObject goCap;
#endregion
#region SAObjectCannon
	public E_MOTION motion
	{
		set
		{
			// Without an animator, motion changes are ignored.
			if( null == animator ) { return; }

			switch( value )
			{
			case E_MOTION.Ready		: animator.SetBool( "Ready", true );		break;	// 준비중
			case E_MOTION.Fire		:
				animator.SetBool( "Ready", false );
				animator.SetTrigger( "Fire" );
				break;	// 발사
			case E_MOTION.Default	: animator.SetBool( "Ready", false ); break;		// 평소(Idle)
			}
		}
	}

	public bool visibleCap { set { goCap.SetActive( value ); } }

	public bool isIdleState
	{
		get
		{
			if( null != animator )
			{
				if( animator.GetCurrentAnimatorStateInfo(0).IsTag( "Default" ) )
				{
					return true;
				}
			}
			return false;
		}
	}
#endregion
}

/*
 * Draws a jagged, flickering bolt from this object through each point in target on two line
 * renderers. Every changeTime seconds the path is regenerated with random sideways offsets.
 * distanceRate grows by speed per second, so the drawn part reaches full length after 1/speed
 * seconds.
 */
using UnityEngine;

public class SAObjectEffectLightning : MonoBehaviour
{
	public	float		speed				= 1;
	public	float		width				= 1;
	public	float		step				= 1;
	public	float		changeTime			= 0.1f;
	public	float		decRate				= 0.5f;

	public	LineRenderer lineRendererBG		= null;
	public	LineRenderer lineRenderer		= null;
	public	Vector3[]	target				= null;
	[Range(0f,1f)]
	public	float		distanceRate		= 0;

	Transform				m_tmCache		= null;
	float					m_fDistance		= 0;
	float					m_fMaxDistance	= 0;
	float					m_fTime			= 0;
	GList<Vector3>			m_listSrcPos	= new GList<Vector3>();
	GList<Vector3>			m_listPos		= new GList<Vector3>();

	public Transform tmCache { get{ if( null == m_tmCache ){ m_tmCache = this.transform; } return m_tmCache; } }

	void OnEnable()
	{
		distanceRate = 0;

		if( null != lineRendererBG ) { lineRendererBG.positionCount = 0; }
		if( null != lineRenderer ) { lineRenderer.positionCount = 0; }
	}

	void Update()
	{
		// A zero step would never advance the sampling loop below.
		if( Mathf.Approximately( step, 0 ) ) { return; }

		float oldDistanceRate = distanceRate;
		distanceRate += speed * GDateTime.smoothDeltaTime;
		distanceRate = Mathf.Min( 1, distanceRate );

		if( changeTime > m_fTime )
		{
			m_fTime += GDateTime.smoothDeltaTime;
		}
		else
		{
			Vector3 vOldPos = tmCache.position;

			m_fMaxDistance = 0;
			m_listSrcPos.Clear();
			m_listSrcPos.Add( vOldPos );
			for( int t=0; t<target.Length; t++ )
			{
				Vector3 vPos			= target[t] - vOldPos;
				Vector3 vDir			= vPos.normalized;
				Vector3 vAngleDir		= GMath.GetAnglePos( vDir, 90, 1 );
				float	fDistance		= vPos.magnitude;
				float	fValue			= 0;
				for( float d=0; d<fDistance; )
				{
					d += step;
					float fRate = d / fDistance;
					fRate = Mathf.Clamp01( fRate );
					// Tapers the offset at both ends of each segment: with decRate 0.25, a point
					// 10% along gets 0.4, the middle gets 1, and a point 90% along gets 0.4.
					if( decRate > fRate )
					{
						fRate = fRate / decRate;
					}
					else if( 1 - decRate < fRate )
					{
						fRate = ( 1 - fRate ) / decRate;
					}
					else { fRate = 1; }

					// Offsets accumulate as a random walk, so neighbouring points stay related
					// instead of jumping independently.
					fValue += Random.Range( -width, width );
					// Min keeps the final, overshooting sample on the segment's end point.
					m_listSrcPos.Add( vOldPos + vDir * Mathf.Min( d, fDistance ) + fValue * fRate * vAngleDir );

					if( 2 <= m_listSrcPos.Count )
					{
						int i = m_listSrcPos.Count - 2;
						m_fMaxDistance += ( m_listSrcPos[i+1] - m_listSrcPos[i] ).magnitude;
					}
				}

				vOldPos = target[t];
			}

			m_fTime = 0;
		}

		if( !Mathf.Approximately( oldDistanceRate, distanceRate ) || Mathf.Approximately( m_fTime, 0 ) )
		{
			m_fDistance = 0;
			m_listPos.Clear();
			for( int i=0, imax=m_listSrcPos.Count; i<imax; i++ )
			{
				if( 0 < i )
				{
					float fLen = ( m_listSrcPos[i] - m_listSrcPos[i-1] ).magnitude;
					m_fDistance += fLen;

					// Keeps points while their cumulative length fraction stays within
					// distanceRate: a total of 10 with rate 0.5 stops after 5 units.
					if( distanceRate < m_fDistance / m_fMaxDistance )
					{
						break;
					}
				}

				m_listPos.Add( m_listSrcPos[i] );
			}

			lineRendererBG.positionCount = m_listPos.Count;
			lineRenderer.positionCount = m_listPos.Count;
			if( 0 < m_listSrcPos.Count )
			{
				Vector3[] aPos = m_listSrcPos.ToArray();
				lineRendererBG.SetPositions( aPos );
				lineRenderer.SetPositions( aPos );
			}
		}
	}
}

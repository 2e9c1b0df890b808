using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// The game's clock. Now is the last server time received plus the time since, on a monotonic
/// clock, so changing the device's clock does not move it; before any server time it is the
/// device's time. While enabled, it compares the engine's clock with the system clock and calls
/// callbackSpeedHack when the engine runs clearly faster (a speed hack).
/// </summary>
public class GDateTime : GSingletonMono<GDateTime>
{
	private const float SPEED_HACK_CHECK_TIME = 5f;
	private const float SPEED_HACK_RATE = 1.5f;

	private static DateTime g_dtServer;
	private static Stopwatch g_swServer = new Stopwatch();
	private static bool g_IsRecvServerTime = false;

	public static Action callbackResume = null;

	private Action m_callbackSpeedHack = null;
	private float m_fCheckBeginRealtime = -1f;
	private DateTime m_dtCheckBegin;

	public static DateTime Now
	{
		get
		{
			if (!g_IsRecvServerTime)
				return DateTime.Now;
			return g_dtServer + g_swServer.Elapsed;
		}
	}

	public static DateTime ServerTime
	{
		set
		{
			g_dtServer = value;
			g_swServer.Restart();
			g_IsRecvServerTime = true;
		}
	}

	public static bool recvServerTime
	{
		get { return g_IsRecvServerTime; }
		set { g_IsRecvServerTime = value; }
	}

	public static float deltaTime
	{
		get { return Time.deltaTime; }
	}

	public static float smoothDeltaTime
	{
		get { return Time.smoothDeltaTime; }
	}

	public static float unscaledDeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}

	public Action callbackSpeedHack
	{
		set { m_callbackSpeedHack = value; }
	}

	public static bool IsDateTimeIn(DateTime dt, DateTime dtBegin, DateTime dtEnd)
	{
		return dtBegin <= dt && dt < dtEnd;
	}

	void OnEnable()
	{
		m_fCheckBeginRealtime = -1f;
	}

	void Update()
	{
		float fRealtime = Time.realtimeSinceStartup;
		DateTime dtNow = DateTime.UtcNow;
		if (0f > m_fCheckBeginRealtime)
		{
			m_fCheckBeginRealtime = fRealtime;
			m_dtCheckBegin = dtNow;
			return;
		}

		float fEngine = fRealtime - m_fCheckBeginRealtime;
		if (SPEED_HACK_CHECK_TIME > fEngine)
			return;

		double dSystem = (dtNow - m_dtCheckBegin).TotalSeconds;
		m_fCheckBeginRealtime = fRealtime;
		m_dtCheckBegin = dtNow;

		// A system clock set back gives no reference for this period.
		if (0 < dSystem && fEngine > dSystem * SPEED_HACK_RATE && null != m_callbackSpeedHack)
			m_callbackSpeedHack();
	}

	void OnApplicationPause(bool IsPause)
	{
		m_fCheckBeginRealtime = -1f;
		if (!IsPause && null != callbackResume)
			callbackResume();
	}
}

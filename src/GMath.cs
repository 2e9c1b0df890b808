using UnityEngine;

public static class GMath
{
	/// <summary>
	/// a - b flattened onto the XZ plane.
	/// </summary>
	public static Vector3 GetDistanceXZ(Vector3 a, Vector3 b)
	{
		Vector3 v = a - b;
		v.y = 0f;
		return v;
	}

	/// <summary>
	/// dir turned by fAngle degrees about the up axis, scaled by fDistance.
	/// </summary>
	public static Vector3 GetAnglePos(Vector3 dir, float fAngle, float fDistance)
	{
		return Quaternion.AngleAxis(fAngle, Vector3.up) * dir * fDistance;
	}

	/// <summary>
	/// Seconds a throw along up with speed fPower under gravity fGravity takes to come back down to
	/// fHeight (measured from the start); a height above the top of the arc gives the time to the top.
	/// </summary>
	public static float GetJumpPosTime(Vector3 up, float fHeight, float fGravity, float fPower)
	{
		float fRoot = fPower * fPower - 2f * fGravity * fHeight;
		if (0f > fRoot)
			fRoot = 0f;
		return (fPower + Mathf.Sqrt(fRoot)) / fGravity;
	}

	/// <summary>
	/// One step of a throw: pos moves along up by the speed fPower, then fPower loses
	/// fGravity * fWeight per second.
	/// </summary>
	public static Vector3 GetJumpPos(Vector3 pos, Vector3 up, float fDeltaTime, float fGravity, ref float fPower, float fWeight)
	{
		pos += up * (fPower * fDeltaTime);
		fPower -= fGravity * fWeight * fDeltaTime;
		return pos;
	}

	/// <summary>
	/// dir with its part into the surface removed, so it slides along the surface.
	/// </summary>
	public static Vector3 GetSlidingVector(Vector3 dir, Vector3 normal, bool IsNormalize)
	{
		Vector3 v = dir - normal * Vector3.Dot(dir, normal);
		return IsNormalize ? v.normalized : v;
	}

	/// <summary>
	/// fWidth by fHeight scaled so that its longer side is fMaxSize.
	/// </summary>
	public static Vector2 GetFixedSizeRate(float fWidth, float fHeight, float fMaxSize)
	{
		float fRate = fMaxSize / Mathf.Max(fWidth, fHeight);
		return new Vector2(fWidth * fRate, fHeight * fRate);
	}
}

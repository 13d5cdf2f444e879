using UnityEngine;

public static class MathUtils
{
	/// <summary>
	/// True if the circle (center, radius) touches the segment: the segment's closest point to the
	/// center is at most radius away.
	/// </summary>
	public static bool CheckIntersection(Line2D segment, Vector2 center, float radius)
	{
		Vector2 seg = segment.p1 - segment.p0;
		float lengthSqr = seg.sqrMagnitude;
		float t = 0.0f;
		if (lengthSqr > 0.0f)
		{
			t = Mathf.Clamp01(Vector2.Dot(center - segment.p0, seg) / lengthSqr);
		}
		Vector2 closest = segment.p0 + t * seg;
		return (center - closest).sqrMagnitude <= radius * radius;
	}

	/// <summary>
	/// Wraps an angle in radians into (-PI, PI].
	/// </summary>
	public static float NormalizeAngle(float angleRads)
	{
		return WrapAngle(angleRads, Mathf.PI);
	}

	/// <summary>
	/// Wraps each Euler angle (degrees) into (-180, 180].
	/// </summary>
	public static Vector3 NormalizeAnglesDegs(Vector3 eulerDegs)
	{
		return new Vector3(WrapAngle(eulerDegs.x, 180.0f), WrapAngle(eulerDegs.y, 180.0f), WrapAngle(eulerDegs.z, 180.0f));
	}

	// Wraps angle into (-halfTurn, halfTurn].
	private static float WrapAngle(float angle, float halfTurn)
	{
		float fullTurn = 2.0f * halfTurn;
		float wrapped = angle % fullTurn;
		if (wrapped > halfTurn)
		{
			wrapped -= fullTurn;
		}
		else if (wrapped <= -halfTurn)
		{
			wrapped += fullTurn;
		}
		return wrapped;
	}
}

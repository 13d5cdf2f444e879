using UnityEngine;

public static class Utils
{
	private const float KmhPerMs = 3.6f;

	public static float KmhToMs(float kmh)
	{
		return kmh / KmhPerMs;
	}

	public static float MsToKmh(float ms)
	{
		return ms * KmhPerMs;
	}

	/// <summary>
	/// First component of type T on go itself or, depth first, on its children; inactive objects
	/// are searched only when includeInactive is set.
	/// </summary>
	public static T GetComponentInChildren<T>(GameObject go, bool includeInactive) where T : Component
	{
		return go.GetComponentInChildren<T>(includeInactive);
	}

	/// <summary>
	/// Puts go and all its descendants, active or not, on the given layer.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layer)
	{
		Transform[] transforms = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; ++i)
		{
			transforms[i].gameObject.layer = layer;
		}
	}

	/// <summary>
	/// Draws a circle of the given radius around center, in the plane perpendicular to normal, as a
	/// loop of segments gizmo lines (in the current Gizmos.color).
	/// </summary>
	public static void DrawGizmosCircle(Vector3 center, Vector3 normal, float radius, int segments)
	{
		if (segments < 3)
		{
			segments = 3;
		}

		Vector3 n = normal.normalized;
		// Any vector not parallel to the normal gives the first axis of the circle's plane.
		Vector3 helper = Mathf.Abs(n.x) < 0.9f ? new Vector3(1.0f, 0.0f, 0.0f) : new Vector3(0.0f, 1.0f, 0.0f);
		Vector3 axisU = Vector3.Cross(n, helper).normalized;
		Vector3 axisV = Vector3.Cross(n, axisU);

		Vector3 prev = center + radius * axisU;
		for (int i = 1; i <= segments; ++i)
		{
			float angle = (2.0f * Mathf.PI * i) / segments;
			Vector3 next = center + radius * (Mathf.Cos(angle) * axisU + Mathf.Sin(angle) * axisV);
			Gizmos.DrawLine(prev, next);
			prev = next;
		}
	}
}

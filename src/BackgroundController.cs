using UnityEngine;

/// <summary>
/// The level has two depth planes: the foreground, around z = 0, and the background, behind it.
/// GameCamera splits its two layer cameras at world z = 30 (camera distance nearClip + 30 with the
/// camera at z = -50), so everything at z >= 30 is background. Objects on one plane only interact
/// with objects on the same plane; the physics queries look 25 units to either side of an
/// object's z, so the two plane depths are kept 50 apart.
/// </summary>
public static class BackgroundController
{
	private const float ForegroundDepth = 0.0f;
	private const float BackgroundDepth = 50.0f;
	private const float PlanesSplitDepth = 30.0f;

	public static bool IsBackground(Vector3 position)
	{
		return position.z >= PlanesSplitDepth;
	}

	public static bool IsBackground(Transform t)
	{
		return IsBackground(t.position);
	}

	public static bool OnSamePlane(Vector3 a, Vector3 b)
	{
		return IsBackground(a) == IsBackground(b);
	}

	public static bool OnSamePlane(Transform a, Transform b)
	{
		return OnSamePlane(a.position, b.position);
	}

	/// <summary>
	/// Puts t at the depth of the plane refPos is on (its x and y stay).
	/// </summary>
	public static void MoveToSamePlane(Transform t, Vector3 refPos)
	{
		Vector3 pos = t.position;
		pos.z = IsBackground(refPos) ? BackgroundDepth : ForegroundDepth;
		t.position = pos;
	}

	public static void MoveToSamePlane(Transform t, Transform reference)
	{
		MoveToSamePlane(t, reference.position);
	}
}

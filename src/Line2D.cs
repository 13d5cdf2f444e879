using UnityEngine;

/// <summary>
/// A 2D line segment from p0 to p1.
/// </summary>
public struct Line2D
{
	public Vector2 p0;
	public Vector2 p1;

	public Line2D(Vector2 p0, Vector2 p1)
	{
		this.p0 = p0;
		this.p1 = p1;
	}
}

using UnityEngine;

/// <summary>
/// Easing curves: each maps t in [0, 1] to an eased value that starts at 0 and ends at 1.
/// </summary>
public static class BasicInterpolation
{
	// Overshoot of the BackOut curve (the usual "back" easing constant, about 10% past the end).
	private const float BackOvershoot = 1.70158f;

	public static float Interpolate(InterpolationType type, float t)
	{
		switch (type)
		{
			case InterpolationType.Quadratic:
				return Quadratic(t);
			case InterpolationType.Quadratic2:
				return QuadraticOut(t);
			case InterpolationType.BackOut:
				return BackOut(t);
			case InterpolationType.Linear:
			default:
				return t;
		}
	}

	/// <summary>
	/// Accelerating curve: t squared.
	/// </summary>
	public static float Quadratic(float t)
	{
		return t * t;
	}

	/// <summary>
	/// Smooth sine ease in and out: sin^2(t * PI / 2), flat at both ends.
	/// </summary>
	public static float Sine2(float t)
	{
		float s = Mathf.Sin(0.5f * Mathf.PI * t);
		return s * s;
	}

	// Decelerating quadratic (the mirror of Quadratic): fast start, gentle arrival.
	private static float QuadraticOut(float t)
	{
		return t * (2.0f - t);
	}

	// Goes past 1 before the end and settles back on 1.
	private static float BackOut(float t)
	{
		float u = t - 1.0f;
		return u * u * ((BackOvershoot + 1.0f) * u + BackOvershoot) + 1.0f;
	}
}

using UnityEngine;

/// <summary>
/// Moves a Vector3 from one value to another over a duration, with an easing curve (linear by
/// default).
/// </summary>
public class TimedVector3Interpolator : TimedInterpolator
{
	private Vector3 from;
	private Vector3 to;

	public TimedVector3Interpolator() : base(InterpolationType.Linear)
	{
	}

	public TimedVector3Interpolator(InterpolationType type) : base(type)
	{
	}

	public void Init(Vector3 from, Vector3 to, float duration)
	{
		this.from = from;
		this.to = to;
		Start(duration);
	}

	/// <summary>
	/// Advances by dt and returns the current value; returns exactly the target at the end.
	/// </summary>
	public Vector3 Update(float dt)
	{
		float t = Advance(dt);
		return Finished ? to : from + t * (to - from);
	}
}

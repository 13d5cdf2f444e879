/// <summary>
/// Moves a float from one value to another over a duration, with an easing curve.
/// </summary>
public class TimedFloatInterpolator : TimedInterpolator
{
	private float from;
	private float to;

	public TimedFloatInterpolator(InterpolationType type) : base(type)
	{
	}

	public void Init(float from, float to, float duration)
	{
		this.from = from;
		this.to = to;
		Start(duration);
	}

	/// <summary>
	/// Advances by dt and returns the current value; returns exactly the target at the end.
	/// </summary>
	public float Update(float dt)
	{
		float t = Advance(dt);
		return Finished ? to : from + (to - from) * t;
	}
}

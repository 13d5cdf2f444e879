/// <summary>
/// Common part of the timed interpolators: runs an eased 0..1 parameter over a duration.
/// Inactive (Finished) until Init, and again once the duration has elapsed.
/// </summary>
public abstract class TimedInterpolator
{
	protected InterpolationType type;
	private float time;
	private float duration;
	private bool active;

	protected TimedInterpolator(InterpolationType type)
	{
		this.type = type;
	}

	/// <summary>
	/// True between Init and the update that reaches the end.
	/// </summary>
	public bool Active
	{
		get { return active; }
	}

	/// <summary>
	/// True once the end has been reached (and before the first Init).
	/// </summary>
	public bool Finished
	{
		get { return !active; }
	}

	protected void Start(float duration)
	{
		this.duration = duration;
		time = 0.0f;
		active = true;
	}

	/// <summary>
	/// Advances the time by dt and returns the eased parameter; exactly 1 at and after the end.
	/// </summary>
	protected float Advance(float dt)
	{
		if (!active)
		{
			return 1.0f;
		}

		time += dt;
		if (time >= duration)
		{
			time = duration;
			active = false;
			return 1.0f;
		}
		return BasicInterpolation.Interpolate(type, time / duration);
	}
}

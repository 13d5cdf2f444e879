namespace Vehicle
{
/// <summary>
/// Source of a car's driving inputs (a player's device, the AI, ...). The car reads the values
/// each frame after calling UpdateInputs, or UpdateNotPlayingInputs while only revving is allowed.
/// </summary>
public abstract class BaseCarInputController
{
	protected float throttle;		// [0, 1]
	protected float brake;			// [0, 1]
	protected float steering;		// [-1, 1], positive to the right
	protected bool handBrake;
	protected bool triggerBoost;

	private InputType type;

	protected BaseCarInputController(InputType type)
	{
		this.type = type;
	}

	public float Throttle		{ get { return throttle; } }
	public float Brake			{ get { return brake; } }
	public float Steering		{ get { return steering; } }
	public bool HandBrake		{ get { return handBrake; } }
	public bool TriggerBoost	{ get { return triggerBoost; } }
	public InputType Type		{ get { return type; } }

	// Reads this frame's inputs.
	public abstract void UpdateInputs();

	// Subscribes (register true) or unsubscribes (false) the controller's input events.
	public abstract void RegisterCallbacks(bool register);

	// Before the race starts (e.g. during the countdown) only the throttle is read, to rev the engine.
	public virtual void UpdateNotPlayingInputs()
	{
		UpdateInputs();
		brake = 0.0f;
		steering = 0.0f;
		handBrake = false;
		triggerBoost = false;
	}

	// Inputs driven by a person on this machine: the keyboard and the four controllers.
	public static bool IsLocalPlayer(InputType inputType)
	{
		switch (inputType)
		{
		case InputType.Keyboard:
		case InputType.Controller1:
		case InputType.Controller2:
		case InputType.Controller3:
		case InputType.Controller4:
			return true;
		default:
			return false;
		}
	}
}
} // namespace Vehicle

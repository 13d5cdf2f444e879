/*
 * Turns per-frame gamepad state into BaseInputController's action fields. Update resets them,
 * fills inputs from Rewired player 0 or, for the cutscene controller type, from a callback that
 * supplies scripted inputs, then maps sticks and buttons to movement, aim, shot, jump, hook,
 * pause, boots and rope change.
 */
using UnityEngine;

public class InputController : BaseInputController
{
	protected UpdateInputsDelegate cutsceneCallback = null;
	protected Rewired.Player player = null;
	protected GamepadInputs inputs = new GamepadInputs();
    protected InputType inputType = InputType.Invalid;

    public InputController(InputType inputType)
    {
        this.inputType = inputType;
		if (Rewired.ReInput.players != null)
		{
			// Always player 0 whatever the input type; it stays null when Rewired players are
			// unavailable at construction.
			player = Rewired.ReInput.players.GetPlayer(0);
		}
    }

    public override InputType Type
    {
        get
        {
            return inputType;
        }
    }

	public UpdateInputsDelegate CutsceneCallback
	{
		get
		{
			return cutsceneCallback;
		}
		set
		{
			cutsceneCallback = value;
		}
	}

	public Rewired.Player RewiredPlayer
	{
		get
		{
			return player;
		}
	}

	public override void Update(float dt)
	{
		Reset();
		if (inputType != InputType.CutsceneController)
		{
			inputs.Update(player);
		}
		else
		{
			if (cutsceneCallback != null)
			{
				cutsceneCallback(inputs);
			}
			else
			{
				// The cutscene callback is not active right not. Let's keep the ControllerType and leave the rest at bay
				inputs.Update(inputType);
			}
		}
		movement = new Vector2(inputs.leftStickHorizontal, inputs.leftStickVertical);
		direction = new Vector2(inputs.rightStickHorizontal, inputs.rightStickVertical);
		// Holding B prepares a shot and releasing B fires it.
		prepareShot = inputs.bPressed;
		fireShot = inputs.bJustReleased;
		jump = inputs.aPressed;
		shootMagneticHook = inputs.xPressed;
        pause = inputs.startPressed;
		useBoots = inputs.yJustReleased;
		// Inverted vertical stick, so pushing up (positive) gives a negative rope change.
		ropeChange = -movement.y;
    }
}

/// <summary>
/// Overrides a character's gamepad inputs for duration seconds. StartAction installs OnUpdateInputs
/// as the input controller's cutscene callback. Update accumulates time until the duration is
/// reached. ActionEnded clears the callback so the real inputs return.
/// </summary>
public class ForceCharacterInputsAction : BaseCutsceneActionExecution
{
	private float timer = 0f;
	
	public ForceCharacterInputsAction()
	{
	}

	public override CutsceneActionType ActionType { get { return CutsceneActionType.PlayerForceInputs; } }
	
	public override void StartAction ()
	{
		base.StartAction();

		if(action.character == null)
		{
			// Setting timer to duration makes the first Update report finished, because no
			// override was installed.
			timer = action.duration;
			DebugUtils.Assert(false, "The character of this action is null. That's a big issue!");
			return;
		}

		InputController controller = action.character.Inputs;
		controller.CutsceneCallback = OnUpdateInputs;
	}

	public override void ActionEnded()
	{
		base.ActionEnded();

		// With no character StartAction set no override, so there is nothing to remove.
		if(action.character == null)
		{
			return;
		}
		InputController controller = action.character.Inputs;
		controller.CutsceneCallback = null;
	}

	public override bool Update (float dt)
	{
		timer += dt;
		// Example: duration 1.5 with frames of 0.5 returns true on the third Update.
		return timer >= action.duration;
	}

	private void OnUpdateInputs(GamepadInputs inputs)
	{
		// The incoming pressed states are saved first so the JustReleased flags can show a button
		// going from pressed to forced off.
		bool aPressed = inputs.aPressed;
		bool bPressed = inputs.bPressed;
		bool xPressed = inputs.xPressed;
		bool yPressed = inputs.yPressed;
		inputs.aPressed = action.jump;
		inputs.bPressed = action.shoot;
		inputs.xPressed = action.grapplingHook;
		inputs.yPressed = action.useBoots;
		// Start and back are forced off for as long as the override is installed.
		inputs.startPressed = false;
		inputs.backPressed = false;
		// Example: A held down by the player while jump is false gives aJustReleased true.
		inputs.aJustReleased = aPressed && !inputs.aPressed;
		inputs.bJustReleased = bPressed && !inputs.bPressed;
		inputs.xJustReleased = xPressed && !inputs.xPressed;
		inputs.yJustReleased = yPressed && !inputs.yPressed;
		// The left stick is set straight from movementDir, with no scaling or clamping.
		inputs.leftStickHorizontal = action.movementDir.x;
		inputs.leftStickVertical = action.movementDir.y;
	}
}

/*
 * Holds one snapshot of gamepad-style input and refreshes it on each Update call. The snapshot
 * covers four face buttons, start, back, two sticks and a trigger axis. Input comes either from
 * Unity's legacy Input (the keyboard or one of four joysticks) or from a Rewired player. Both
 * Update overloads save the previous face-button states, clear everything with Reset, read fresh
 * values, then set the just-released flags by comparing old states to new. Callers read the public
 * fields after Update.
 */
using UnityEngine;

public class GamepadInputs
{
	/// <summary>
	/// Magnitude threshold used by ApplyDeadZone; readings with an absolute value below it count as
	/// zero.
	/// </summary>
	public const float DeadZone = 0.2f;

	public bool aPressed = false;
	public bool bPressed = false;
	public bool xPressed = false;
	public bool yPressed = false;

	/// <summary>
	/// True only for the call in which the button went from held to not held; every Update
	/// recomputes it.
	/// </summary>
	public bool aJustReleased = false;
	public bool bJustReleased = false;
	public bool xJustReleased = false;
	public bool yJustReleased = false;

	public bool startPressed = false;
	public bool backPressed = false;

	public float leftStickHorizontal = 0.0f;
	public float leftStickVertical = 0.0f;
	public float rightStickHorizontal = 0.0f;
	public float rightStickVertical = 0.0f;
	/// <summary>
	/// Only the controller path sets this, so keyboard and Rewired updates leave it at zero after
	/// Reset.
	/// </summary>
	public float triggers = 0.0f;

	public GamepadInputs()
	{
		Reset();
	}

	public void Reset()
	{
		aPressed = false;
		bPressed = false;
		xPressed = false;
		yPressed = false;

		aJustReleased = false;
		bJustReleased = false;
		xJustReleased = false;
		yJustReleased = false;

		startPressed = false;
		backPressed = false;

		leftStickHorizontal = 0f;
		leftStickVertical = 0f;
		rightStickHorizontal = 0f;
		rightStickVertical = 0f;

		triggers = 0f;
	}

	public void Update(InputType inputType)
	{
		// Previous states must be copied before Reset clears them, otherwise the just-released
		// comparison would always see false.
		bool wasAPressed = aPressed;
		bool wasBPressed = bPressed;
		bool wasXPressed = xPressed;
		bool wasYPressed = yPressed;

		Reset();

		// An input type with no matching case leaves every field at its reset value.
		switch (inputType)
		{
			case InputType.Keyboard:
				UpdateKeyboard();
				break;

			case InputType.Controller1:
				UpdateController(0);
				break;

			case InputType.Controller2:
				UpdateController(1);
				break;

			case InputType.Controller3:
				UpdateController(2);
				break;

			case InputType.Controller4:
				UpdateController(3);
				break;
		}

		// Example: A held on the previous call and not now gives true; held on both calls, or on
		// neither, gives false.
		aJustReleased = wasAPressed && !aPressed;
		bJustReleased = wasBPressed && !bPressed;
		xJustReleased = wasXPressed && !xPressed;
		yJustReleased = wasYPressed && !yPressed;
	}

	public void Update(Rewired.Player player)
	{
		bool wasAPressed = aPressed;
		bool wasBPressed = bPressed;
		bool wasXPressed = xPressed;
		bool wasYPressed = yPressed;

		Reset();

		// These axis and action names must exist in the Rewired setup for the lookups to return
		// input.
		leftStickHorizontal = player.GetAxis("Move Horizontal");
		leftStickVertical = player.GetAxis("Move Vertical");

		rightStickHorizontal = player.GetAxis("Look Horizontal");
		rightStickVertical = player.GetAxis("Look Vertical");

		aPressed = player.GetButton("A Button");
		bPressed = player.GetButton("B Button");
		xPressed = player.GetButton("X Button");
		yPressed = player.GetButton("Y Button");

		startPressed = player.GetButton("Start Button");
		backPressed = player.GetButton("Back Button");

		aJustReleased = wasAPressed && !aPressed;
		bJustReleased = wasBPressed && !bPressed;
		xJustReleased = wasXPressed && !xPressed;
		yJustReleased = wasYPressed && !yPressed;
	}

	private void UpdateController(int index)
	{
		// Axis names are built 1-based, so index 0 reads axes such as LeftStickX1.
		string indexStr = (index + 1).ToString();

		leftStickHorizontal = Input.GetAxisRaw("LeftStickX" + indexStr);
		// Stick Y readings are negated, while the D-pad Y reading below is used as read.
		leftStickVertical = -Input.GetAxisRaw("LeftStickY" + indexStr);
		rightStickHorizontal = Input.GetAxisRaw("RightStickX" + indexStr);
		rightStickVertical = -Input.GetAxisRaw("RightStickY" + indexStr);

		float dPadX = Input.GetAxisRaw("DPadX" + indexStr);
		// A non-zero D-pad value replaces the stick value on that axis; for example, stick 0.4
		// with D-pad -1 gives -1.
		if (dPadX != 0f)
		{
			leftStickHorizontal = dPadX;
		}
		float dPadY = Input.GetAxisRaw("DPadY" + indexStr);
		if (dPadY != 0f)
		{
			leftStickVertical = dPadY;
		}

		triggers = Input.GetAxisRaw("Triggers" + indexStr);

		// The index picks which joystick's KeyCode set is polled, with the same button numbering
		// for all four joysticks.
		switch (index)
		{
			case 0:
				aPressed = Input.GetKey(KeyCode.Joystick1Button0);
				bPressed = Input.GetKey(KeyCode.Joystick1Button1);
				xPressed = Input.GetKey(KeyCode.Joystick1Button2);
				yPressed = Input.GetKey(KeyCode.Joystick1Button3);
				startPressed = Input.GetKey(KeyCode.Joystick1Button7);
				backPressed = Input.GetKey(KeyCode.Joystick1Button6);
				break;
			case 1:
				aPressed = Input.GetKey(KeyCode.Joystick2Button0);
				bPressed = Input.GetKey(KeyCode.Joystick2Button1);
				xPressed = Input.GetKey(KeyCode.Joystick2Button2);
				yPressed = Input.GetKey(KeyCode.Joystick2Button3);
				startPressed = Input.GetKey(KeyCode.Joystick2Button7);
				backPressed = Input.GetKey(KeyCode.Joystick2Button6);
				break;
			case 2:
				aPressed = Input.GetKey(KeyCode.Joystick3Button0);
				bPressed = Input.GetKey(KeyCode.Joystick3Button1);
				xPressed = Input.GetKey(KeyCode.Joystick3Button2);
				yPressed = Input.GetKey(KeyCode.Joystick3Button3);
				startPressed = Input.GetKey(KeyCode.Joystick3Button7);
				backPressed = Input.GetKey(KeyCode.Joystick3Button6);
				break;
			case 3:
				aPressed = Input.GetKey(KeyCode.Joystick4Button0);
				bPressed = Input.GetKey(KeyCode.Joystick4Button1);
				xPressed = Input.GetKey(KeyCode.Joystick4Button2);
				yPressed = Input.GetKey(KeyCode.Joystick4Button3);
				startPressed = Input.GetKey(KeyCode.Joystick4Button7);
				backPressed = Input.GetKey(KeyCode.Joystick4Button6);
				break;
			default:
				DebugUtils.Assert(false, "Invalid controller index!: " + index);
				break;
		}
	}

	private void UpdateKeyboard()
	{
		// Keyboard left stick
		leftStickVertical = 0f;
		// Opposite keys add +1 and -1, so holding up and down together yields 0.
		if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W))
		{
			leftStickVertical += 1f;
		}
		if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S))
		{
			leftStickVertical += -1f;
		}

		leftStickHorizontal = 0f;
		if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
		{
			leftStickHorizontal += -1f;
		}
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
		{
			leftStickHorizontal += 1f;
		}

		// Buttons
		aPressed = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		// For each button, either the left or the right variant of the key counts as a press.
		bPressed = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
		xPressed = Input.GetKey(KeyCode.Space);
		yPressed = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);

		startPressed = Input.GetKey(KeyCode.Return);
		backPressed = Input.GetKey(KeyCode.Escape);

		// The keyboard has no right-stick mapping, so the right stick stays centered.
		rightStickHorizontal = 0f;
		rightStickVertical = 0f;
	}

	private float ApplyDeadZone(float axisValue)
	{
		// Example: 0.15 returns 0, while -0.3 returns -0.3; exactly 0.2 is kept because the
		// comparison is strict.
		if (Mathf.Abs(axisValue) < DeadZone)
		{
			axisValue = 0f;
		}

		return axisValue;
	}
}

/// <summary>
/// Gamepad button shown in prompts. Count is last and means "no button".
/// </summary>
public enum GamepadButtonType
{
	A,
	B,
	X,
	Y,
	Start,
	Back,
	Count
}

/// <summary>
/// The input kinds the platform code compares a player's InputType with: Controller is the first
/// gamepad, the one a single local user plays with.
/// </summary>
public static class UserInputType
{
	public const InputType Controller = InputType.Controller1;
}

/// <summary>
/// A hook the player can hang from and swing on.
/// </summary>
public interface IGrapplingHook
{
	/// <summary>
	/// Lets go of the hook; instantRelease removes it at once instead of letting it retract.
	/// </summary>
	void ReleaseHook(bool instantRelease);

	/// <summary>
	/// Pulls the hook back in.
	/// </summary>
	void RewindHook();

	/// <summary>
	/// Input (-1..1) that lengthens or shortens the hook's cable.
	/// </summary>
	void SetSizeChangingInput(float input);
}

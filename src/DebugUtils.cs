/// <summary>
/// Debug checks that report through the log and never stop the game.
/// </summary>
public static class DebugUtils
{
	/// <summary>Logs an error when the condition is false; execution continues either way.</summary>
	public static void Assert(bool condition, string message)
	{
		if (!condition)
		{
			UnityEngine.Debug.LogError("Assertion failed: " + message);
		}
	}
}

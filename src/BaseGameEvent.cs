namespace Porting
{
	/// <summary>
	/// A gameplay event that adds itself to the user's stats (see GameEventsSystem).
	/// </summary>
	public abstract class BaseGameEvent
	{
		public abstract void UpdateUserStats(BaseUserStats userStats);
	}
}

namespace Porting
{
	/// <summary>
	/// Per-user gameplay counters. Dirty is set by every event that changes them and cleared when
	/// they are written to or read from the profile.
	/// </summary>
	public abstract class BaseUserStats
	{
		public bool Dirty { get; set; }
	}
}

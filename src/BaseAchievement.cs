namespace Porting
{
	/// <summary>
	/// One achievement (trophy). Subclasses say when it must unlock from the user's stats;
	/// this base keeps whether it has been unlocked and reports new unlocks to the platform.
	/// </summary>
	public abstract class BaseAchievement
	{
		private bool unlocked = false;

		/// <summary>
		/// True once the achievement has been earned. It never goes back to false.
		/// </summary>
		public bool Unlocked
		{
			get { return unlocked; }
		}

		public abstract int AchievementType { get; }
		public abstract string AchievementName { get; }
		public abstract string AchievementDesc { get; }
		public abstract string AchievementIconSprite { get; }
		public abstract int PSNAchievementId { get; }

		/// <summary>
		/// True when the stats reach this achievement's goal and it is not unlocked yet.
		/// </summary>
		public abstract bool MustUnlock(BaseUserStats userStats);

		/// <summary>
		/// Marks the achievement as earned. With notifyPlatform it is a new unlock and is reported to
		/// the platform (here: logged); without it the achievement is only marked, as when it is
		/// rebuilt from saved stats. Unlocking twice does nothing.
		/// </summary>
		public void UnlockAchievement(bool notifyPlatform)
		{
			if (unlocked)
			{
				return;
			}

			unlocked = true;
			if (notifyPlatform)
			{
				Logger.Log(LogChannels.GameLogic, "Achievement unlocked: " + AchievementName + " (type " + AchievementType + ")");
			}
		}
	}
}

namespace Porting
{
	/// <summary>
	/// Owns the achievement list of one user. The list is built once, when the manager is created,
	/// so a brand-new profile has it too; InitAchievements marks as unlocked every achievement the
	/// given stats have already earned.
	/// </summary>
	public abstract class BaseAchievementsManager
	{
		protected BaseAchievement[] achievements;

		protected BaseAchievementsManager()
		{
			// Field initializers of the subclass have already run here, so its per-event lists exist.
			// A brand-new profile (never deserialized) gets its achievements this way.
			CreateAchievements();
		}

		/// <summary>
		/// All achievements of this user, in creation order.
		/// </summary>
		public BaseAchievement[] Achievements
		{
			get { return achievements; }
		}

		/// <summary>
		/// Fills achievements. Each achievement registers itself with the subclass, so it must run once.
		/// </summary>
		public abstract void CreateAchievements();

		/// <summary>
		/// Called after the user's stats are loaded: silently unlocks what those stats have earned.
		/// </summary>
		public void InitAchievements(BaseUserStats stats)
		{
			for (int i = 0; i < achievements.Length; ++i)
			{
				BaseAchievement achievement = achievements[i];
				if (achievement != null && achievement.MustUnlock(stats))
				{
					achievement.UnlockAchievement(false);
				}
			}
		}
	}
}

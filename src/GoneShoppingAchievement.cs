/*
 * Unlocks on the first purchase of any item. It registers on the manager's item-purchased list and
 * reports a fixed id, name and description instead of a threshold.
 */
using UnityEngine;

public class GoneShoppingAchievement : Porting.BaseAchievement
{
	private AchievementsManager manager;

	public GoneShoppingAchievement(AchievementsManager manager)
    {
        this.manager = manager;

        manager.RegisterItemPurchasedAchievement(this);
	}

    public AchievementsManager Manager
    {
        get { return manager; }
    }

    public override int AchievementType
    {
        get { return (int)SpheroidsAchievement.GoneShopping; }
    }

    public override string AchievementName
    {
        get { return "Gone Shopping"; }
    }

    public override string AchievementDesc
    {
        get { return "Purchase at least 1 item in the store"; }
    }

    public override string AchievementIconSprite
    {
        get { return string.Empty; }
    }

	public override int PSNAchievementId 
	{
		get { return (int)SpheroidsAchievement.GoneShopping; }
	}

    /// <summary>
    /// A purchase total above zero is enough, so a single purchase unlocks it; returns false once
    /// Unlocked.
    /// </summary>
    public override bool MustUnlock(Porting.BaseUserStats userStats)
    {
        if (Unlocked)
        {
            return false;
        }

        UserStats stats = userStats as UserStats;
        return stats.TotalItemsPurchased > 0;
    }
}

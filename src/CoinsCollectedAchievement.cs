/*
 * Unlocks once the stats' coin total reaches a fixed threshold; the constructor registers it on
 * the manager's coin-collected list, so TriggerCoinCollectedEvent checks it.
 */
using UnityEngine;

public class CoinsCollectedAchievement : Porting.BaseAchievement
{
	private AchievementsManager manager;
	private int coinsToCollect;
	private SpheroidsAchievement type = SpheroidsAchievement.RichBoy;

	public CoinsCollectedAchievement(AchievementsManager manager, int coinsToCollect, SpheroidsAchievement type)
    {
        this.manager = manager;
        this.coinsToCollect = coinsToCollect;
		this.type = type;

		manager.RegisterCoinCollectedAchievement(this);
	}

    public AchievementsManager Manager
    {
        get { return manager; }
    }

    public override int AchievementType
    {
        get { return (int)type; }
    }

    public override string AchievementName
    {
        // Name and description share one text, e.g. "Collect 1000 Coins".
        get { return "Collect " + coinsToCollect.ToString() + " Coins"; }
    }

    public override string AchievementDesc
    {
        get { return "Collect " + coinsToCollect.ToString() + " Coins"; }
    }

    public override string AchievementIconSprite
    {
        get { return string.Empty; }
    }

	public override int PSNAchievementId 
	{
		get { return (int)type; }
	}

    /// <summary>
    /// Inclusive threshold: with coinsToCollect 500, a CoinsCollected value of 500 unlocks it, and
    /// an already unlocked achievement returns false.
    /// </summary>
    public override bool MustUnlock(Porting.BaseUserStats userStats)
    {
        if (Unlocked)
        { 
            return false;
        }

        UserStats stats = userStats as UserStats;
        return stats.CoinsCollected >= coinsToCollect;
	}
}

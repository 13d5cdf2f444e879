/*
 * Unlocks once the stats' destroyed-ball total reaches a fixed threshold; the constructor
 * registers it on the manager's ball-destroyed list, so TriggerBallDestroyedEvent checks it.
 */
using UnityEngine;

public class BallsDestroyedAchievement : Porting.BaseAchievement
{
	private AchievementsManager manager;
	private int ballsToDestroy;
	private SpheroidsAchievement type = SpheroidsAchievement.BallBuster;

	public BallsDestroyedAchievement(AchievementsManager manager, int ballsToDestroy, SpheroidsAchievement type)
    {
        this.manager = manager;
        this.ballsToDestroy = ballsToDestroy;
		this.type = type;

        manager.RegisterBallDestroyedAchievement(this);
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
        // Name and description are the same text built from the threshold, e.g. "Destroy 500
        // spheroids".
        get { return "Destroy " + ballsToDestroy.ToString() + " spheroids"; }
    }

    public override string AchievementDesc
    {
        get { return "Destroy " + ballsToDestroy.ToString() + " spheroids"; }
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
    /// The threshold is inclusive: with 100, a total of exactly 100 unlocks it, and once Unlocked
    /// it returns false.
    /// </summary>
    public override bool MustUnlock(Porting.BaseUserStats userStats)
    {
        if (Unlocked)
        { 
            return false;
        }

        UserStats stats = userStats as UserStats;
        return stats.TotalBallsDestroyed >= ballsToDestroy;
    }
}

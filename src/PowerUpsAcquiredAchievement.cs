/*
 * Unlocks once one specific power-up type has been acquired a given number of times. The
 * constructor registers it on the power-up list, and CreateAchievements builds one per tracked
 * type, each with its own achievement id.
 */
using UnityEngine;

public class PowerUpsAcquiredAchievement : Porting.BaseAchievement
{
	private AchievementsManager manager;
	private int powerUpsToAcquire;
	private PowerUpType powerUpType = PowerUpType.DestroyAllBalls;
	private SpheroidsAchievement type = SpheroidsAchievement.DemolitionMan;

	public PowerUpsAcquiredAchievement(AchievementsManager manager, int powerUpsToAcquire, PowerUpType powerUpType, SpheroidsAchievement type)
    {
        this.manager = manager;
        this.powerUpsToAcquire = powerUpsToAcquire;
        this.powerUpType = powerUpType;
		this.type = type;
        manager.RegisterPowerUpAcquiredAchievement(this);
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
        // Uses the enum name, e.g. "Acquire 25 power-ups of type StopTime", and the description
        // matches.
        get { return "Acquire " + powerUpsToAcquire.ToString() + " power-ups of type " + powerUpType.ToString(); }
    }

    public override string AchievementDesc
    {
        get { return "Acquire " + powerUpsToAcquire.ToString() + " power-ups of type " + powerUpType.ToString(); }
    }

    public override string AchievementIconSprite
    {
        get { return string.Empty; }
    }

	public override int PSNAchievementId 
	{
		get { return (int)type; }
	}

    public override bool MustUnlock(Porting.BaseUserStats userStats)
    {
        if (Unlocked)
        { 
            return false;
        }

        UserStats stats = userStats as UserStats;
        // Reads only this type's counter, inclusively, so pickups of StopTime do not count toward
        // DestroyAllBalls.
        return stats.powerUpsAcquired[(int)powerUpType] >= powerUpsToAcquire;
    }
}

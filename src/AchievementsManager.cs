/*
 * Builds the game's sixteen achievements and routes gameplay events to them. Each achievement's
 * constructor calls one of the Register methods, so filling the array in CreateAchievements also
 * fills the per-event lists. CreateAchievements must therefore run before any Trigger method, or
 * the lists are empty and nothing unlocks. Each Trigger method walks only the list for its event
 * and unlocks the entries whose MustUnlock reports true for the given stats, so those stats should
 * already include the event.
 */
using System.Collections.Generic;

public class AchievementsManager : Porting.BaseAchievementsManager
{
    /// <summary>
    /// Per-event lists filled by the achievements' constructors; the capacity of 16 only presizes
    /// them, and they grow if more register.
    /// </summary>
    private List<Porting.BaseAchievement> levelFinishedAchievements = new List<Porting.BaseAchievement>(16);
    private List<Porting.BaseAchievement> levelExitAchievements = new List<Porting.BaseAchievement>(16);
    private List<Porting.BaseAchievement> ballDestroyedAchievements = new List<Porting.BaseAchievement>(16);
    private List<Porting.BaseAchievement> itemPurchasedAchievements = new List<Porting.BaseAchievement>(16);
    private List<Porting.BaseAchievement> powerUpAcquiredAchievements = new List<Porting.BaseAchievement>(16);
    private List<Porting.BaseAchievement> coinCollectedAchievements = new List<Porting.BaseAchievement>(16);

    public override void CreateAchievements()
    {
        // Slots 0 to 7 cover chapters 1 to 8, and the rest pair a threshold with an achievement
        // id. For example, slot 9 unlocks at 500 destroyed balls, and slots 14 and 15 each unlock
        // at 25 pickups of one power-up type.
        achievements = new Porting.BaseAchievement[16];
        achievements[0] = new ChapterFinishedAchievement(this, 1);
        achievements[1] = new ChapterFinishedAchievement(this, 2);
        achievements[2] = new ChapterFinishedAchievement(this, 3);
        achievements[3] = new ChapterFinishedAchievement(this, 4);
        achievements[4] = new ChapterFinishedAchievement(this, 5);
        achievements[5] = new ChapterFinishedAchievement(this, 6);
        achievements[6] = new ChapterFinishedAchievement(this, 7);
        achievements[7] = new ChapterFinishedAchievement(this, 8);
        achievements[8] = new BallsDestroyedAchievement(this, 100, SpheroidsAchievement.BallBuster);
        achievements[9] = new BallsDestroyedAchievement(this, 500, SpheroidsAchievement.BallAnihilation);
        achievements[10] = new BallsDestroyedAchievement(this, 2500, SpheroidsAchievement.BallGenocide);
        achievements[11] = new CoinsCollectedAchievement(this, 500, SpheroidsAchievement.RichBoy);
        achievements[12] = new CoinsCollectedAchievement(this, 1000, SpheroidsAchievement.Millionaire);
        achievements[13] = new GoneShoppingAchievement(this);
        achievements[14] = new PowerUpsAcquiredAchievement(this, 25, PowerUpType.DestroyAllBalls, SpheroidsAchievement.DemolitionMan);
        achievements[15] = new PowerUpsAcquiredAchievement(this, 25, PowerUpType.StopTime, SpheroidsAchievement.ClockNotTicking);
    }

    /// <summary>
    /// Called from achievement constructors; list order is the order in which the matching trigger
    /// later checks them.
    /// </summary>
    public void RegisterLevelFinishedAchievement(Porting.BaseAchievement achievement)
    {
        levelFinishedAchievements.Add(achievement);
    }

    public void RegisterLevelExitAchievement(Porting.BaseAchievement achievement)
    {
        levelExitAchievements.Add(achievement);
    }

    public void RegisterBallDestroyedAchievement(Porting.BaseAchievement achievement)
    {
        ballDestroyedAchievements.Add(achievement);
    }

    public void RegisterItemPurchasedAchievement(Porting.BaseAchievement achievement)
    {
        itemPurchasedAchievements.Add(achievement);
    }

    public void RegisterPowerUpAcquiredAchievement(Porting.BaseAchievement achievement)
    {
        powerUpAcquiredAchievements.Add(achievement);
    }

    public void RegisterCoinCollectedAchievement(Porting.BaseAchievement achievement)
    {
        coinCollectedAchievements.Add(achievement);
    }

    /// <summary>
    /// The achievement classes built by CreateAchievements return false from MustUnlock once
    /// Unlocked, so an event repeated after unlocking does not unlock again. Every Trigger method
    /// below uses this same check-then-unlock loop over its own list.
    /// </summary>
    public void TriggerLevelFinishedEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in levelFinishedAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }

    public void TriggerLevelExitEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in levelExitAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }

    public void TriggerBallDestroyedEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in ballDestroyedAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }


    public void TriggerPowerUpAcquiredEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in powerUpAcquiredAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }

    public void TriggerItemPurchasedEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in itemPurchasedAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }

    /// <summary>
    /// Coin achievements compare against the stats' coin total, so with thresholds 500 and 1000 the
    /// 500th coin unlocks only the first.
    /// </summary>
    public void TriggerCoinCollectedEvent(Porting.BaseUserStats stats)
    {
        foreach (var achievement in coinCollectedAchievements)
        {
            if (achievement.MustUnlock(stats))
            {
                achievement.UnlockAchievement(true);
            }
        }
    }
}

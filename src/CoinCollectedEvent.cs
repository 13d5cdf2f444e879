/// <summary>
/// Adds one coin to the user stats' collected count and marks the stats dirty.
/// </summary>
public class CoinCollectedEvent : Porting.BaseGameEvent
{
    public CoinCollectedEvent() {}

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        stats.coinsCollected++;
        userStats.Dirty = true;
    }
}

/// <summary>
/// Adds the play time it carries, in seconds, to the stats' running total and marks the stats
/// dirty.
/// </summary>
public class LevelExitEvent : Porting.BaseGameEvent
{
    public int timePlayingInSecs;
    public int coinsCollected;

    public LevelExitEvent() {}

    public LevelExitEvent(int time, int coins)
    {
        timePlayingInSecs = time;
        coinsCollected = coins;
    }

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        stats.timePlayingInSecs += timePlayingInSecs;
        userStats.Dirty = true;
    }
}

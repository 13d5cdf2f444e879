/// <summary>
/// Increments the stats counter for the acquired power-up type, used as an array index, and marks
/// the stats dirty.
/// </summary>
public class PowerUpAcquiredEvent : Porting.BaseGameEvent
{
    public PowerUpType type;

    public PowerUpAcquiredEvent() {}

    public PowerUpAcquiredEvent(PowerUpType type)
    {
        this.type = type;
    }

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        stats.powerUpsAcquired[(int)type]++;
        userStats.Dirty = true;
    }

}

/// <summary>
/// Counts one destroyed ball in a stats table indexed by the ball's type and size, then marks the
/// stats dirty; the stats must be a UserStats.
/// </summary>
public class BallDestroyedEvent : Porting.BaseGameEvent
{
    public BallType ballType;
    public BallSize ballSize;

    public BallDestroyedEvent() {}

    public BallDestroyedEvent(BallType type, BallSize size)
    {
        ballType = type;
        ballSize = size;
    }

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        int typeIndex = (int)ballType;
        int sizeIndex = (int)ballSize;
        stats.ballsDestroyed[typeIndex, sizeIndex]++;
        userStats.Dirty = true;
    }
}

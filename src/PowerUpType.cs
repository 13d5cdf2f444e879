/// <summary>
/// Kind of power-up. The real types index HUD.powerUpImages and UserStats.powerUpsAcquired, so
/// they run from 0; Invalid (no power-up) lies outside that range.
/// </summary>
public enum PowerUpType
{
	Invalid = -1,
	ExtraLife = 0,
	SlowDownTime,
	StopTime,
	Shield,
	DestroyAllBalls,
	DoubleHook
}

/// <summary>
/// Kind of ball. The values index the first dimension of UserStats.ballsDestroyed, so they
/// run densely from 0.
/// </summary>
public enum BallType
{
	Yellow,
	SingleHit,
	Heavy,
	Joinable,
	Armoured,
	Fast,
	Shielded
}

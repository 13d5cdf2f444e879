/// <summary>
/// Ball size, ordered from the biggest (0) to the smallest: size + 1 is the next smaller size
/// (a split), size - 1 the next bigger one (a join), and (int)size indexes the four per-size pools.
/// </summary>
public enum BallSize
{
	Big = 0,
	Medium = 1,
	Small = 2,
	VerySmall = 3
}

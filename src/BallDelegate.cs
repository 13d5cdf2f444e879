/// <summary>
/// Called with a ball, e.g. when it is destroyed.
/// </summary>
public delegate void BallDelegate(Ball ball);

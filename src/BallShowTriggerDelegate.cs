/// <summary>
/// Called when a player enters a ball show trigger.
/// </summary>
public delegate void BallShowTriggerDelegate();

/// <summary>
/// Called when a player reaches a target position, or respawns.
/// </summary>
public delegate void MoveToPositionDelegate(LogicPlayer player);

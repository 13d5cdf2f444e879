/// <summary>
/// Area of the game a Logger message comes from.
/// </summary>
public enum LogChannels
{
	GameLogic,
	Cutscenes,
	IO,
	Menus
}

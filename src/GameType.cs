/// <summary>
/// Kind of game being played.
/// </summary>
public enum GameType
{
	StoryMode,
	PlayLevel
}

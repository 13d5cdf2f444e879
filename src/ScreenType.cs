/// <summary>
/// Main menu screen. The seven screens run from 0 to 6 because MenuManager indexes an array of
/// seven by (int)ScreenType; Invalid (no screen) lies outside. UserSigendOutScreen keeps its spelling.
/// </summary>
public enum ScreenType
{
	Invalid = -1,
	InitialScreen = 0,
	PlayGameScreen,
	OptionsScreen,
	SelectLevelScreen,
	CreditsScreen,
	ConfirmExit,
	UserSigendOutScreen
}

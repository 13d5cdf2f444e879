/// <summary>
/// In-game UI screen. Exactly five values, 0 to 4: InGameUIManager builds one slot per value.
/// </summary>
public enum InGameUIScreenType
{
	HUD = 0,
	PauseScreen,
	ShopScreen,
	ConfirmSaleScreen,
	ControllerDisconnected
}

/// <summary>
/// Called when the shop screen is dismissed.
/// </summary>
public delegate void ShopScreenExitDelegate();

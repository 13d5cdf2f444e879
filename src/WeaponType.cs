/// <summary>
/// Weapon the player shoots. The values index the four HUD weapon slots; Hook is 0 because the
/// player starts with the plain hook and selectedWeapon has no initializer.
/// </summary>
public enum WeaponType
{
	Hook = 0,
	DoubleHook = 1,
	MagnetHook = 2,
	ElectricHook = 3
}

/// <summary>
/// Item sold in the shop. Permanent upgrades come first (0..5), then the single-use items:
/// PermanentItemsCount (6) is both the number of permanent upgrades and the first single-use item
/// (the double hook). The values index ShopItemsInfo's item table and UserStats.itemsPurchased.
/// </summary>
public enum ShopItemType
{
	ExtraLifeCapacity = 0,
	LongerStopTimePowerUps,
	LongerSlowDownPowerUps,
	TripleHook,
	BiggerDynamiteArea,
	MoreEffectiveShield,
	PermanentItemsCount = 6,
	ExtraLife = 7,
	Shield = 8
}

/// <summary>
/// Counts one purchase in the stats slot for the item type, used as an array index, adds its price
/// to the coins spent and marks the stats dirty.
/// </summary>
public class ItemPurchasedEvent : Porting.BaseGameEvent
{
    public ShopItemType type;
    public int price;

    public ItemPurchasedEvent() {}

    public ItemPurchasedEvent(ShopItemType type, int price)
    {
        this.type = type;
        this.price = price;
    }

    public override void UpdateUserStats(Porting.BaseUserStats userStats)
    {
        UserStats stats = userStats as UserStats;
        stats.itemsPurchased[(int)type]++;
        stats.coinsSpent += price;
        userStats.Dirty = true;
    }
}

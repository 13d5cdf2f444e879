/*
 * Holds story-mode progress: the furthest level as a flat index, the unlocked chapter count,
 * coins, and upgrade flags. UpdateLastPlayedLevel turns a "chapter-level" name into that index.
 * CanPerformUpgrade and PerformUpgrade check the price from ShopItemsInfo, charge it, and then set
 * a flag or raise max health. Serialize and Deserialize handle the same nine keys.
 */
using System;

public class StoryModeInfo : ISerializable
{
    /// <summary>
    /// Starts at 0 and is raised by UpdateLastPlayedLevel to the highest chapter number it sees.
    /// </summary>
    int unlockedChapters = 0;
    public int UnlockedChapters
    {
        get { return unlockedChapters; }
        set { unlockedChapters = value; }
    }

    // The level the player played the latest
    private int lastPlayedLevel = -1;
    public int LastPlayedLevel
    {
        get { return lastPlayedLevel; }
        set { lastPlayedLevel = value; }
    }

    public int LastChapterPlayed
    {
        // Integer division gives the zero-based chapter; index 6 with 4 levels per chapter gives
        // 1.
        get { return (lastPlayedLevel / GameConstants.NumLevelsPerChapter); }
    }

    public int LastLevelInChapterPlayed
    {
        // The remainder gives the zero-based level inside the chapter; index 6 gives 2.
        get { return (lastPlayedLevel % GameConstants.NumLevelsPerChapter); }
    }

    public string LastPlayedLevelName
    {
        get 
        {
            // Adds one to both parts, so index 6 gives "2-3". At the initial -1, C# truncation
            // gives chapter 0 and remainder -1, so the name is "1-0".
            return (LastChapterPlayed + 1).ToString() + "-" + (LastLevelInChapterPlayed + 1).ToString();
        }
    }

    private int money = 0;
    public int Money 
    {
        get { return money; }
        private set { money = value; }
    }

    private int moneySpent = 0;
    public int MoneySpent
    {
        get { return moneySpent; }
    }

    /// <summary>
    /// Starts at 5 and rises by one per ExtraLifeCapacity upgrade; CanPerformUpgrade stops it at
    /// MaxHealthCapacityFullyUpgraded.
    /// </summary>
    private int maxHealth = 5;
    public int MaxHealth
    {
        get { return maxHealth; }
    }

    private bool longStopTimePowerUps = false;
    public bool LongStopTimePowerUps
    {
        get { return longStopTimePowerUps; }
    }

    private bool longSlowDownPowerUps = false;
    public bool LongSlowDownPowerUps
    {
        get { return longSlowDownPowerUps; }
    }

    private bool tripleHook = false;
    public bool TripleHook
    {
        get { return tripleHook; }
    }

    private bool biggerDynamiteArea = false;
    public bool BiggerDynamiteArea
    {
        get { return biggerDynamiteArea; }
    }

    private bool moreEffectiveShield = false;
    public bool MoreEffectiveShield
    {
        get { return moreEffectiveShield; }
    }
    
    //---------------------------------------------------

    public void UpdateLastPlayedLevel(string levelName)
    {
        int index = levelName.IndexOf('-');
        if (index < 0)
        {
            return;
        }

        string first = levelName.Substring(0, index);
        string second = levelName.Substring(index + 1);

        int chapter = -1;
        int level = -1;
        // A name without '-', a non-numeric part, or a chapter or level of zero or less leaves all
        // progress unchanged.
        if (!int.TryParse(first, out chapter) || !int.TryParse(second, out level) ||
             chapter <= 0 || level <= 0)
        {
            return;
        }

        // Update last played level
        int levelIndex = (chapter - 1) * GameConstants.NumLevelsPerChapter + level - 1;
        // "2-3" gives (2 - 1) * 4 + 3 - 1 = 6. The index only moves forward, so a name for an
        // earlier level keeps the furthest one.
        if (levelIndex > lastPlayedLevel)
        {
            lastPlayedLevel = levelIndex;
        }

        // The unlocked count also only grows, up to the chapter number in the name.
        if (unlockedChapters < chapter)
        {
            unlockedChapters = chapter;
        }
    }

    public void AcquireCoin()
    {
        money++;
    }

    public void SpendMoney(int amount)
    {
        // Moves the amount from the balance into the spent total; the balance is not checked here.
        money -= amount;
        moneySpent += amount;
    }

    internal void CheatAddCoins(int numCoins)
    {
        money += numCoins;
    }

    //---------------------------------------------------

    public bool CanPerformUpgrade(ShopItemsInfo itemsInfo, ShopItemType upgrade)
    {
        // A missing shop entry leaves the price at 0, so that upgrade needs no coins.
        int price = 0;
        ShopItemsInfo.ShopItem itemInfo = itemsInfo.GetItemInfo(upgrade);
        if (itemInfo != null)
        {
            price = itemInfo.price;
        }

        // Affordability is combined with a per-type limit: each one-time upgrade fails once its
        // flag is set, and extra life capacity fails at the health cap.
        bool canUpgrade = (money >= price);
        switch (upgrade)
        {
            case ShopItemType.ExtraLifeCapacity:
                canUpgrade = canUpgrade && (maxHealth < GameConstants.MaxHealthCapacityFullyUpgraded);
                break;
            case ShopItemType.LongerSlowDownPowerUps:
                canUpgrade = canUpgrade && !longSlowDownPowerUps;
                break;
            case ShopItemType.LongerStopTimePowerUps:
                canUpgrade = canUpgrade && !longStopTimePowerUps;
                break;
            case ShopItemType.TripleHook:
                canUpgrade = canUpgrade && !tripleHook;
                break;
            case ShopItemType.BiggerDynamiteArea:
                canUpgrade = canUpgrade && !biggerDynamiteArea;
                break;
            case ShopItemType.MoreEffectiveShield:
                canUpgrade = canUpgrade && !moreEffectiveShield;
                break;

            // Any other type only logs a warning and keeps the affordability result.
            default:
                Logger.LogWarning("Unknown upgrade type: " + upgrade + ". Maybe it's an item?");
                break;
        }

        return canUpgrade;
    }

    public bool PerformUpgrade(ShopItemsInfo itemsInfo, ShopItemType upgrade)
    {
        // Reads the price again the same way CanPerformUpgrade did, so the amount charged matches
        // the amount checked.
        if(CanPerformUpgrade(itemsInfo, upgrade))
        {
            int price = 0;
            ShopItemsInfo.ShopItem itemInfo = itemsInfo.GetItemInfo(upgrade);
            if (itemInfo != null)
            {
                price = itemInfo.price;
            }

            // Deducted straight from money, so moneySpent stays unchanged on this path.
            money -= price;
            DoPerformUpgrade(upgrade);
            return true;
        }

        return false;
    }

    void DoPerformUpgrade(ShopItemType upgrade)
    {
        switch (upgrade)
        {
            case ShopItemType.ExtraLifeCapacity:
                maxHealth++;
                break;
            case ShopItemType.LongerSlowDownPowerUps:
                longSlowDownPowerUps = true;
                break;
            case ShopItemType.LongerStopTimePowerUps:
                longStopTimePowerUps = true;
                break;
            case ShopItemType.TripleHook:
                tripleHook = true;
                break;
            case ShopItemType.BiggerDynamiteArea:
                biggerDynamiteArea = true;
                break;
            case ShopItemType.MoreEffectiveShield:
                moreEffectiveShield = true;
                break;

            default:
                DebugUtils.Assert(false, "Unknown upgrade type: " + upgrade + ". Maybe it's an item?");
                break;
        }
    }

    //---------------------------------------------------

	private void UnlockAllLevels()
	{
        // Sets the unlocked count to the total number of chapters and leaves level progress as it
        // is.
        unlockedChapters = GameConstants.NumChapters;
	}

    //--------------------------------------
    // Serializable Interface Methods
    //--------------------------------------

    public virtual void Serialize(IBasicSerializer serializer, string attribName)
    {
        serializer.StartObject(attribName);

        serializer.Serialize("unlockedChapters", unlockedChapters);
        serializer.Serialize("lastPlayedLevel", lastPlayedLevel);
        serializer.Serialize("money", money);
        serializer.Serialize("maxHealth", maxHealth);
        serializer.Serialize("longStopTimePowerUps", longStopTimePowerUps);
        serializer.Serialize("longSlowDownPowerUps", longSlowDownPowerUps);
        serializer.Serialize("tripleHook", tripleHook);
        serializer.Serialize("biggerDynamiteArea", biggerDynamiteArea);
        serializer.Serialize("moreEffectiveShield", moreEffectiveShield);

        serializer.EndObject(attribName);
    }

    public virtual bool Deserialize(IBasicDeserializer deserializer)
    {
        bool success = true;

        // Each call comes before the && so every key is still read after an earlier failure, while
        // any failure makes the overall result false.
        success = deserializer.Deserialize("unlockedChapters", ref unlockedChapters) && success;
        success = deserializer.Deserialize("lastPlayedLevel", ref lastPlayedLevel) && success;
        success = deserializer.Deserialize("money", ref money) && success;
        success = deserializer.Deserialize("maxHealth", ref maxHealth) && success;
        success = deserializer.Deserialize("longStopTimePowerUps", ref longStopTimePowerUps) && success;
        success = deserializer.Deserialize("longSlowDownPowerUps", ref longSlowDownPowerUps) && success;
        success = deserializer.Deserialize("tripleHook", ref tripleHook) && success;
        success = deserializer.Deserialize("biggerDynamiteArea", ref biggerDynamiteArea) && success;
        success = deserializer.Deserialize("moreEffectiveShield", ref moreEffectiveShield) && success;

        return success;
    }
}

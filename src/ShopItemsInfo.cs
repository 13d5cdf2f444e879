/*
 * Scene-persistent single instance holding the shop catalogue: permanent upgrades in one array and
 * single-use items in another, both indexed by ShopItemType value. Start keeps only the first
 * instance, forces each array to its expected length and rewrites each item's type to match its
 * slot, so GetItemInfo can index directly. CanPurchaseItem sends the six upgrades to the
 * story-mode info and checks money plus the player's state for the rest. PurchaseItem checks
 * again, applies the item, then raises the purchase event, refreshes the HUD money and saves the
 * user info.
 */
using System;
using UnityEngine;
using Types = ShopItemType;

public class ShopItemsInfo : MonoBehaviour {
  /// <summary>
  /// Serializable so each item's icon, price and text are edited in the inspector.
  /// </summary>
  [Serializable] public class ShopItem {
    public ShopItemType type;
    public Texture2D icon;
    public int price = 100;
    public string description = string.Empty;
  }
  
  /// <summary>
  /// Permanent items take enum values 0 to 5, and single-use items follow from 6.
  /// </summary>
  public const int NumPermanentItems = 6; // ORDEN IMPORTA!! INI A 0!!!!
  public const int NumSingleUseItems = 3;
  
  /// <summary>
  /// Inspector data can change these lengths, which Start then corrects.
  /// </summary>
  public ShopItem[] permanentItems = new ShopItem[NumPermanentItems];
  public ShopItem[] singleUseItems = new ShopItem[NumSingleUseItems];
  
  // Singleton
  
  private static ShopItemsInfo instance = null;
  public static ShopItemsInfo Instance {
    get { return instance; }
  }
  
  // Unity
  
  private void Start() {
    // A later duplicate destroys itself, and the first instance survives scene loads.
    if (instance != null && instance != this) {
      Destroy(gameObject);
      return;
    }
    instance = this;
    DontDestroyOnLoad(gameObject);
    
    DebugUtils.Assert(permanentItems.Length == NumPermanentItems,
        "There must be the exact same number of items in the array and the enum! Review this because this is not gonna work");
    if(permanentItems.Length != NumPermanentItems) {
      // Array.Resize truncates extra entries or pads with null to reach the required length.
      Array.Resize(ref permanentItems, NumPermanentItems);
    }
    
    for(int i = 0; i < permanentItems.Length; ++i) {
      DebugUtils.Assert((int)permanentItems[i].type == i, "Every item must be in the right place! Otherwise this won't work properly");
      // The slot index wins over the serialized type, keeping GetItemInfo's lookup consistent.
      permanentItems[i].type = (ShopItemType)i;
    }
    
    DebugUtils.Assert(singleUseItems.Length == NumSingleUseItems,
        "There must be the exact same number of items in the array and the enum! Review this because this is not gonna work");
    if(singleUseItems.Length != NumSingleUseItems) {
      Array.Resize(ref singleUseItems, NumSingleUseItems);
    }
    
    for(int i = 0; i < singleUseItems.Length; ++i) {
      DebugUtils.Assert((int)singleUseItems[i].type == (i + NumPermanentItems),
          "Every item must be in the right place! Otherwise this won't work properly");
      // Slot i holds type i + 6, so slot 0 is type 6.
      singleUseItems[i].type = (ShopItemType)(i + NumPermanentItems);
    }
  }
  
  // Accessors
  
  public ShopItem GetItemInfo(ShopItemType type) {
    int typeInt = (int)type;
    int arrayPos = typeInt;
    ShopItem item = null;
    
    // Type 3 reads permanentItems[3]; type 7 reads singleUseItems[1].
    if(typeInt < NumPermanentItems) {
      arrayPos = typeInt;
      item = permanentItems[arrayPos];
    }
    else {
      arrayPos = typeInt - NumPermanentItems;
      item = singleUseItems[arrayPos];
    }
    
    return item;
  }
  
  // Functions
  
  public bool CanPurchaseItem(ShopItemType itemType, GameManager gameMgr) {
    bool canPurchase = false;
    
    // Get user info
    UserInfo user = GameSetupInfo.Instance.userInfo;
    StoryModeInfo history = user.storyModeInfo;
    // All six permanent upgrades defer to StoryModeInfo, which is given this catalogue to read
    // prices.
    switch(itemType) {
      case Types.ExtraLifeCapacity:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      case Types.LongerStopTimePowerUps:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      case Types.LongerSlowDownPowerUps:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      case Types.TripleHook:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      case Types.BiggerDynamiteArea:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      case Types.MoreEffectiveShield:
        canPurchase = history.CanPerformUpgrade(this, itemType);
        break;
      
      // Purchasable only while player 1's selected weapon isn't DoubleHook and the money covers
      // the price.
      case Types.PermanentItemsCount:
        LogicPlayer player1 = gameMgr.Player1;
        int itemPrice2 = GetItemInfo(itemType).price;
        canPurchase = (player1.SelectedWeapon != WeaponType.DoubleHook) &&
                      (history.Money >= itemPrice2);
        break;
      case Types.ExtraLife:
        LogicPlayer player2 = gameMgr.Player1;
        Health playerHealth2 = player2.Health;
        int itemPrice3 = GetItemInfo(itemType).price;
        // An extra life is refused at full lives even if the money is there.
        canPurchase = (playerHealth2.LivesLeft < playerHealth2.MaxLives) &&
                      (history.Money >= itemPrice3);
        break;
      case Types.Shield:
        LogicPlayer player = gameMgr.Player1;
        int itemPrice = GetItemInfo(itemType).price;
        canPurchase = (!player.ShieldActive) && (history.Money >= itemPrice);
        break;
      
      default:
        // Unknown types assert and leave the result false.
        DebugUtils.Assert(false, "Uknown item type: " + itemType);
      break;
    }
    
    return canPurchase;
  }
  
  public bool PurchaseItem(ShopItemType itemType, GameManager gameMgr) {
    // A failed check returns false at once, with no charge, event, HUD update or save.
    bool performed = CanPurchaseItem(itemType, gameMgr);
    
    if(performed) {
      GameSetupInfo setupInfo = GameSetupInfo.Instance;
      
      // Get user info
      UserInfo user = setupInfo.userInfo;
      StoryModeInfo history = user.storyModeInfo;
      switch(itemType) {
        case Types.ExtraLifeCapacity:
          // For upgrades the return value comes from PerformUpgrade; this method spends no money
          // for them.
          performed = history.PerformUpgrade(this, itemType);
          
          // Immediately increase life
          LogicPlayer player1 = gameMgr.Player1;
          Health playerHealth = player1.Health;
          // The current lives count goes into initialLives before the setup info is passed to
          // Health.Init.
          setupInfo.initialLives = playerHealth.LivesLeft;
          playerHealth.Init(setupInfo);
          break;
        case Types.LongerStopTimePowerUps:
          performed = history.PerformUpgrade(this, itemType);
          break;
        case Types.LongerSlowDownPowerUps:
          performed = history.PerformUpgrade(this, itemType);
          break;
        case Types.TripleHook:
          performed = history.PerformUpgrade(this, itemType);
          break;
        case Types.BiggerDynamiteArea:
          performed = history.PerformUpgrade(this, itemType);
          break;
        case Types.MoreEffectiveShield:
          performed = history.PerformUpgrade(this, itemType);
          break;
        
        case Types.PermanentItemsCount:
          int itemPrice2 = GetItemInfo(itemType).price;
          // Single-use items are paid for here, directly from the story-mode money.
          history.SpendMoney(itemPrice2);
          LogicPlayer player2 = gameMgr.Player1;
          player2.StartDoubleHook();
          break;
        case Types.ExtraLife:
          int itemPrice3 = GetItemInfo(itemType).price;
          history.SpendMoney(itemPrice3);
          LogicPlayer player3 = gameMgr.Player1;
          Health playerHealth3 = player3.Health;
          playerHealth3.AddLife();
          break;
        case Types.Shield:
          int itemPrice = GetItemInfo(itemType).price;
          history.SpendMoney(itemPrice);
          LogicPlayer player = gameMgr.Player1;
          player.StartShield();
          break;
        
        default:
          DebugUtils.Assert(false, "Uknown item type: " + itemType);
        break;
      }
      
      // Trigger event
      GameEventsSystem gameEvents = GameEventsSystem.Instance;
      if(gameEvents != null) {
        int price = GetItemInfo(itemType).price;
        gameEvents.TriggerItemPurchasedEvent(itemType, price);
      }
      
      // Update HUD
      gameMgr.Hud.Money = history.Money;
      
      // Save user info
      UserInfo.Save(setupInfo.userInfo, setupInfo.DefaultInputType, null);
    }
    
    return performed;
  }
}

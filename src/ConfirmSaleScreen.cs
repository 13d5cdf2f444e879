/*
 * Asks the player to confirm a shop purchase. The shop calls the static ConfirmPurchase, which
 * checks with ShopItemsInfo whether the item can be bought and, only if so, fills this screen
 * through SetPurchaseInfo and swaps the UI manager to it. ScreenUpdate then polls input; releasing
 * A buys the stored item and releasing B cancels, and both return to the shop screen.
 */
using UnityEngine;

public class ConfirmSaleScreen : InGameUIScreen
{
    public UILabel textLabel = null;
    public UITexture iconTexture = null;

    /// <summary>
    /// Unscaled seconds since Init or the last handled A/B release; input is not polled until this
    /// reaches 0.25.
    /// </summary>
    private float timeSinceLastKeyPress = 0.0f;
    /// <summary>
    /// Set by SetPurchaseInfo; OnConfirmPurchase buys whatever item is stored here.
    /// </summary>
    private ShopItemType itemType;

    public override InGameUIScreenType Type
    {
        get
        {
            return InGameUIScreenType.ConfirmSaleScreen;
        }
    }

    public override void Init(InGameUIManager manager)
    {
        base.Init(manager);
        timeSinceLastKeyPress = 0.0f;
    }

    public override void ScreenUpdate(float dt)
    {
        timeSinceLastKeyPress += dt;
        // Until 0.25 s have passed, the inputs are not even updated, so no release can be acted on
        // during that window.
        if (timeSinceLastKeyPress < 0.25f)
        {
            return;
        }

        InputType inputType = GameSetupInfo.Instance.DefaultInputType;
        Rewired.Player player = GameSetupInfo.Instance.userInfo.RewiredPlayer;
        // Prefers the Rewired player stored in the user info and falls back to the default input
        // type when none is assigned.
        if (player != null)
        {
            inputs.Update(player);
        }
        else
        {
            inputs.Update(inputType);
        }

        // B is tested before A, and the else-if means at most one action is taken per frame.
        if (inputs.bJustReleased)
        {
            OnCancelPurchase();
            timeSinceLastKeyPress = 0.0f;
        }
        else if (inputs.aJustReleased)
        {
            OnConfirmPurchase();
            timeSinceLastKeyPress = 0.0f;
        }
    }

    //
    //  Static methods
    //

    public static bool ConfirmPurchase(ShopItemType itemType)
    {
        ShopItemsInfo shopItemsInfo = ShopItemsInfo.Instance;
        GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
        bool canPurchase = shopItemsInfo.CanPurchaseItem(itemType, gameMgr);
        // When the item cannot be bought, the screen is not shown and false is returned so the
        // caller can report it.
        if (canPurchase)
        {
            InGameUIManager uiMgr = ObjectTracker.GetObject<InGameUIManager>();
            // GetScreen returns the slot InGameUIManager.Init filled for this screen type.
            ConfirmSaleScreen screen = uiMgr.GetScreen(InGameUIScreenType.ConfirmSaleScreen) as ConfirmSaleScreen;
            // Info is filled in before the swap, so the screen already shows the right item when
            // it becomes active.
            screen.SetPurchaseInfo(itemType);
            uiMgr.SwapScreens(InGameUIScreenType.ConfirmSaleScreen);
        }
        return canPurchase;
    }



    public void SetPurchaseInfo(ShopItemType itemType)
    {
        this.itemType = itemType;

        // {0} receives the item description and {1} its price.
        string question = "Are you sure you want to purchase {0} for {1} coins?";
        ShopItemsInfo shopItemsInfo = ShopItemsInfo.Instance;
        ShopItemsInfo.ShopItem itemInfo = shopItemsInfo.GetItemInfo(itemType);
        question = string.Format(question, itemInfo.description, itemInfo.price);

        textLabel.text = question;

        iconTexture.mainTexture = itemInfo.icon;
        Vector2 dims = new Vector2(itemInfo.icon.width, itemInfo.icon.height);
        // Fits the icon into an 80x80 box keeping its aspect ratio, with the longer side set to
        // 80: a 200x100 icon gives ratio 0.5 and becomes 80x40; a 64x128 icon becomes 40x80.
        if (dims.x >= dims.y)
        {
            float ratio = dims.y / dims.x;
            dims.x = 80.0f;
            dims.y = 80.0f * ratio;
        }
        else
        {
            float ratio = dims.x / dims.y;
            dims.x = 80.0f * ratio;
            dims.y = 80.0f;
        }

        iconTexture.width = Mathf.RoundToInt(dims.x);
        iconTexture.height = Mathf.RoundToInt(dims.y);
    }

    public void OnCancelPurchase()
    {
        manager.SwapScreens(InGameUIScreenType.ShopScreen);
    }

    public void OnConfirmPurchase()
    {
        ShopItemsInfo shopItemsInfo = ShopItemsInfo.Instance;
        GameManager gameMgr = ObjectTracker.GetObject<GameManager>();

        bool success = shopItemsInfo.PurchaseItem(itemType, gameMgr);
        // ConfirmPurchase already checked CanPurchaseItem before showing this screen, so the
        // purchase is expected to succeed here.
        DebugUtils.Assert(success, "Error purchasing item! Check what may be happening here");

        manager.SwapScreens(InGameUIScreenType.ShopScreen);
    }
}

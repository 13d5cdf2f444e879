/*
 * Runs the 3x3 shop grid. OnEnable, which fires whenever the screen is shown, refreshes each item
 * button, resets focus and shows the coin count. ScreenUpdate, gated to 0.25 s between handled
 * inputs, moves focus with the left stick and wraps at the edges. Releasing B resumes the game and
 * raises ScreenDismissedEvent, and releasing A asks ConfirmSaleScreen to open a confirmation for
 * the focused item. Init instantiates the shop items prefab if no ShopItemsInfo exists yet.
 */
using UnityEngine;

public class ShopScreen : InGameUIScreen 
{
    public const int NumRows = 3;
    public const int NumCols = 3;

    public GameObject shopItemsPrefab = null;
    /// <summary>
    /// Row-major grid: index = row * NumCols + col, so the nine entries cover the 3x3 layout.
    /// </summary>
    public UIShopItemButton[] items = new UIShopItemButton[9];
    public UILabel moneyLabel = null;

    /// <summary>
    /// Placeholder until OnEnable picks the focused item.
    /// </summary>
    private ShopItemType selectedShopItem = ShopItemType.PermanentItemsCount;
    private float timeSinceLastButtonPress = 0.0f;
    private int rowSelected = 0;
    /// <summary>
    /// Focus starts at row 0, column 1, which is index 1.
    /// </summary>
    private int colSelected = 1;

    public override InGameUIScreenType Type
    {
        get
        {
            return InGameUIScreenType.ShopScreen;
        }
    }

    void OnEnable()
    {
        items[0].FocusInstantly(true);
        rowSelected = 0;
        colSelected = 1;
        int index = (rowSelected * ShopScreen.NumCols) + colSelected;
        for(int i=0;i<items.Length;++i)
        {
            // Refreshing here also updates the buttons when returning from the confirm screen,
            // since showing the screen re-runs OnEnable.
            items[i].UpdateItemInfo(items[i].shopItem);

            bool focus = (i == index);
            items[i].FocusInstantly(focus);
        }

        moneyLabel.text = GameSetupInfo.Instance.userInfo.storyModeInfo.Money.ToString();
        selectedShopItem = items[index].shopItem;
        // Reset so that input in the first 0.25 s after the shop appears is ignored.
        timeSinceLastButtonPress = 0.0f;
    }

    void OnDisable()
    {

    }

    public event ShopScreenExitDelegate ScreenDismissedEvent;

    public override void Init(InGameUIManager manager)
    {
        base.Init(manager);

        // Created only when no instance exists, so repeated Init calls do not duplicate it.
        if (ShopItemsInfo.Instance == null)
        {
            Instantiate(shopItemsPrefab);
        }
    }

    public override void ScreenUpdate(float dt)
    {
        timeSinceLastButtonPress += dt;
        if (timeSinceLastButtonPress < 0.25f)
        {
            return;
        }

        InputType inputType = GameSetupInfo.Instance.DefaultInputType;
        Rewired.Player player = GameSetupInfo.Instance.userInfo.RewiredPlayer;
        if (player != null)
        {
            inputs.Update(player);
        }
        else
        {
            inputs.Update(inputType);
        }

        if (inputs.bJustReleased)
        {
            OnBackToGame();
            timeSinceLastButtonPress = 0.0f;
        }
        else if (inputs.aJustReleased)
        {
            OnPurchaseCurrentItem();
            timeSinceLastButtonPress = 0.0f;
        }
        else
        {
            bool focusChanged = false;
            // A push past 0.7 counts as one step; up is positive and moves to the previous row,
            // wrapping from row 0 to row 2.
            if (inputs.leftStickVertical > 0.7f)
            {
                focusChanged = true;
                --rowSelected;
                if (rowSelected < 0) rowSelected = NumRows-1;
                // Resetting the timer makes a held stick repeat one step every 0.25 s.
                timeSinceLastButtonPress = 0.0f;
            }
            else if (inputs.leftStickVertical < -0.7f)
            {
                focusChanged = true;
                rowSelected = (rowSelected + 1) % NumRows;
                timeSinceLastButtonPress = 0.0f;
            }

            // Horizontal is checked independently of vertical, so a diagonal push moves both row
            // and column in one step; column 2 to the right wraps to 0.
            if (inputs.leftStickHorizontal > 0.7f)
            {
                focusChanged = true;
                colSelected = (colSelected + 1) % NumCols;
                timeSinceLastButtonPress = 0.0f;
            }
            else if (inputs.leftStickHorizontal < -0.7f)
            {
                focusChanged = true;
                --colSelected;
                if (colSelected < 0) colSelected = NumCols - 1;
                timeSinceLastButtonPress = 0.0f;
            }

            if (focusChanged)
            {
                // For example row 2, column 1 gives index 7.
                int index = (rowSelected * ShopScreen.NumCols) + colSelected;
                for(int i=0;i<items.Length;++i)
                {
                    bool focus = (i == index);
                    items[i].Focus(focus);
                }
                selectedShopItem = items[index].shopItem;
            }
        }
    }

    public void OnBackToGame()
    {
        manager.GameMgr.ResumeGame();

        // Raised after resuming the game; nothing is raised when there are no subscribers.
        if (ScreenDismissedEvent != null)
        {
            ScreenDismissedEvent();
        }
    }

    public void OnPurchaseCurrentItem()
    {
        Logger.Log(LogChannels.Menus, "Trying to purchase " + selectedShopItem + " from the shop!");
        // On success ConfirmPurchase has already swapped to the confirm screen; on failure the
        // shop stays open and only a log line is written.
        if (!ConfirmSaleScreen.ConfirmPurchase(selectedShopItem))
        {
            Logger.Log(LogChannels.Menus, "Unable to do the purchase. Conditions not met");
        }
    }
}

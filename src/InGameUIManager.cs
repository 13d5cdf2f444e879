/*
 * Owns the in-game UI screens. It registers with ObjectTracker on Awake so other code, such as
 * ConfirmSaleScreen, can look it up. Init collects child InGameUIScreen components, including
 * inactive ones, keeps one per screen type, initializes each and activates only firstScreen.
 * SwapScreens then hides the current screen and shows the requested one.
 */
using UnityEngine;

public class InGameUIManager : MonoBehaviour 
{
    public InGameUIScreenType firstScreen;

    private InputType inputType;
    private GameManager gameMgr = null;
    private InGameUIScreen[] screens;
    private InGameUIScreenType currScreen;

    public InputType DefaultInputType
    {
        get
        {
            return inputType;
        }
    }

    public GameManager GameMgr
    {
        get
        {
            return gameMgr;
        }
    }

    private void Awake()
    {
        ObjectTracker.RegisterObject(this);
    }

    private void OnDestroy()
    {
        ObjectTracker.UnregisterObject(this);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    public void Init(GameManager gameMgr)
    {
        this.gameMgr = gameMgr;

        GameSetupInfo gameSetup = GameSetupInfo.Instance;
        // The input type comes from the first player slot of the game setup.
        inputType = gameSetup.players[0].inputType;

        // Five slots indexed by (int)InGameUIScreenType for values 0 to 4; when several children
        // share a type, the first one found wins.
        screens = new InGameUIScreen[5];
        InGameUIScreen[] screensInScene = gameObject.GetComponentsInChildren<InGameUIScreen>(true);

        for (int i=0;i<5;++i)
        {
            screens[i] = null;
            InGameUIScreenType screenType = (InGameUIScreenType)i;
            for (int j=0;j<screensInScene.Length;++j)
            {
                if (screensInScene[j].Type == screenType)
                {
                    screens[i] = screensInScene[j];
                    break;
                }
            }

            if (screens[i] == null)
            {
                Logger.LogWarning(LogChannels.Menus, "Unable to find in-game screen: " + screenType);
                // The slot stays null, so GetScreen returns null for that type.
                continue;
            }

            screens[i].Init(this);

            bool active = (screenType == firstScreen);
            screens[i].gameObject.SetActive(active);
        }
        // Recorded even if firstScreen was not found among the children.
        currScreen = firstScreen;
    }

    public InGameUIScreen GetScreen(InGameUIScreenType type)
    {
        return screens[(int)type];
    }

    public void SwapScreens(InGameUIScreenType newScreen)
    {
        // Asking for the current screen is a no-op.
        if (currScreen == newScreen)
            return;
        screens[(int)currScreen].gameObject.SetActive(false);
        currScreen = newScreen;
        screens[(int)currScreen].gameObject.SetActive(true);
    }
}

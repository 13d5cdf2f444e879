using UnityEngine;

// This class is an intermediery between the inputs of the current menu screen, 
// and turns those inputs into the signals needed for changing the screen.
public class MenuManager : MonoBehaviour
{
	public TextAsset localizationFile;
	
	private UnityEngine.EventSystems.EventSystem eventsSystem;
	
	// Screens and the currently selected input.
	private BaseScreen[] screens;
	private BaseScreen currScreen;
	private BaseScreen nextScreen;

	
	#region Accessors

	public InputType InputType { get { return GameSetupInfo.Instance.DefaultInputType; } }
	/// <summary>
	/// Found once in Init, so it stays null until Start has run.
	/// </summary>
	public UnityEngine.EventSystems.EventSystem EventsSystem { get { return eventsSystem; } }
	public BaseScreen CurrScreen { get { return currScreen; } }
	public ScreenType CurrScreenType 
	{
		get 
		{
			if ( currScreen != null )
			{
				return currScreen.Type; 
			}
			else
			{
				return ScreenType.Invalid;
			}
		} 
	}

	#endregion 

	#region Unity Events
	
	void Awake()
	{
		ObjectTracker.RegisterObject<MenuManager>( this );
	}
	
	void OnDestroy()
	{
		ObjectTracker.UnregisterObject<MenuManager>( this );
	}
	
	//This function is called when the scene is loaded.
	void Start () 
	{
		Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
		GameSetupInfo gameInfo = GameSetupInfo.Instance;
		
		// The signed-out request takes priority; it clears the back-to-initial flag so the two
		// requests don't both act.
		if ( gameInfo.wantsToGoBackToInitialScreen && !gameInfo.goToUserSignedOutScreen )
		{
			gameInfo.userInfo.GoBackToInitialScreen();
		}
		else if (gameInfo.goToUserSignedOutScreen)
		{
			gameInfo.wantsToGoBackToInitialScreen = false;
			gameInfo.goToUserSignedOutScreen = false;
			ChangeScreen( ScreenType.UserSigendOutScreen );
		}
		
		// Is the screen done fading?
		if ( currScreen != null && currScreen.FadingState == BaseScreen.FadeState.Disabled )
		{
			// A screen that has fully faded out is swapped for the pending nextScreen, which may
			// be null to show no screen.
			SwapScreens();
		}
	}
	#endregion

	#region Setup stuff
	
	void Init()
	{
		// Set our level to normal.
		Time.timeScale = 1.0f;
		
		// Initialize our localization files.
		Localization.LoadCSV( localizationFile, false );
		Localization.language = "ENGLISH";
		
		// Make sure time is reset.
		if ( TimeBendingManager.Instance == null )
		{
			TimeBendingManager.Create();
		}
		
		TimeBendingManager.Instance.Reset();
		
		// Find the event system.
		eventsSystem = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
		
		// Turn on the UI input buttons.
		GameSetupInfo gameInfo = GameSetupInfo.Instance;
		
		Rewired.Player inputPlayer = gameInfo.userInfo.RewiredPlayer;
		
		// For keyboard users the UI map replaces the Default map while in the menus.
		if ( inputPlayer != null && gameInfo.DefaultInputType == InputType.Keyboard )
		{
			inputPlayer.controllers.maps.SetMapsEnabled( true, Rewired.ControllerType.Keyboard, "UI" );
			inputPlayer.controllers.maps.SetMapsEnabled( false, Rewired.ControllerType.Keyboard, "Default" );
		}
		
		// Start the background music.
		MusicManager.Instance.PlayMenuTheme();
		
		// Get all the possible screens.
		BaseScreen[] allScreens = GetComponentsInChildren<BaseScreen>( true );
		
		// Indexed by (int)ScreenType; the size 7 must cover every ScreenType value that has a
		// screen, or the store below goes out of range.
		screens = new BaseScreen[7];
		
		for ( int i = 0; i < allScreens.Length; ++i )
		{
			BaseScreen theScreen = allScreens[i];
			// If two screens share a Type, the one found later replaces the earlier one.
			screens[(int)theScreen.Type] = theScreen;
		}
		
		// Change into the correct initial screen.
		if ( gameInfo.goToUserSignedOutScreen )
		{
			ChangeScreen( ScreenType.UserSigendOutScreen );
		}
		else if ( gameInfo.goToInitialScreen )
		{
			ChangeScreen( ScreenType.InitialScreen );
		}
		else
		{
			// No screen, just go back to the menu scene to choose the action we want to do!
			ChangeScreen( ScreenType.Invalid );
			GenericUserManager userManager = GenericUserManager.Instance;
			userManager.SetRichPresenceString(GameConstants.RichPresenceStringMenus);
		}
		
		// Reset flags.
		gameInfo.goToUserSignedOutScreen = false;
		gameInfo.goToInitialScreen = false;
	}
	#endregion
	
	#region Screen Changing Functions
	
	public void ChangeScreen( ScreenType nextScreenType )
	{
		// Remember the next screen to activate.
		if ( nextScreenType == ScreenType.Invalid )
		{
			nextScreen = null;
		}
		else
		{
			// A slot with no screen registered gives null, which behaves like Invalid.
			nextScreen = screens[(int)nextScreenType];
		}
		
		// If we have no current screen just set it to our new screen.
		if ( currScreen == null )
		{
			// No current screen, no need to fade.
			SwapScreens();
		}
		else if ( currScreen.FadingState == BaseScreen.FadeState.Enabled )
		{
			// Kick it off and run it!
			currScreen.DeactivateScreen();
		}
	}

	void SwapScreens()
	{
		// Disable our old current.
		if ( currScreen != null )
		{
			// If it's not fully disabled, fully disable!
			if ( currScreen.FadingState != BaseScreen.FadeState.Disabled )
			{
				// Covers swaps that happen before the fade has finished.
				currScreen.ForceDeactivateScreen();
			}
			
			// Actually disable!
			currScreen.gameObject.SetActive( false );
		}
		
		// Set the working to the new one.
		currScreen = nextScreen;
		nextScreen = null;
		
		// Let's set up and get going!
		if ( currScreen != null )
		{
			currScreen.gameObject.SetActive( true );
			currScreen.ActivateScreen();
		}
	}
	
	public BaseScreen GetScreen( ScreenType screenType )
	{
		return screens[(int)screenType];
	}
	#endregion
}

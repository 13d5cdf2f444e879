/*
 * Spawns a player with its powers restricted in the menu scene and turns its position and buttons
 * into menu screen changes. Trigger parts report entry and exit through the trigger callbacks,
 * which set zone flags. Update reads those flags together with the player's jump, fire and back
 * inputs and asks the registered MenuManager for a screen. Opening a screen pauses the player, and
 * going back to the scene resumes it.
 */
using UnityEngine;

// Controller for our menu scene.
public class MenuSceneController : MonoBehaviour 
{
	#region Variables
	
	// For initializing the player.
	public GameObject playerPrefab;
	public Transform spawnPoint;
	
	// Triggers for going to other conditions.
	public MenuInteractivePart optionsTrigger;
	public MenuInteractivePart playTrigger;
	public MenuInteractivePart exitTrigger;
	
	private LogicPlayer player;
	/// <summary>
	/// Set and cleared only by the trigger callbacks; a trigger matching none of the three assigned
	/// parts changes no flag.
	/// </summary>
	private bool inPlayZone;
	private bool inOptionsZone;
	private bool inExitZone;
	
	private GamepadInputs inputs = new GamepadInputs();
	
	#endregion
	
	#region Accessors
	
	public LogicPlayer Player { get { return player; } }
	public bool InPlayZone { get { return inPlayZone; } }
	public bool InOptionsZone { get { return inOptionsZone; } }
	public bool InExitZone { get { return inExitZone; } }
	
	#endregion
	
	#region Unity Functions
	
	void Awake()
	{
		ObjectTracker.RegisterObject<MenuSceneController>( this );
	}
	
	void OnDestroy()
	{
		ObjectTracker.UnregisterObject<MenuSceneController>( this );
	}
	
	// Setup.
	void Start () 
	{
		// Initialize the player.
		PlayerSetupInfo setupInfo = new PlayerSetupInfo();
		setupInfo.inputType = GameSetupInfo.Instance.DefaultInputType;
	
		GameObject playerObj = Instantiate( playerPrefab, spawnPoint.position, spawnPoint.rotation );
		playerObj.name = "Player";
		
		player = playerObj.GetComponent<LogicPlayer>();
		player.Init( setupInfo, 0, true );
		
		// Restrict powers.
		player.ShootingEnabled = false;
		player.GrapplingHookEnabled = false;
		player.BootsEnabled = false;
	}
	
	// Update.
	void Update () 
	{
		// Skips all input handling while the player object is inactive; disabling the player
		// component in StopPlayerMovement does not make this return.
		if ( !player.gameObject.activeInHierarchy )
		{
			return;
		}
		
		// Check to see if we have pressed confirm while entering the scene.
		if ( player.Inputs.Jump )
		{
			// Options wins when both zones are set; the exit zone is entered through fire, not
			// jump.
			if ( inOptionsZone )
			{
				GoToOptions();
			}
			else if ( inPlayZone )
			{
				GoToPlayMenu();
			}
		}
		
		// Activate the start menu by pressing Back Button.
		Rewired.Player rewiredPlayer = player.Inputs.RewiredPlayer;
		
		// The back button opens the initial screen only when no menu screen is showing, so
		// pressing it again while a screen is open changes nothing.
		if ( rewiredPlayer != null && rewiredPlayer.GetButton( "Back Button" ) )
		{
			// Ignore if exiting the game.
			if ( !inExitZone || GameSetupInfo.Instance.DefaultInputType != InputType.Keyboard )
			{
				// With keyboard input the back button is ignored inside the exit zone, while other
				// input types open the screen there too.
				MenuManager menuManager = ObjectTracker.GetObject<MenuManager>();
				
				if ( menuManager.CurrScreenType == ScreenType.Invalid )
				{
					menuManager.ChangeScreen( ScreenType.InitialScreen );
				}
			}
		}
		
		// Check to see if we want to ask confirmation to exit the game.
		if ( inExitZone && player.Inputs.FireShot )
		{
			GoToConfirmExit();
		}
	}
	
	#endregion
	
	#region Menu Actions
	
	// Start screens.
	public void GoToOptions()
	{
		Logger.Log( "Show the options menu!" );
	
		MenuManager menuCont = ObjectTracker.GetObject<MenuManager>();
		menuCont.ChangeScreen( ScreenType.OptionsScreen );
		
		StopPlayerMovement();
	}
	
	public void GoToPlayMenu()
	{
		Logger.Log( "Show the play menu!" );
		
		MenuManager menuCont = ObjectTracker.GetObject<MenuManager>();
		menuCont.ChangeScreen( ScreenType.PlayGameScreen );
		
		StopPlayerMovement();
	}
	
	public void GoToConfirmExit()
	{
		Logger.Log("Show the confirm exit screen");
		
		MenuManager menuCont = ObjectTracker.GetObject<MenuManager>();
		menuCont.ChangeScreen( ScreenType.ConfirmExit );
		
		StopPlayerMovement();
	}
	
	// Back to the scene.
	public void GoBackToMenuScene()
	{
		// Leave the menu screen.
		MenuManager menuCont = ObjectTracker.GetObject<MenuManager>();
		// Invalid maps to no screen, so MenuManager closes the current screen and leaves none
		// active.
		menuCont.ChangeScreen( ScreenType.Invalid );
		
		ResumePlayerMovement();
	}
	
	// Leave the menu scene and actually start playing!
	public void StartPlaying()
	{
		GameSetupInfo.Instance.LoadNextLevel();
	}
	
	public void StopPlayerMovement()
	{
		// Inputs are reset when pausing and when resuming, so input state read before the change
		// is cleared.
		player.Inputs.Reset();
		player.CharController.enabled = false;
		// An animator speed of 0 holds the current animation frame until ResumePlayerMovement sets
		// it back to 1.
		player.Animator.speed = 0;
		player.enabled = false;
	}
	
	public void ResumePlayerMovement()
	{
		player.Inputs.Reset();
		player.CharController.enabled = true;
		player.Animator.speed = 1;
		player.enabled = true;
	}
	
	#endregion
	
	#region Trigger Callbacks
	
	public void PlayerEntersTrigger( MenuInteractivePart trigger )
	{
		// Compares references to the assigned parts, so each flag tracks one specific trigger.
		if ( trigger == optionsTrigger )
		{
			inOptionsZone = true;
		}
		else if ( trigger == playTrigger )
		{
			inPlayZone = true;
		}
		else if ( trigger == exitTrigger )
		{
			inExitZone = true;
		}
	}
	
	public void PlayerExitsTrigger( MenuInteractivePart trigger )
	{
		if ( trigger == optionsTrigger )
		{
			inOptionsZone = false;
		}
		else if ( trigger == playTrigger )
		{
			inPlayZone = false;
		}
		else if ( trigger == exitTrigger )
		{
			inExitZone = false;
		}
	}
	
	#endregion
}

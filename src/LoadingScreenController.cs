using UnityEngine;
using UnityEngine.SceneManagement;

// This class controls the logic for the loading screen.
public class LoadingScreenController : MonoBehaviour
{
	#region Variables
	
	// Number of celebrity sentences to pick from.
	public const int NumCelebSentences = 5;
	
	public UILabel loadingLabel;
	public UILabel celebSentenceLabel;
	public Transform progressBar;
	public UILabelWithButton finishLoadingSentence;
	
	// Are we loading the menu after the level?
	private bool loadingMenu;
	
	// Loading info.
	private bool				finishedLoading;
	private AsyncOperation		loadingOperationInfo;
	
	// For input.
	private InputType			inputType;
	private Rewired.Player		inputPlayer = null;
	private GamepadInputs		inputs = new GamepadInputs();
	
	#endregion
	
	#region Unity Events
	
	// Initialization.
	void Start()
	{
		// Load the new level.
		GameSetupInfo gameSetup = GameSetupInfo.Instance;
		string levelToLoad = gameSetup.levelToLoad;
		
		Logger.Log( LogChannels.Menus, "Loading scene: " + levelToLoad );
		
		// Loaded additively, so this screen stays on top until it destroys itself.
		loadingOperationInfo = SceneManager.LoadSceneAsync( levelToLoad, LoadSceneMode.Additive );
		// The menu scene closes the screen at once; any other level waits for a confirming input.
		loadingMenu = levelToLoad == GameConstants.MenusScene;
		finishedLoading = false;
		
		// Get the input type.
		inputType = gameSetup.DefaultInputType;
		inputPlayer = gameSetup.userInfo.RewiredPlayer;
		
		// Start the progress bar empty.
		progressBar.localScale = new Vector3( 0, 1, 1 );
		
		// Pick a random celeb sentence and set its text.
		int selected = Random.Range( 0, NumCelebSentences );
		// Random.Range with ints excludes the maximum, giving keys CELEBRITY_SENTENCE_0 through
		// CELEBRITY_SENTENCE_4.
		celebSentenceLabel.text = Localization.Get( string.Format( "CELEBRITY_SENTENCE_{0}", selected ) );
		
		// Disable the finished sentence for now.
		finishLoadingSentence.gameObject.SetActive( false );
	}
	
	// Update.
	void Update()
	{
		// Still loading?
		if ( !finishedLoading )
		{
			// Update the loading bar if we haven't finished yet.
			if ( !loadingOperationInfo.isDone )
			{
				progressBar.localScale = new Vector3( loadingOperationInfo.progress, 1, 1 );
			}
			
			// We just finished loading?
			else
			{
				// Update once more.
				progressBar.localScale = new Vector3( 1, 1, 1 );
				
				// We have finished loading.
				finishedLoading = true;
				
				// Just leave this screen?
				if ( loadingMenu )
				{
					// No pause and no prompt when the menu is the scene being loaded.
					Object.Destroy( gameObject );
				}
				
				// Let the user know and start pausing the game.
				else
				{
					// The button name depends on the input type.
					string buttonName = "A";
					
					GameSetupInfo gameSetup = GameSetupInfo.Instance;
					Rewired.Player inputPlayer = gameSetup.userInfo.RewiredPlayer;
		
					// The prompt says Space only for a keyboard user who has a Rewired player; all
					// other cases show A.
					if ( inputPlayer != null && gameSetup.DefaultInputType == InputType.Keyboard )
					{
						buttonName = "Space";
					}
					
					// Show the sentence.
					finishLoadingSentence.gameObject.SetActive( true );
					celebSentenceLabel.gameObject.SetActive( false );
					
					// Pause.
					Time.timeScale = 0;
				}
			}
		}
		
		// Wait for input.
		else
		{
			// Get the inputs.
			if ( inputPlayer != null )
			{
				// A Rewired player, when one is present, takes priority over the raw input type.
				inputs.Update( inputPlayer );
			}
			else 
			{
				inputs.Update( inputType );
			}
			
			// Leave this loading screen?
			bool leaveScreen = inputs.aPressed || inputs.startPressed || GameSetupInfo.Instance.wantsToGoBackToInitialScreen
							   || GameSetupInfo.Instance.wantsToGoToControllerDisconnectedScreen;
				
			if ( inputType == InputType.Keyboard )
			{
				leaveScreen |= Input.GetKey( KeyCode.Return );
			}
			
			if ( leaveScreen )
			{
				// Resume the game.
				Time.timeScale = 1;
				
				// Kill this.
				Object.Destroy( gameObject );
			}
			
			// Keep the game paused.
			else
			{
				// Time is re-zeroed every frame so anything that resets timeScale while waiting
				// cannot unpause the game.
				Time.timeScale = 0;
			}
		}
	}
	
	#endregion
}

/*
 * Runs a timed intro of a logo, then a warning text, then a loading screen, while the menus scene
 * loads additively in the background. Update advances a shared timer and dispatches on the
 * substate. Each fade-in, show and fade-out step reads the current state to decide which widgets
 * to tint. A finished fade-out moves to the next state and switches on that state's widgets
 * through StartNewState. On the loading screen the showing step starts the load once, and
 * UpdateAsyncLoading feeds its progress to the bar until it is done, then destroys this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroController : MonoBehaviour
{
	public enum State
	{
		Logo,
		Warning,
		Loading,
		Count
	}
	
	public enum SubState
	{
		FadingIn,
		Showing,
		FadingOut,
		Count
	}
	
	#region Variables
	
	
	public TextAsset localization;
	
	public UITexture logoTexture;
	public UITexture loadWarningTexture;
	public UILabel loadWarningLabel;
	public UITexture loadingGameTexture;
	
	public UIProgressBar loadingProgressBar;
	
	public float fadeTime = .5f;
	public float showTime = 2.0f;
	
	
	/// <summary>
	/// Which group of widgets is on screen; it advances Logo, Warning, Loading, one step per
	/// finished fade-out.
	/// </summary>
	private State state;
	private SubState substate;
	/// <summary>
	/// Seconds spent in the current substate, reset to zero at every substate change so each fade
	/// and show counts from zero.
	/// </summary>
	private float timer;
	
	/// <summary>
	/// Set when the menus load starts, so the loading screen's showing step starts it only on its
	/// first frame.
	/// </summary>
	private bool menusLoaded;
	/// <summary>
	/// Stays null until LoadMenus runs, and UpdateAsyncLoading does nothing while it is null.
	/// </summary>
	private AsyncOperation loadingOp;
	
	#endregion
	
	#region Startup/Shutdown
	
	void Awake()
	{
		ObjectTracker.RegisterObject<IntroController>( this );
	}
	
	void OnDestroy()
	{
		ObjectTracker.UnregisterObject<IntroController>( this );
	}
	
	#endregion
	
	#region Unity Events
	
	void Start()
	{
		// Black everything.
		logoTexture.color = new Color(0,0,0,0);
		loadWarningTexture.color = new Color(0,0,0,0);
		loadWarningLabel.color = new Color(0,0,0,0);
		loadingGameTexture.color = new Color(0,0,0,0);
		loadingProgressBar.backgroundWidget.color = new Color(0,0,0,0);
		loadingProgressBar.foregroundWidget.color = new Color(0,0,0,0);
		
		// Load localization.
		Localization.LoadCSV( localization, false );
		Localization.language = "ENGLISH"; 	
		// Comes after LoadCSV and the language are set, so the text is looked up in the loaded
		// table.
		loadWarningLabel.text = Localization.Get( "INTRO_SAVING_WARNING" );
		
		state = State.Logo;
		substate = SubState.FadingIn;
		timer = 0;
		
		// Runs after every widget is zeroed, so the widgets it switches on start fully
		// transparent.
		StartNewState( state );
		
		// Apply graphics options.
		GraphicsOptions options = GraphicsOptions.Instance;
		
		options.Load();
		options.Apply();
	}
	
	
	void Update () 
	{
		// Update the timer.
		float dt = Time.deltaTime;
		timer += dt;
		
		// Switch the state.
		switch ( substate )
		{
			case SubState.FadingIn:  	UpdateFadingIn(); break;
			case SubState.Showing:		UpdateShowing(); break;
			case SubState.FadingOut:	UpdateFadingOut(); break;
			default:
				DebugUtils.Assert( false, "Unknown substate: " + substate );
				break;
		}
		
		UpdateAsyncLoading();
	}
	
	#endregion
	
	#region Substate Update Functions
	
	void UpdateFadingIn()
	{
		// Fade in both textures simultaneously.
		float alpha = Mathf.Clamp01( timer / fadeTime );
		// For fadeTime 0.5, a timer of 0.25 gives alpha 0.5; the clamp holds alpha at 1 on the
		// frame the timer overshoots fadeTime.
		Color fadeColor = new Color( 1, 1, 1, alpha );
		
		switch ( state )
		{
			case State.Logo:
				logoTexture.color = fadeColor;
				break;
				
			case State.Warning:
				loadWarningTexture.color = fadeColor;
				loadWarningLabel.color = fadeColor;
				break;
			
			case State.Loading:
				loadingGameTexture.color = fadeColor;
				loadingProgressBar.backgroundWidget.color = fadeColor;
				loadingProgressBar.foregroundWidget.color = fadeColor;
				break;
			
			default:
				DebugUtils.Assert( false, "Unknown state: " + state );
				break;
		}
		
		// Change states?
		if ( timer >= fadeTime )
		{
			// We're done fading in.  Now we just want to show for a bit.
			substate = SubState.Showing;
			// Resetting here makes the show time count from the end of the fade.
			timer = 0;
		}
	}
	
	
	void UpdateFadingOut()
	{
		// Fade out both textures simultaneously.
		float alpha = 1-Mathf.Clamp01( timer / fadeTime );
		// Unlike fade-in, the colour channels fall with alpha, so widgets darken as they vanish;
		// at timer 0.125 of fadeTime 0.5 every channel is 0.75.
		Color fadeColor = new Color( alpha, alpha, alpha, alpha );
		
		switch ( state )
		{
			case State.Logo:
				logoTexture.color = fadeColor;
				break;
				
			case State.Warning:
				loadWarningTexture.color = fadeColor;
				loadWarningLabel.color = fadeColor;
				break;
			
			case State.Loading:
				loadingGameTexture.color = fadeColor;
				loadingProgressBar.backgroundWidget.color = fadeColor;
				loadingProgressBar.foregroundWidget.color = fadeColor;
				break;
			
			default:
				DebugUtils.Assert( false, "Unknown state: " + state );
				break;
		}
				
		// Change states?
		if ( timer >= fadeTime )
		{
			// We have to go to the next state.
			substate = SubState.FadingIn;
			// Relies on enum order; the loading state never reaches this because its showing step
			// never moves to FadingOut.
			state = state+1;
			StartNewState( state );
			timer = 0;
		}
	}
	
	
	void UpdateShowing()
	{
		// This check runs every frame of the loading screen's showing step, but menusLoaded lets
		// the load start only once.
		if ( state == State.Loading && !menusLoaded )
		{
			LoadMenus();
		}
		
		// The loading screen stays in Showing; it ends only when the load finishes and this object
		// is destroyed.
		if ( state != State.Loading )
		{
			// Be sure to fade when hitting a key.
			if ( timer >= showTime || Input.anyKey)
			{
				// Any held key skips the rest of the show time; with showTime 2 the screen
				// otherwise stays two seconds after its fade-in.
				substate = SubState.FadingOut;
				timer = 0;
			}
		}
	}
	#endregion
	
	#region Internal Helper Functions
	
	/// <summary>
	/// Switches on only the given state's widgets and switches off every other one; the parameter
	/// hides the field of the same name.
	/// </summary>
	void StartNewState( State state )
	{
		switch ( state )
		{
			case State.Logo:
				logoTexture.gameObject.SetActive( true );
				loadWarningTexture.gameObject.SetActive( false );
				loadWarningLabel.gameObject.SetActive( false );
				loadingGameTexture.gameObject.SetActive( false );
				loadingProgressBar.gameObject.SetActive( false );
				break;
				
			case State.Warning:
				logoTexture.gameObject.SetActive( false );
				loadWarningTexture.gameObject.SetActive( true );
				loadWarningLabel.gameObject.SetActive( true );
				loadingGameTexture.gameObject.SetActive( false );
				loadingProgressBar.gameObject.SetActive( false );
				break;
			
			case State.Loading:
				logoTexture.gameObject.SetActive( false );
				loadWarningTexture.gameObject.SetActive( false );
				loadWarningLabel.gameObject.SetActive( false );
				loadingGameTexture.gameObject.SetActive( true );
				loadingProgressBar.gameObject.SetActive( true );
				break;
			
			default:
				DebugUtils.Assert( false, "Unknown state: " + state );
				break;
		}
	}
	
	
	void LoadMenus()
	{
		DebugUtils.Assert( loadingOp == null, "Calling the load operation twice?" );
		
		if ( loadingOp != null )
		{
			// Already been called.
			return;
		}
		
		// Additive mode keeps the current scene loaded alongside the menus until this object
		// removes itself.
		loadingOp = SceneManager.LoadSceneAsync( GameConstants.MenusScene, LoadSceneMode.Additive );
		menusLoaded = true;
	}
	
	
	void UpdateAsyncLoading()
	{
		if ( loadingOp == null )
		{
			return;
		}
		
		if ( loadingOp.isDone )
		{
			// Only this object is destroyed, which also ends the per-frame loading checks.
			Object.Destroy( gameObject );
		}
		else if ( loadingProgressBar != null )
		{
			// AsyncOperation progress runs from 0 to 1, the same range the bar takes.
			loadingProgressBar.value = loadingOp.progress;
		}
	}
	
	#endregion
}

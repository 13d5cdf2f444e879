using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// What the next scene needs to know (user, input, level to play, lives) and the scene flow
/// between menu, cutscenes, loading screen and levels. A plain object created on first use, so it
/// lives across scene loads.
/// </summary>
public class GameSetupInfo
{
	/// <summary>
	/// The scene that shows progress while levelToLoad is loaded additively (LoadingScreenController).
	/// </summary>
	public const string LoadingScene = "loading";

	private static GameSetupInfo instance;

	public UserInfo userInfo = new UserInfo();
	/// <summary>
	/// Setup of each local player; only one is used.
	/// </summary>
	public PlayerSetupInfo[] players = new PlayerSetupInfo[] { new PlayerSetupInfo() };

	public GameType gameType;
	/// <summary>
	/// The level being played or about to be played ("chapter-level", e.g. "1-1").
	/// </summary>
	public string levelName = string.Empty;
	/// <summary>
	/// The scene the loading screen loads: a level, or GameConstants.MenusScene.
	/// </summary>
	public string levelToLoad = GameConstants.MenusScene;
	/// <summary>
	/// Lives the player starts the next level with.
	/// </summary>
	public int initialLives;

	// Requests read by the menu, levels, cutscenes and loading screen.
	public bool goToInitialScreen = false;
	public bool goToUserSignedOutScreen = false;
	public bool wantsToGoBackToInitialScreen = false;
	public bool wantsToGoToControllerDisconnectedScreen = false;

	private InputType defaultInputType = InputType.Keyboard;

	private GameSetupInfo()
	{
		players[0].inputType = defaultInputType;
		initialLives = Mathf.CeilToInt(0.5f * MaxLives);
	}

	public static GameSetupInfo Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameSetupInfo();
			}
			return instance;
		}
	}

	/// <summary>
	/// Input device of the user who joined; it is also the input type of the first player.
	/// </summary>
	public InputType DefaultInputType
	{
		get { return defaultInputType; }
		set
		{
			defaultInputType = value;
			players[0].inputType = value;
		}
	}

	/// <summary>
	/// The user's health capacity (5, raised by shop upgrades).
	/// </summary>
	public int MaxLives
	{
		get { return userInfo.storyModeInfo.MaxHealth; }
	}

	/// <summary>
	/// Goes back to the menu scene through the loading screen.
	/// </summary>
	public void LoadMenus()
	{
		levelToLoad = GameConstants.MenusScene;
		SceneManager.LoadScene(LoadingScene);
	}

	/// <summary>
	/// Starts levelName: first the cutscene that goes before it, if any (the cutscene then calls
	/// LoadNextLevelDirectly), else the level itself through the loading screen.
	/// </summary>
	public void LoadNextLevel()
	{
		string cutscene = GameConstants.GetCutsceneBeforeLevel(levelName);
		if (!string.IsNullOrEmpty(cutscene))
		{
			SceneManager.LoadScene(cutscene);
		}
		else
		{
			LoadNextLevelDirectly();
		}
	}

	/// <summary>
	/// Loads levelName through the loading screen, skipping any cutscene.
	/// </summary>
	public void LoadNextLevelDirectly()
	{
		levelToLoad = levelName;
		SceneManager.LoadScene(LoadingScene);
	}

	/// <summary>
	/// Goes back to the menu and opens its initial (join) screen.
	/// </summary>
	public void GoToInitialScreen()
	{
		goToInitialScreen = true;
		LoadMenus();
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// One test's run of the game: a reset engine with every scene builder registered, the profile folder
/// (LocalApplicationData, from XDG_DATA_HOME) in a temporary directory, a fresh profile joined on the keyboard as the
/// initial screen leaves it, the localization table loaded as the intro loads it, and the log and scene loads
/// recorded. Dispose restores the environment.
/// </summary>
public sealed class GameScope : IDisposable
{
	readonly string oldDataHome;
	readonly string dataHome;
	readonly Action<string, LoadSceneMode> onLoad;

	public readonly List<string> Logs = new List<string>();
	public readonly List<string> Loads = new List<string>();

	public GameScope()
	{
		EngineHost.Reset();
		Scenes.RegisterAll();
		dataHome = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataHome);
		oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
		EngineHost.Log = Logs.Add;
		onLoad = (name, mode) => Loads.Add(name);
		EngineHost.SceneLoaded += onLoad;

		Localization.LoadCSV(BootScenes.Localization);
		Localization.language = "ENGLISH";

		GameSetupInfo setup = GameSetupInfo.Instance;
		setup.userInfo = new UserInfo();
		setup.userInfo.RewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
		setup.DefaultInputType = InputType.Keyboard;
		setup.gameType = GameType.StoryMode;
		setup.levelName = string.Empty;
		setup.levelToLoad = GameConstants.MenusScene;
		setup.initialLives = Mathf.CeilToInt(0.5f * setup.MaxLives);
		setup.goToInitialScreen = false;
		setup.goToUserSignedOutScreen = false;
		setup.wantsToGoBackToInitialScreen = false;
		setup.wantsToGoToControllerDisconnectedScreen = false;
	}

	/// <summary>Where UserInfo.Save writes the profile.</summary>
	public string ProfilePath
	{
		get { return Path.Combine(dataHome, "Spheroids", "userinfo.bin"); }
	}

	/// <summary>Error lines logged (failed asserts, exceptions).</summary>
	public List<string> Errors
	{
		get { return Logs.FindAll(l => l.StartsWith("ERROR")); }
	}

	/// <summary>Runs frames until the condition holds (checked after each frame) or max frames have run; true if it held.</summary>
	public bool RunUntil(Func<bool> condition, int max)
	{
		for (int i = 0; i < max; i++)
		{
			EngineHost.Frame();
			if (condition())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Starts the level as the game does (story mode) and runs its first frame.</summary>
	public static GameManager StartLevel(string levelName)
	{
		GameSetupInfo setup = GameSetupInfo.Instance;
		setup.levelName = levelName;
		setup.gameType = GameType.StoryMode;
		Xunit.Assert.True(EngineHost.LoadFirstScene(levelName));
		EngineHost.Frame();
		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		Xunit.Assert.True(gameMgr.Initialized);
		return gameMgr;
	}

	/// <summary>Presses a key for the given frames, then releases it and runs one more frame.</summary>
	public static void Tap(KeyCode key, int frames)
	{
		Input.SetKey(key, true);
		EngineHost.Frames(frames);
		Input.SetKey(key, false);
		EngineHost.Frame();
	}

	public void Dispose()
	{
		EngineHost.SceneLoaded -= onLoad;
		EngineHost.Log = null;
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
		try
		{
			Directory.Delete(dataHome, true);
		}
		catch (IOException)
		{
		}
	}
}

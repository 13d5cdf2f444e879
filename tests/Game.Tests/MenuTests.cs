using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The menu jobs (J2-J8) and the loading screen (J10), played with keys on the menu and loading scenes
/// as the host builds them.
/// </summary>
public class MenuTests
{
	/// <summary>A scene that stands for a level in the loading-screen test.</summary>
	const string TestLevel = "menutests-level";

	// ---- helpers ----

	/// <summary>Loads the menu; unless joined, nobody has joined yet and the menu opens the join screen.</summary>
	static MenuManager StartMenu(bool joined)
	{
		if (!joined)
		{
			GameSetupInfo.Instance.userInfo.RewiredPlayer = null;
		}
		Assert.True(EngineHost.LoadFirstScene(MenuScene.Name));
		EngineHost.Frame();
		MenuManager menu = ObjectTracker.GetObject<MenuManager>();
		Assert.Equal(joined ? ScreenType.Invalid : ScreenType.InitialScreen, menu.CurrScreenType);
		return menu;
	}

	static MenuSceneController Hub
	{
		get { return ObjectTracker.GetObject<MenuSceneController>(); }
	}

	/// <summary>Runs until the menu shows the screen (none for Invalid) and takes input.</summary>
	static void WaitForScreen(GameScope game, MenuManager menu, ScreenType type)
	{
		Assert.True(game.RunUntil(() => menu.CurrScreenType == type && (menu.CurrScreen == null || menu.CurrScreen.ActiveAndNotFading), 120));
		// The screens ignore presses until their cooldown has passed.
		EngineHost.Frames(20);
	}

	static void Join(GameScope game, MenuManager menu)
	{
		WaitForScreen(game, menu, ScreenType.InitialScreen);
		GameScope.Tap(KeyCode.Return, 3);
		WaitForScreen(game, menu, ScreenType.Invalid);
	}

	/// <summary>Walks the menu player right until it stands in the zone at x.</summary>
	static void WalkTo(GameScope game, float x)
	{
		Transform player = Hub.Player.transform;
		Input.SetKey(KeyCode.RightArrow, true);
		Assert.True(game.RunUntil(() => player.position.x >= x - 1.0f, 300));
		Input.SetKey(KeyCode.RightArrow, false);
		EngineHost.Frames(10);
	}

	static void OpenZoneScreen(GameScope game, MenuManager menu, float x, ScreenType type)
	{
		WalkTo(game, x);
		GameScope.Tap(KeyCode.LeftControl, 3);
		WaitForScreen(game, menu, type);
	}

	// ---- tests ----

	// J2: with no profile yet, Return joins on the keyboard, signs in, and the failed load is replaced by a
	// fresh profile that is saved; the join screen then closes on the hub.
	[Fact]
	public void JoinSignsInAndCreatesTheProfile()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(false);
			InitialScreen screen = (InitialScreen)menu.GetScreen(ScreenType.InitialScreen);
			WaitForScreen(game, menu, ScreenType.InitialScreen);
			Assert.False(File.Exists(game.ProfilePath));

			Input.SetKey(KeyCode.Return, true);
			EngineHost.Frame();
			Assert.Equal("Loading user", screen.loadingUserLabel.text);
			Input.SetKey(KeyCode.Return, false);
			WaitForScreen(game, menu, ScreenType.Invalid);

			GameSetupInfo setup = GameSetupInfo.Instance;
			Assert.Same(Rewired.ReInput.players.GetPlayer(0), setup.userInfo.RewiredPlayer);
			Assert.Equal(InputType.Keyboard, setup.DefaultInputType);
			Assert.True(File.Exists(game.ProfilePath));
			Assert.Equal("SPHEROIDS_MENU", GenericUserManager.Instance.RichPresence);
			Assert.True(Hub.Player.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// S11: joining inits the hub player a second time; one jump still plays the jump sound once.
	[Fact]
	public void JumpAfterJoiningPlaysTheJumpSoundOnce()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(false);
			Join(game, menu);
			GameScope.Tap(KeyCode.LeftControl, 3);
			List<AudioSource> jumps = new List<AudioSource>(Object.FindObjectsOfType<AudioSource>());
			Assert.Single(jumps.FindAll(s => s.isPlaying && s.clip == Hub.Player.jumpSound));
		}
	}

	// J3 + J4: the player walks into the play zone (its hint shows), A opens the play screen, where a new
	// profile only offers New Game; New Game starts story mode at 1-1 through its cutscene.
	[Fact]
	public void PlayZoneOpensPlayGameAndNewGameStartsTheStory()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(true);
			WalkTo(game, MenuScene.PlayTriggerX);
			Assert.True(Hub.InPlayZone);
			Assert.True(Hub.playTrigger.menuInfo.activeSelf);

			GameScope.Tap(KeyCode.LeftControl, 3);
			WaitForScreen(game, menu, ScreenType.PlayGameScreen);
			PlayGameScreen screen = (PlayGameScreen)menu.CurrScreen;
			Assert.False(Hub.Player.enabled);
			Assert.False(screen.continueStoryButton.isEnabled);
			Assert.Equal(new[] { screen.newGameStoryButton.gameObject }, screen.iterativeWidgets);

			GameScope.Tap(KeyCode.LeftControl, 3);
			EngineHost.Frame();
			GameSetupInfo setup = GameSetupInfo.Instance;
			Assert.Equal("1-1", setup.levelName);
			Assert.Equal(GameType.StoryMode, setup.gameType);
			Assert.Equal(3, setup.initialLives);
			Assert.Contains("c_1-1", game.Loads);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J5: with two chapters unlocked, Select Chapter shows chapters 1 and 2 as unlocked (3 gray), browses them only
	// (wrapping round) and starts the chosen one's first level as a single level.
	[Fact]
	public void SelectChapterBrowsesUnlockedChaptersAndStartsOne()
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.userInfo.storyModeInfo.UpdateLastPlayedLevel("2-3");
			MenuManager menu = StartMenu(true);
			OpenZoneScreen(game, menu, MenuScene.PlayTriggerX, ScreenType.PlayGameScreen);
			Assert.Equal(3, menu.CurrScreen.iterativeWidgets.Length);
			GameScope.Tap(KeyCode.DownArrow, 3);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.DownArrow, 3);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.LeftControl, 3);
			WaitForScreen(game, menu, ScreenType.SelectLevelScreen);

			SelectLevelScreen screen = (SelectLevelScreen)menu.CurrScreen;
			Assert.Equal("Chapter 1: The Park", screen.selectedChapterLabel.text);
			Assert.Equal(1.0f, screen.levelImages[1].color.r, 3);
			Assert.Equal(0.5f, screen.levelImages[2].color.r, 3);
			GameScope.Tap(KeyCode.RightArrow, 3);
			Assert.Equal("Chapter 2: The Docks", screen.selectedChapterLabel.text);
			Assert.True(screen.levelImages[1].gameObject.activeSelf);
			Assert.False(screen.levelImages[0].gameObject.activeSelf);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.RightArrow, 3);
			Assert.Equal("Chapter 1: The Park", screen.selectedChapterLabel.text);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.LeftArrow, 3);
			Assert.Equal("Chapter 2: The Docks", screen.selectedChapterLabel.text);
			EngineHost.Frames(15);

			GameScope.Tap(KeyCode.LeftControl, 3);
			EngineHost.Frame();
			Assert.Equal("2-1", setup.levelName);
			Assert.Equal(GameType.PlayLevel, setup.gameType);
			Assert.Contains("c_2-1", game.Loads);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J6 (+ J2 with a saved profile): in the options the arrows change the focused volume at once; B saves
	// the profile and the graphics options; joining again in a new run loads the saved volumes.
	[Fact]
	public void OptionsChangeVolumesAndTheSavedProfileLoadsOnTheNextJoin()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(false);
			Join(game, menu);
			OpenZoneScreen(game, menu, MenuScene.OptionsTriggerX, ScreenType.OptionsScreen);
			OptionsScreen screen = (OptionsScreen)menu.CurrScreen;
			Assert.Equal(0.5f, screen.musicVolume.value, 3);
			Assert.Equal("1280 x 720", screen.resolutionButton.GetComponentInChildren<UILabel>().text);

			GameScope.Tap(KeyCode.RightArrow, 3);
			Assert.Equal(0.6f, screen.musicVolume.value, 3);
			Assert.Equal(0.6f, MusicManager.Instance.Volume, 3);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.DownArrow, 3);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.LeftArrow, 3);
			Assert.Equal(0.4f, screen.sfxVolume.value, 3);
			Assert.Equal(0.4f, ObjectTracker.GetObject<SFXManager>().volume, 3);
			EngineHost.Frames(15);

			File.Delete(game.ProfilePath);
			GameScope.Tap(KeyCode.LeftShift, 3);
			Assert.True(File.Exists(game.ProfilePath));
			Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(game.ProfilePath), "graphics.txt")));
			WaitForScreen(game, menu, ScreenType.Invalid);
			Assert.True(Hub.Player.enabled);

			// A new run: the engine restarts and the same user joins again.
			EngineHost.Reset();
			GameSetupInfo.Instance.userInfo = new UserInfo();
			menu = StartMenu(false);
			Join(game, menu);
			OptionsInfo options = GameSetupInfo.Instance.userInfo.optionsInfo;
			Assert.Equal(0.6f, options.MusicVolume, 3);
			Assert.Equal(0.4f, options.SFXVolume, 3);
			Assert.Equal(0.6f, MusicManager.Instance.Volume, 3);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J7: Credits opens from the options' last entry (saving the profile) and B goes back to the hub, not
	// to the options.
	[Fact]
	public void CreditsOpenFromOptionsAndGoBackToTheHub()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(true);
			OpenZoneScreen(game, menu, MenuScene.OptionsTriggerX, ScreenType.OptionsScreen);
			// Up from the first entry wraps round to the last, Credits.
			GameScope.Tap(KeyCode.UpArrow, 3);
			OptionsScreen options = (OptionsScreen)menu.CurrScreen;
			Assert.Equal(1.0f, options.labels[4].color.r, 3);
			Assert.Equal(0.5f, options.labels[0].color.r, 3);
			EngineHost.Frames(15);
			GameScope.Tap(KeyCode.LeftControl, 3);
			WaitForScreen(game, menu, ScreenType.CreditsScreen);
			Assert.True(File.Exists(game.ProfilePath));

			GameScope.Tap(KeyCode.LeftShift, 3);
			WaitForScreen(game, menu, ScreenType.Invalid);
			Assert.True(Hub.Player.enabled);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J8: in the exit zone, releasing B asks for confirmation; B goes back, and A (on release) quits.
	[Fact]
	public void ConfirmExitGoesBackOnBAndQuitsOnA()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(true);
			WalkTo(game, MenuScene.ExitTriggerX);
			Assert.True(Hub.InExitZone);
			GameScope.Tap(KeyCode.LeftShift, 3);
			WaitForScreen(game, menu, ScreenType.ConfirmExit);

			GameScope.Tap(KeyCode.LeftShift, 3);
			WaitForScreen(game, menu, ScreenType.Invalid);
			Assert.False(EngineHost.QuitRequested);

			GameScope.Tap(KeyCode.LeftShift, 3);
			WaitForScreen(game, menu, ScreenType.ConfirmExit);
			Input.SetKey(KeyCode.LeftControl, true);
			EngineHost.Frames(3);
			Assert.False(EngineHost.QuitRequested);
			Input.SetKey(KeyCode.LeftControl, false);
			EngineHost.Frame();
			Assert.True(EngineHost.QuitRequested);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J9: when the platform signs the user out (the host's input script raises it), the menu shows the signed-out
	// notice (the player stops), and Escape goes on to the join screen.
	[Fact]
	public void SignedOutNoticeGoesToTheJoinScreen()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(true);
			WaitForScreen(game, menu, ScreenType.Invalid);
			InputScript.Parse(new[] { "1 signout" }).Apply(1);
			WaitForScreen(game, menu, ScreenType.UserSigendOutScreen);
			Assert.False(GameSetupInfo.Instance.wantsToGoBackToInitialScreen);
			Assert.False(Hub.Player.enabled);

			GameScope.Tap(KeyCode.Escape, 3);
			WaitForScreen(game, menu, ScreenType.InitialScreen);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// J10: the loading screen shows a celebrity sentence and fills its bar while the level loads, then pauses
	// the game behind "press A" (the Return key's icon for a keyboard user) until Return is pressed.
	[Fact]
	public void LoadingScreenWaitsForAKeyOnceTheLevelHasLoaded()
	{
		using (GameScope game = new GameScope())
		{
			EngineHost.RegisterScene(TestLevel, () => new GameObject("TestLevel"));
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.levelName = TestLevel;
			setup.LoadNextLevelDirectly();
			EngineHost.Frames(2);
			LoadingScreenController loading = Object.FindObjectOfType<LoadingScreenController>();
			Assert.StartsWith("\"", loading.celebSentenceLabel.text);
			Assert.False(loading.finishLoadingSentence.gameObject.activeSelf);

			Assert.True(game.RunUntil(() => loading.finishLoadingSentence.gameObject.activeSelf, 30));
			Assert.Contains(TestLevel, EngineHost.LoadedSceneNames);
			Assert.Equal(1.0f, loading.progressBar.localScale.x);
			Assert.False(loading.celebSentenceLabel.gameObject.activeSelf);
			EngineHost.Frames(10);
			Assert.Equal("keyEnter", loading.finishLoadingSentence.buttonSprite.spriteName);
			Assert.Equal(0.0f, Time.timeScale);
			Assert.True(loading != null);

			GameScope.Tap(KeyCode.Return, 3);
			Assert.Equal(1.0f, Time.timeScale);
			Assert.True(loading == null);
			Assert.Contains(TestLevel, EngineHost.LoadedSceneNames);
			Assert.Empty(EngineHost.Exceptions);
		}
	}

	// A screen faded in at once (ForceInstantFadeIn) ends its fade-in as a finished fade does: its buttons take the
	// mouse again, the first entry has focus and the arrows move it.
	[Fact]
	public void AScreenFadedInAtOnceTakesFocusAndTheArrows()
	{
		using (GameScope game = new GameScope())
		{
			MenuManager menu = StartMenu(true);
			WaitForScreen(game, menu, ScreenType.Invalid);
			menu.ChangeScreen(ScreenType.OptionsScreen);
			OptionsScreen screen = (OptionsScreen)menu.CurrScreen;
			screen.ForceInstantFadeIn();
			Assert.True(screen.resolutionButton.isEnabled);
			Assert.Equal(1.0f, screen.labels[0].color.r, 3);

			EngineHost.Frames(20);
			GameScope.Tap(KeyCode.DownArrow, 3);
			Assert.Equal(1.0f, screen.labels[1].color.r, 3);
			Assert.Equal(0.5f, screen.labels[0].color.r, 3);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}

using UnityEngine;

/// <summary>
/// The "menu" scene: a small hub the menu player walks (floor, walls, the play, options and exit
/// triggers in that order along x) under MenuManager and its seven screens, with the NGUI callbacks
/// wired to the screens' handlers as the Unity scene wires them. Also the managers the menu code looks
/// up (MusicManager when none survives from before, SFXManager, FadeEffect, EventSystem).
/// </summary>
public static class MenuScene
{
	public const string Name = "menu";

	/// <summary>Seconds each screen fades in and out.</summary>
	public const float ScreenFadeTime = 0.25f;

	/// <summary>Floor top is y = 0 between the walls; the player spawns at x = 0.</summary>
	public const float FloorLeft = -60.0f;
	public const float FloorRight = 140.0f;
	public static readonly Vector3 SpawnPosition = new Vector3(0.0f, 0.0f, 0.0f);

	/// <summary>Centres of the three trigger zones along x (each TriggerWidth wide).</summary>
	public const float PlayTriggerX = 30.0f;
	public const float OptionsTriggerX = 60.0f;
	public const float ExitTriggerX = 90.0f;
	public const float TriggerWidth = 12.0f;

	public static void Register()
	{
		EngineHost.RegisterScene(Name, Build);
	}

	public static void Build()
	{
		// Nobody has joined yet (boot, or the menu started directly): the menu opens the join screen.
		// Later menu loads (back from a level) go straight to the hub.
		GameSetupInfo setup = GameSetupInfo.Instance;
		if (setup.userInfo.RewiredPlayer == null)
		{
			setup.goToInitialScreen = true;
		}

		// Created before MenuManager, whose Init plays the menu theme through MusicManager.Instance
		// (set in MusicManager.Start, and Starts run in creation order).
		EnsureMusicManager();
		SFXManager sfx = BootScenes.Make<SFXManager>("SFXManager", null);
		sfx.poolSize = 20;
		sfx.customRestrictions = new SFXManager.SoundTimeRestrictions[0];
		BootScenes.Make<FadeEffect>("FadeEffect", null);
		BootScenes.Make<UnityEngine.EventSystems.EventSystem>("EventSystem", null);

		BuildHub();

		// MenuSceneController before MenuManager: the first screen stops the player, which the
		// controller's Start instantiates.
		MenuSceneController controller = BootScenes.Make<MenuSceneController>("MenuSceneController", null);
		controller.playerPrefab = PlayerPrefab.Build();
		controller.spawnPoint = new GameObject("SpawnPoint").transform;
		controller.spawnPoint.position = SpawnPosition;
		controller.playTrigger = Trigger("PlayTrigger", PlayTriggerX, "Press A to play");
		controller.optionsTrigger = Trigger("OptionsTrigger", OptionsTriggerX, "Press A for options");
		controller.exitTrigger = Trigger("ExitTrigger", ExitTriggerX, "Press B to quit");

		MenuManager manager = BootScenes.Make<MenuManager>("MenuManager", null);
		manager.localizationFile = BootScenes.Localization;
		Transform root = manager.transform;
		BuildInitialScreen(root);
		BuildPlayGameScreen(root);
		BuildSelectLevelScreen(root);
		BuildOptionsScreen(root);
		BuildCreditsScreen(root);
		BuildConfirmExitScreen(root);
		BuildUserSignedOutScreen(root);
	}

	/// <summary>
	/// The music player lives across scene loads (DontDestroyOnLoad in its Start); a new one is made
	/// only when none is alive. One menu theme and one theme per chapter, as blank clips.
	/// </summary>
	public static void EnsureMusicManager()
	{
		if (MusicManager.Instance != null || Object.FindObjectOfType<MusicManager>() != null)
		{
			return;
		}
		MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
		music.menuClips = new AudioClip[] { AudioClip.Create("MenuTheme", 120.0f) };
		for (int i = 0; i < music.chapterClips.Length; i++)
		{
			music.chapterClips[i] = AudioClip.Create("Chapter" + (i + 1) + "Theme", 150.0f);
		}
	}

	static void BuildHub()
	{
		int platforms = LayerMask.NameToLayer("Platforms");
		float width = FloorRight - FloorLeft;
		Solid("Floor", new Vector2(FloorLeft + width / 2, -2.0f), new Vector2(width + 8.0f, 4.0f), platforms);
		Solid("LeftWall", new Vector2(FloorLeft - 2.0f, 30.0f), new Vector2(4.0f, 60.0f), platforms);
		Solid("RightWall", new Vector2(FloorRight + 2.0f, 30.0f), new Vector2(4.0f, 60.0f), platforms);
	}

	static void Solid(string name, Vector2 center, Vector2 size, int layer)
	{
		BoxCollider2D box = BootScenes.Make<BoxCollider2D>(name, null);
		box.size = size;
		box.transform.position = new Vector3(center.x, center.y, 0.0f);
		box.gameObject.layer = layer;
	}

	/// <summary>A trigger zone standing on the floor, with its hint label shown while the player is inside.</summary>
	static MenuInteractivePart Trigger(string name, float x, string hint)
	{
		MenuInteractivePart part = BootScenes.Make<MenuInteractivePart>(name, null);
		part.transform.position = new Vector3(x, 0.0f, 0.0f);
		part.gameObject.layer = LayerMask.NameToLayer("Triggers");
		BoxCollider2D box = part.gameObject.AddComponent<BoxCollider2D>();
		box.isTrigger = true;
		box.size = new Vector2(TriggerWidth, 20.0f);
		box.offset = new Vector2(0.0f, 10.0f);
		UILabel info = Label(name + "Info", part.transform, hint);
		info.transform.localPosition = new Vector3(0.0f, 24.0f, 0.0f);
		info.gameObject.SetActive(false);
		part.menuInfo = info.gameObject;
		return part;
	}

	// ---- screens ----

	/// <summary>
	/// A screen under the menu manager, hidden until MenuManager activates it, with one panel that
	/// slides (UIOffsetFading) and fades (UIAlphaFading) all of the screen's widgets.
	/// </summary>
	static T Screen<T>(string name, Transform parent, out Transform panel) where T : BaseScreen
	{
		T screen = BootScenes.Make<T>(name, parent);
		screen.iterativeWidgets = new GameObject[0];
		screen.changeFocusSound = AudioClip.Create("ChangeFocus", 0.1f);
		UIOffsetFading slide = BootScenes.Make<UIOffsetFading>("Panel", screen.transform);
		slide.fadeInTime = ScreenFadeTime;
		slide.fadeOutTime = ScreenFadeTime;
		slide.interpType = InterpolationType.Linear;
		slide.hiddenOffset = new Vector3(0.0f, -40.0f, 0.0f);
		UIAlphaFading fade = slide.gameObject.AddComponent<UIAlphaFading>();
		fade.fadeInTime = ScreenFadeTime;
		fade.fadeOutTime = ScreenFadeTime;
		fade.ignoreWidgets = new UIWidget[0];
		screen.gameObject.SetActive(false);
		panel = slide.transform;
		return screen;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = BootScenes.Make<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static UIButton Button(string name, Transform parent, string text, MonoBehaviour target, string handler)
	{
		UIButton button = BootScenes.Make<UIButton>(name, parent);
		Label(name + "Label", button.transform, text);
		button.onClick.Add(new EventDelegate(target, handler));
		return button;
	}

	static UISlider Slider(string name, Transform parent, MonoBehaviour target, string handler)
	{
		UISlider slider = BootScenes.Make<UISlider>(name, parent);
		slider.backgroundWidget = BootScenes.Make<UISprite>("Background", slider.transform);
		slider.foregroundWidget = BootScenes.Make<UISprite>("Foreground", slider.transform);
		slider.onChange.Add(new EventDelegate(target, handler));
		return slider;
	}

	static UIToggle Toggle(string name, Transform parent, MonoBehaviour target, string handler)
	{
		UIToggle toggle = BootScenes.Make<UIToggle>(name, parent);
		BootScenes.Make<UISprite>("Checkmark", toggle.transform);
		toggle.onChange.Add(new EventDelegate(target, handler));
		return toggle;
	}

	static void BuildInitialScreen(Transform root)
	{
		Transform panel;
		InitialScreen screen = Screen<InitialScreen>("InitialScreen", root, out panel);
		Label("JoinPrompt", panel, "Press Start (Return) to join");
		screen.leftIcon = BootScenes.Make<UISprite>("LeftIcon", panel);
		screen.rightIcon = BootScenes.Make<UISprite>("RightIcon", panel);
		screen.centerIcon = BootScenes.Make<UISprite>("CenterIcon", panel);
		screen.loadingUserLabel = Label("LoadingUserLabel", panel, string.Empty);
	}

	static void BuildPlayGameScreen(Transform root)
	{
		Transform panel;
		PlayGameScreen screen = Screen<PlayGameScreen>("PlayGameScreen", root, out panel);
		Label("Title", panel, "Play");
		screen.continueStoryButton = Button("ContinueButton", panel, "Continue", screen, "OnContinue");
		screen.newGameStoryButton = Button("NewGameButton", panel, "New Game", screen, "OnNewGame");
		screen.selectChapterButton = Button("SelectChapterButton", panel, "Select Chapter", screen, "OnSelectChapter");
		screen.iterativeWidgets = new GameObject[]
		{
			screen.continueStoryButton.gameObject,
			screen.newGameStoryButton.gameObject,
			screen.selectChapterButton.gameObject,
		};
	}

	/// <summary>
	/// The screen reads A/B release and left/right itself, so its back button is for the mouse only:
	/// in the focus list, the press that starts a chapter would click it first.
	/// </summary>
	static void BuildSelectLevelScreen(Transform root)
	{
		Transform panel;
		SelectLevelScreen screen = Screen<SelectLevelScreen>("SelectLevelScreen", root, out panel);
		Label("Title", panel, "Select Chapter");
		screen.selectedChapterLabel = Label("SelectedChapterLabel", panel, string.Empty);
		screen.levelImages = new UITexture[GameConstants.NumChapters];
		for (int i = 0; i < screen.levelImages.Length; i++)
		{
			screen.levelImages[i] = BootScenes.Make<UITexture>("Chapter" + (i + 1) + "Image", panel);
		}
		screen.backButton = Button("BackButton", panel, "Back", screen, "OnGoBack");
	}

	static void BuildOptionsScreen(Transform root)
	{
		Transform panel;
		OptionsScreen screen = Screen<OptionsScreen>("OptionsScreen", root, out panel);
		Label("Title", panel, "Options");
		UILabel musicLabel = Label("MusicVolumeLabel", panel, "Music volume");
		screen.musicVolume = Slider("MusicVolume", panel, screen, "OnMusicVolumeChanged");
		UILabel sfxLabel = Label("SFXVolumeLabel", panel, "SFX volume");
		screen.sfxVolume = Slider("SFXVolume", panel, screen, "OnSFXVolumeChanged");
		screen.resolutionLabel = Label("ResolutionLabel", panel, "Resolution");
		screen.resolutionButton = Button("ResolutionButton", panel, string.Empty, screen, "OnChangeResolution");
		UILabel fullscreenLabel = Label("FullscreenLabel", panel, "Fullscreen");
		screen.fullscreenCheckbox = Toggle("FullscreenCheckbox", panel, screen, "OnFullscreen");
		screen.creditsButton = Button("CreditsButton", panel, "Credits", screen, "OnGoToCredits");
		screen.audioSourceCheckbox = Toggle("AudioSourceCheckbox", panel, screen, "OnSwitchAudioSourceWiiU");
		Label("AudioSourceLabel", screen.audioSourceCheckbox.transform, "Audio from the GamePad");
		screen.iterativeWidgets = new GameObject[]
		{
			screen.musicVolume.gameObject,
			screen.sfxVolume.gameObject,
			screen.resolutionButton.gameObject,
			screen.fullscreenCheckbox.gameObject,
			screen.creditsButton.gameObject,
		};
		// Matched to iterativeWidgets by index: the focused row's caption is drawn white.
		screen.labels = new UILabel[]
		{
			musicLabel,
			sfxLabel,
			screen.resolutionLabel,
			fullscreenLabel,
			screen.creditsButton.GetComponentInChildren<UILabel>(true),
		};
	}

	static void BuildCreditsScreen(Transform root)
	{
		Transform panel;
		Screen<CreditsScreen>("CreditsScreen", root, out panel);
		Label("Title", panel, "Credits");
		Label("Thanks", panel, "Thanks for playing!");
		Label("BackHint", panel, "B: back");
	}

	/// <summary>The screen reads A/B release itself; its buttons answer mouse clicks.</summary>
	static void BuildConfirmExitScreen(Transform root)
	{
		Transform panel;
		ConfirmExitScreen screen = Screen<ConfirmExitScreen>("ConfirmExitScreen", root, out panel);
		Label("Question", panel, "Do you want to quit the game?");
		Button("YesButton", panel, "A: Yes", screen, "OnExitGame");
		Button("NoButton", panel, "B: No", screen, "OnGoBackToMenu");
	}

	static void BuildUserSignedOutScreen(Transform root)
	{
		Transform panel;
		UserSignedOutScreen screen = Screen<UserSignedOutScreen>("UserSignedOutScreen", root, out panel);
		Label("Message", panel, "You have been signed out.");
		Button("OkButton", panel, "B: back to the start screen", screen, "OnGoToInitialScreen");
	}
}

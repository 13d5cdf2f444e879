/*
 * GameManager runs one level, from spawning the player through power-ups and pause screens to
 * leaving for the next level or the menus. Start passes the GameSetupInfo singleton to Init, which
 * spawns one player, finds the scene's HUD, UI manager, camera and level manager, resets time
 * bending and records when play began. Each frame, Update runs DoUpdate, which handles pause
 * requests, power-up timers and sound-pitch decay, and then checks cheat keys. The pause, shop and
 * resume calls switch the Rewired keyboard maps and TimeBendingManager's DefaultTimeScale
 * together. Both power-ups write the shared ballTimeScale, and stop time outranks slow down.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using System.Linq;


public class GameManager : MonoBehaviour {

	public Transform spawnPoint;
	public GameObject playerPrefab;
	
	/// <summary>
	/// Scene name that GoToNextLevel loads, and in story mode also saves as the last played level.
	/// </summary>
	public string nextLevel = "menu";

	public bool grapplingHookEnabled = true;
	public bool bootsEnabled = true;
	/// <summary>
	/// Each UpgradeBallPopPitch call adds this amount, so three quick pops give 1.15. The pitch
	/// falls back to 1 after timeToResetBallPopPitch seconds pass with no further pop.
	/// </summary>
	public float pitchIncreasePerBall = 0.05f;
	public float timeToResetBallPopPitch = 3f;

	public float pitchIncreasePerCoin = 0.05f;
	public float timeToResetCoinPitch = 3f;

	// Parameters for stopped time power up.
	// From 0f to 1f.
	public float stopTimeDesaturation = 0.5f;

	// The time (in seconds) before the power up ends during which the desaturation fades out.
	public float stopTimeDesaturationTimeToStop = 2.0f; 
		
	/// <summary>
	/// Set by Init so that any later call to Init returns at once.
	/// </summary>
	private bool initialized;
	private bool paused;
	private Health health;
	private HUD hud;
	private LevelManager levelMgr;
	private InGameUIManager uiManager;
	private GameCamera gameCamera;
	private LogicPlayer[] players;
	private Transform activeRespawnPoint;

	private bool slowDownPowerUpActive;
	private bool stopTimePowerUpActive;
	private float slowDownPowerUpTimer;
	private float stopTimePowerUpTimer;
	/// <summary>
	/// Set to 1 for normal speed, 0 while stop time runs, and a slow-down multiplier otherwise.
	/// Other code reads it through BallTimeScale.
	/// </summary>
	private float ballTimeScale = 1f;

	/// <summary>
	/// Counts up in unpaused frames only, and is cleared by each pitch upgrade.
	/// </summary>
	private float ballPopTimer;
	private float ballPopPitch = 1.0f;
	private float coinPitchTimer;
	private float coinPitch = 1.0f;

	private string levelName = string.Empty;


	/// <summary>
	/// Taken from realtimeSinceStartup, so the measured play time includes paused time and ignores
	/// Time.timeScale.
	/// </summary>
	private float timeStartPlayingLevel;
	private int coinsCollected;

	public event MoveToPositionDelegate PlayerRespawned;
	
	public Health HealthSystem { get { return health; } }
	public HUD Hud { get { return hud; } }
	public bool Initialized { get { return initialized; } }
	public bool Paused { get { return paused; } }
	public float BallTimeScale { get { return ballTimeScale; } }
	public LevelManager LevelMgr { get { return levelMgr; }	}
	public InGameUIManager UIManager { get { return uiManager; } }
	public GameCamera GameCam { get { return gameCamera; } }
	public int NumPlayers { get { return players.Length; } }
	public LogicPlayer[] Players { get { return players; } }
	public LogicPlayer Player1 { get { return players[0];  } }
	/// <summary>
	/// Init creates a one-element players array, so this returns null.
	/// </summary>
	public LogicPlayer Player2 { get { return players.Length > 1 ? players[1] : null; } }
	public Transform ActiveRespawnPoint { get { return activeRespawnPoint; } }


	public float BallPopPitch { get { return ballPopPitch; } }
	public float CoinPitch { get { return coinPitch; } }

	public int CoinsCollected {
		get {
			return coinsCollected;
		}
		set {
			coinsCollected = value;
		}
	}


	// Use this for initialization
	void Awake ()
	{
		ObjectTracker.RegisterObject<GameManager>(this);
	}

	private void OnDestroy()
	{
		ObjectTracker.UnregisterObject<GameManager>(this);
	}

	void Start ()
	{
		GameSetupInfo setupInfo = GameSetupInfo.Instance;
		Init(setupInfo);
	}

	// Update is called once per frame
	void Update () {
		float dt = Time.deltaTime;
		DoUpdate(dt);
		UpdateCheats();
	}

	public void Init(GameSetupInfo setupInfo)
	{
		if (initialized)
		{
			return;
		}
		// Caps the frame delta to GameConstants.MaximumDeltaTime, so one long frame cannot push
		// the timers far ahead.
		Time.maximumDeltaTime = GameConstants.MaximumDeltaTime;
		initialized = true;
		// Uses an existing Health component if there is one, otherwise adds a new one.
		// OnOutOfHealth is then subscribed to it.
		health = GetComponent<Health>();
		if (health == null) {
			health = gameObject.AddComponent<Health>();
		}
		health.Init(setupInfo);
		health.OutOfHealth += OnOutOfHealth;

		players = new LogicPlayer[1];
		// Instantiate players
		GameObject instance = Instantiate(playerPrefab, spawnPoint.position, spawnPoint.rotation);
		instance.name = "Player 1";
		players[0] = instance.GetComponent<LogicPlayer>();
		
		players[0].Init(setupInfo.players[0], 0, true);
		players[0].GrapplingHookEnabled = grapplingHookEnabled;
		players[0].BootsEnabled = bootsEnabled;

		// Nothing checks the HUD, UI manager or camera for null, so the scene must contain each of
		// them.
		levelMgr = GameObject.FindObjectOfType<LevelManager>();
		hud = GameObject.FindObjectOfType<HUD>();
		hud.EnergyBarActive = bootsEnabled;

		uiManager = GameObject.FindObjectOfType<InGameUIManager>();
		uiManager.Init(this);

		gameCamera = GameObject.FindObjectOfType<GameCamera>();
		gameCamera.Init(this, players[0]);
		
		activeRespawnPoint = spawnPoint;

		// Creates the TimeBendingManager if needed before Reset. Time.timeScale is global, so it
		// is also set back to 1 here.
		if (TimeBendingManager.Instance == null)
		{
			TimeBendingManager.Create();
		}
		TimeBendingManager.Instance.Reset();
		Time.timeScale = 1f;
		ballTimeScale = 1f;

		SwitchControllerRewiredMaps(false);

		levelName = setupInfo.levelName;
		coinsCollected = 0;
    	timeStartPlayingLevel = Time.realtimeSinceStartup;

	    // In story mode this level is saved as the last played level as soon as it starts.
	    if (setupInfo.gameType == GameType.StoryMode)
		{
			setupInfo.userInfo.storyModeInfo.UpdateLastPlayedLevel(levelName);
			UserInfo.Save(setupInfo.userInfo, setupInfo.DefaultInputType, null);
		}		

		GenericUserManager gum = GenericUserManager.Instance;
		if (gum != null)
		{
			gum.SetRichPresenceString(GameConstants.RichPresenceStringGame);
		}

		MusicManager musicManager = MusicManager.Instance;
		if (musicManager != null)
		{
			musicManager.PlayGameTheme(GameSetupInfo.Instance.levelName);
		}
	}

	public void GoBackToMenu(){
	    GameEventsSystem geSystem = GameEventsSystem.Instance;
	    if (geSystem != null)
	    {
	        // Play time is rounded to whole seconds, so 61.6 s is reported as 62.
	        float timePlaying = Time.realtimeSinceStartup - timeStartPlayingLevel;
	        int timePlayingInSecs = Mathf.RoundToInt(timePlaying);
	        geSystem.TriggerLevelExitEvent(timePlayingInSecs, coinsCollected);
	    }

		//Save progress
		GameSetupInfo setupInfo = GameSetupInfo.Instance;
		UserInfo.Save(setupInfo.userInfo, setupInfo.DefaultInputType, null);

		setupInfo.LoadMenus();
	}

	public void GoBackToInitialScreen(){
		GameEventsSystem geSystem = GameEventsSystem.Instance;
		if (geSystem != null) {

			float timePlaying = Time.realtimeSinceStartup - timeStartPlayingLevel;
			int timePlayingInSecs = Mathf.RoundToInt(timePlaying);
			geSystem.TriggerLevelExitEvent (timePlayingInSecs, coinsCollected);
		}
		GameSetupInfo setupInfo = GameSetupInfo.Instance;
		setupInfo.GoToInitialScreen();
	}

	/// <summary>
	/// Time.timeScale is global, so it and the time-bending state are set back to normal before the
	/// level reloads.
	/// </summary>
	public void RestartLevel()
	{
		Time.timeScale = 1f;
		TimeBendingManager.Instance.Reset();
		ballTimeScale = 1f;

		slowDownPowerUpActive = false;
		stopTimePowerUpActive = false;

		slowDownPowerUpTimer = 0f;
		stopTimePowerUpTimer = 0f;

		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		gameSetupInfo.LoadNextLevelDirectly();
	}



	public void GoToNextLevel()
	{
		GameSetupInfo setupInfo = GameSetupInfo.Instance;

		GameEventsSystem geSystem = GameEventsSystem.Instance;
		if (geSystem != null)
		{
            float timePlaying = Time.realtimeSinceStartup - timeStartPlayingLevel;
            int timePlayingInSecs = Mathf.RoundToInt(timePlaying);
            geSystem.TriggerLevelExitEvent(timePlayingInSecs, coinsCollected);
			geSystem.TriggerLevelFinishedEvent(levelName);

			//Only story mode counts to game progress
			if (setupInfo.gameType == GameType.StoryMode)
			{
				StoryModeInfo storyModeInfo = setupInfo.userInfo.storyModeInfo;
				// One level ahead of the saved last level, out of 32. For example, LastPlayedLevel
				// 7 gives level 8 and 8 × 100 / 32 = 25 %. This runs before
				// UpdateLastPlayedLevel(nextLevel) below changes the saved value.
				int currentLevel  = storyModeInfo.LastPlayedLevel + 1;
				float gameProgress = currentLevel * 100f / 32f;
				Logger.Log(LogChannels.GameLogic, "Updating progress. Level " + currentLevel + " / " + 32 + ": " + gameProgress + " %");
				geSystem.SendGameProgress(gameProgress);
			}
		}

		// In story mode progress is saved with the next level before loading it, so quitting during
		// the load resumes there.
		if (setupInfo.gameType == GameType.StoryMode)
		{
			setupInfo.userInfo.storyModeInfo.UpdateLastPlayedLevel(nextLevel);
		}
		UserInfo.Save(setupInfo.userInfo, setupInfo.DefaultInputType, null);

		// Carries the remaining lives into the next level, with at least 1.
		setupInfo.initialLives = Mathf.Max(1, health.LivesLeft);
		setupInfo.levelName = nextLevel;	

		setupInfo.LoadNextLevel();
	}

	/// <summary>
	/// Acts only when a Rewired player exists and the default input type is Controller. When true,
	/// the keyboard "UI" map is enabled and "Default" is disabled; when false, the reverse.
	/// </summary>
	private void SwitchControllerRewiredMaps(bool useMenuMap)
	{
		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		Rewired.Player player = gameSetupInfo.userInfo.RewiredPlayer;
		if (player != null && gameSetupInfo.DefaultInputType == UserInputType.Controller)
		{
			player.controllers.maps.SetMapsEnabled(useMenuMap, ControllerType.Keyboard, "UI");
			player.controllers.maps.SetMapsEnabled(!useMenuMap, ControllerType.Keyboard, "Default");
		}
	}

	public void PauseGame()
	{
		if (!paused) {
			uiManager.SwapScreens (InGameUIScreenType.PauseScreen);
			SwitchControllerRewiredMaps(true);
			
			paused = true;
			// Pauses through TimeBendingManager's DefaultTimeScale rather than Time.timeScale.
			TimeBendingManager.Instance.DefaultTimeScale = 0f;
		}
	}

	/// <summary>
	/// Returns false and changes nothing if the game is already paused.
	/// </summary>
	public bool ShowShopScreen()
	{
		bool didShowShopScreen = false;
		if (!paused) {
			uiManager.SwapScreens (InGameUIScreenType.ShopScreen);
			SwitchControllerRewiredMaps(true);
			
			paused = true;
			TimeBendingManager.Instance.DefaultTimeScale = 0f;

			didShowShopScreen = true;
		}

		return didShowShopScreen;
	}

	/// <summary>
	/// Does not check paused, so any call returns to the HUD with the game map and a time scale of
	/// 1.
	/// </summary>
	public void ResumeGame()
	{
		uiManager.SwapScreens (InGameUIScreenType.HUD);
		SwitchControllerRewiredMaps(false);

		paused = false;
		TimeBendingManager.Instance.DefaultTimeScale = 1f;
	}

	/// <summary>
	/// Unlike PauseGame, this does not switch the input maps to the menu map.
	/// </summary>
	public void ShowControllerDisconnectedScreen()
	{
		paused = true;
		TimeBendingManager.Instance.DefaultTimeScale = 0f;
		uiManager.SwapScreens (InGameUIScreenType.ControllerDisconnected);
	}

	private void DoUpdate(float dt)
	{
		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		// These are one-shot request flags, cleared as they are handled. If both are set in the
		// same frame, the initial-screen request wins and the other waits a frame.
		if (gameSetupInfo.wantsToGoBackToInitialScreen) {
			gameSetupInfo.wantsToGoBackToInitialScreen = false;
			gameSetupInfo.userInfo.GoBackToInitialScreen();
		} else if (gameSetupInfo.wantsToGoToControllerDisconnectedScreen) {
			gameSetupInfo.wantsToGoToControllerDisconnectedScreen = false;
			ShowControllerDisconnectedScreen();
		}

		if (!paused) {
						
			bool pausePressed = false;
			// Stops at the first player whose pause input is set.
			for (int i =0; i < players.Length && !pausePressed; ++i)
			{
				pausePressed = players[i].Inputs.Pause;
			}
			
			if (pausePressed)
			{
				PauseGame();
			}

			// Power-up and pitch timers advance only while the game is unpaused.
			UpdatePowerUp(dt);
			UpdateSoundPitching(dt);
		}
	}

	private void UpdateSoundPitching(float dt)
	{
		ballPopTimer += dt;
		if (ballPopTimer > timeToResetBallPopPitch) {
			ballPopPitch = 1f;
		}

		coinPitchTimer += dt;
		if (coinPitchTimer > timeToResetCoinPitch) {
			coinPitch = 1f;
		}
	}

	private void UpdateCheats()
	{
		// Holding Ctrl+Shift and releasing F3 skips the level, F4 gives 1000 coins and F5 toggles
		// the HUD. Update calls this outside DoUpdate, so it also works while paused.
		if ((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) &&
            (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)))
		{
			if (Input.GetKeyUp(KeyCode.F3)) {
				GoToNextLevel();
			}
			else if (Input.GetKeyUp(KeyCode.F4)) {
				Player1.CheatAddCoins(1000);
			}
			else if(Input.GetKeyUp(KeyCode.F5)) {
				bool isHudActive = hud.gameObject.activeSelf;
				hud.gameObject.SetActive(!isHudActive);
			}
		}
	}

    public void SetRespawnPoint(Transform position)
	{
		activeRespawnPoint = position;
	}

	// All stuff listening to the player respawning should have this function subscribed
	public void TriggerPlayerRespawned(LogicPlayer player)
	{
		if (PlayerRespawned != null)
		{
			PlayerRespawned(player);
		}
	}

	/// <summary>
	/// Sets the power-up's timer to its full duration, so picking it up again restarts it.
	/// </summary>
	public void StartPowerUp(PowerUpType type, LogicPlayer player) {

		switch (type) {
			case PowerUpType.SlowDownTime:
				slowDownPowerUpTimer = PowerUp.SlowDownTimeDuration;
				slowDownPowerUpActive = true;
				// Min keeps a lower scale that is already set, so slow down during stop time
				// leaves the scale at 0. The HUD icon changes only when stop time is not running.
				ballTimeScale = Mathf.Min(PowerUp.SlowDownTimeMultiplier, ballTimeScale);
				if (!stopTimePowerUpActive) {
					hud.SetPowerUpType(type);
				}
				break;
			case PowerUpType.StopTime:
				stopTimePowerUpTimer = PowerUp.StopTimeDuration;
				stopTimePowerUpActive = true;
				ballTimeScale = 0f;

				if (gameCamera.DesaturationFX != null) {
					gameCamera.DesaturationFX.enabled = true;
					gameCamera.DesaturationFX.desaturation = stopTimeDesaturation;
				}
				hud.SetPowerUpType(type);
				break;
		}
	}

	private void StopTimePowerUpFinished() {
		stopTimePowerUpActive = false;
		stopTimePowerUpTimer = 0f;

		if (gameCamera.DesaturationFX != null) {
			gameCamera.DesaturationFX.enabled = false;
		}

		if (slowDownPowerUpActive) {
			// Restores the default slow-down multiplier, not the value the Min in StartPowerUp
			// produced.
			ballTimeScale = PowerUp.DefaultSlowDownTimeMultiplier;
			hud.SetPowerUpType(PowerUpType.SlowDownTime);
		} else {
			ballTimeScale = 1f;
			hud.SetPowerUpType(PowerUpType.Invalid);
		}
	}

	private void SlowDownPowerUpFinished() {
		slowDownPowerUpActive = false;
		slowDownPowerUpTimer = 0f;

		if (stopTimePowerUpActive) {
			ballTimeScale = 0f;
			hud.SetPowerUpType(PowerUpType.StopTime);
		} else {
			ballTimeScale = 1f;
			hud.SetPowerUpType(PowerUpType.Invalid);
		}
	}

	private void UpdatePowerUp(float dt) {

		if (slowDownPowerUpActive) {
			slowDownPowerUpTimer -= dt;
			if (slowDownPowerUpTimer <= 0) {
				SlowDownPowerUpFinished();
			} else if (slowDownPowerUpTimer <= 2f && !hud.PowerUpIconBlinking) {
				hud.StartBlinkingPowerUp();
			}
		}

		if (stopTimePowerUpActive) {
			stopTimePowerUpTimer -= dt;
			if (stopTimePowerUpTimer <= 0) {
				StopTimePowerUpFinished();
			} else if (stopTimePowerUpTimer <= 2f && !hud.PowerUpIconBlinking) {
				hud.StartBlinkingPowerUp();
			}

			if (stopTimePowerUpTimer < stopTimeDesaturationTimeToStop && gameCamera.DesaturationFX != null) {
				// Fades the desaturation linearly toward 0 over the final seconds. For example,
				// with the defaults and 1 s left, the factor is 0.5 and the desaturation is 0.25.
				float factor = stopTimePowerUpTimer / stopTimeDesaturationTimeToStop;
				gameCamera.DesaturationFX.desaturation = Mathf.Lerp(0f, stopTimeDesaturation, factor);
			}
		}
	}
		
	public void DestroyNearbyBalls(Vector3 pos)
	{
		// Simulate dynamite destroying balls in nearby zone

		bool dynamiteUpgraded = GameSetupInfo.Instance.userInfo.storyModeInfo.BiggerDynamiteArea;
		// The upgrade chooses the larger radius.
		float dynamiteArea = dynamiteUpgraded ? PowerUp.BigDestroyBallsRadius : PowerUp.DefaultDestroyBallsRadius;

		EnemiesManager  enemiesManager = ObjectTracker.GetObject<EnemiesManager>();
		List<Ball> balls = enemiesManager.ActiveBalls;
		List<Ball> ballsToDestroy = new List<Ball>(balls.Count);
		for (int i=0; i < balls.Count; ++i) {
			Ball ball = balls[i];
			// Takes the larger of the x and y gaps, so the affected area is a square around pos,
			// not a circle.
			float dist = Mathf.Max(Mathf.Abs(ball.transform.position.x - pos.x),
								Mathf.Abs(ball.transform.position.y - pos.y));
			// Balls on another background plane are left alone.
			if (dist < dynamiteArea && BackgroundController.OnSamePlane(balls[i].transform.position, pos)) {
				ballsToDestroy.Add(balls[i]);
			}
		}
		
		// Balls are hit in a second pass over a separate list, so the loop over ActiveBalls does
		// not run while balls are being hit.
		for (int i =0; i < ballsToDestroy.Count; ++i) {
			ballsToDestroy[i].HitHook(null);
		}
	}

	public void SetBallTimeScale(float timeScale)
	{
		ballTimeScale = timeScale;
	}

	public void ResetBallTimeScale()
	{
		ballTimeScale = 1f;
	}

	public void SetFXTimeScale(float timeScale)
	{
		ParticleSystemsController.TimeScale = timeScale;
	}

	public void ResetFXTimeScale()
	{
		ParticleSystemsController.TimeScale = 1f;
	}

	public void UpgradeBallPopPitch() {
		ballPopPitch += pitchIncreasePerBall;
		ballPopTimer = 0f;
	}

	public void UpgradeCoinPitch() {
		coinPitch += pitchIncreasePerCoin;
		coinPitchTimer = 0f;
	}
	
	/// <summary>
	/// The parameter hides the health field. Running out of health resets that Health and respawns
	/// player 1.
	/// </summary>
	public void OnOutOfHealth(Health health)
	{
		health.Reset();
		players[0].RespawnPlayer();
	}
}

using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each level job (jobs.md §2, J12-J33) through the game's own classes in the host's level arena
/// (LevelScene), started as the game starts a level: GameSetupInfo fields set, then the level scene loaded.
/// </summary>
public class LevelTests
{
	// ---- helpers ----

	/// <summary>Puts the player standing at x on the floor (or at y), the camera on it as a respawn does, and lets it settle.</summary>
	static void Place(LogicPlayer player, float x, float y = LevelScene.FloorY)
	{
		player.transform.position = new Vector3(x, y, 0.0f);
		ObjectTracker.GetObject<GameManager>().GameCam.ResetToPlayer();
		EngineHost.Frames(2);
	}

	/// <summary>Puts the player under the ball of that kind's pen and hits it with the player's hook until it pops.</summary>
	static void PopPenBallAbove(LogicPlayer player, BallType type)
	{
		Ball ball = LevelScene.Pieces.penBalls[System.Array.IndexOf(LevelScene.PenKinds, type)];
		Hook hook = ObjectTracker.GetObject<WeaponsMgr>().simpleHookPrefab.GetComponent<Hook>();
		Place(player, ball.transform.position.x);
		for (int i = 0; i < 2 && ball; i++)
		{
			Assert.True(ball.HitHook(hook));
			EngineHost.Frame();
		}
		Assert.False(ball);
	}

	static int ActiveHearts(HUD hud)
	{
		int count = 0;
		foreach (UISprite heart in hud.healthImagesParent.GetComponentsInChildren<UISprite>(true))
		{
			if (heart.gameObject.activeSelf)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>The profile as saved on disk.</summary>
	static UserInfo LoadSavedProfile()
	{
		UserInfo saved = new UserInfo();
		SaveResult result = SaveResult.ErrorReading;
		UserInfo.Load(saved, InputType.Keyboard, (user, r) => result = r);
		Assert.Equal(SaveResult.Ok, result);
		return saved;
	}

	static void GiveMoney(int coins)
	{
		StoryModeInfo story = GameSetupInfo.Instance.userInfo.storyModeInfo;
		for (int i = 0; i < coins; i++)
		{
			story.AcquireCoin();
		}
	}

	static List<Ball> LiveBalls(HashSet<Ball> except)
	{
		List<Ball> balls = new List<Ball>();
		foreach (Ball ball in ObjectTracker.GetObject<EnemiesManager>().ActiveBalls)
		{
			if (ball != null && ball.gameObject.activeInHierarchy && !except.Contains(ball))
			{
				balls.Add(ball);
			}
		}
		return balls;
	}

	static T Named<T>(string name) where T : Component
	{
		foreach (T obj in Object.FindObjectsOfType<T>())
		{
			if (obj.name == name)
			{
				return obj;
			}
		}
		return null;
	}

	/// <summary>Ctrl+Shift+F3, the cheat that finishes the level, then two frames.</summary>
	static void FinishLevelWithTheCheat()
	{
		Input.SetKey(KeyCode.LeftControl, true);
		Input.SetKey(KeyCode.LeftShift, true);
		GameScope.Tap(KeyCode.F3, 1);
		Input.SetKey(KeyCode.LeftControl, false);
		Input.SetKey(KeyCode.LeftShift, false);
		EngineHost.Frames(2);
	}

	static void AssertClean(GameScope game)
	{
		Assert.Empty(EngineHost.Exceptions);
		Assert.Empty(game.Errors);
	}

	// ---- J12 ----

	// Starting a level spawns "Player 1" at the spawn point, brings the HUD up with one heart a life and the
	// money, and saves the story progress (the level played, its chapter unlocked).
	[Fact]
	public void StartingALevelSpawnsThePlayerShowsTheHudAndSavesProgress()
	{
		using (GameScope game = new GameScope())
		{
			GiveMoney(7);
			GameSetupInfo.Instance.initialLives = 2;
			GameManager gameMgr = GameScope.StartLevel("2-3");
			LogicPlayer player = LevelScene.Player;

			Assert.Equal("Player 1", player.name);
			Assert.Equal(LevelScene.SpawnPoint.x, player.transform.position.x, 1);
			Assert.Equal(LogicPlayer.PlayerState.Normal, player.State);
			Assert.True(gameMgr.Hud.gameObject.activeInHierarchy);
			Assert.Equal(2, gameMgr.HealthSystem.LivesLeft);
			Assert.Equal(2, ActiveHearts(gameMgr.Hud));
			Assert.Equal("x 7", gameMgr.Hud.moneyLabel.text);

			StoryModeInfo saved = LoadSavedProfile().storyModeInfo;
			Assert.Equal("2-3", saved.LastPlayedLevelName);
			Assert.Equal(2, saved.UnlockedChapters);
			Assert.Equal(7, saved.Money);
			AssertClean(game);
		}
	}

	// ---- J15 ----

	// S13: X while hooked rewinds the rope; the rewind stops at the shortest rope under the magnet instead of running
	// the rope through zero and flipping the player over the magnet.
	[Fact]
	public void MagnetRopeRewindStopsAtTheShortestRope()
	{
		using (GameScope game = new GameScope())
		{
			GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			Vector3 magnetPos = LevelScene.FixedMagnetPos;
			Place(player, magnetPos.x);
			GameScope.Tap(KeyCode.Space, 3);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Hooked, 60));
			MagnetHook hook = (MagnetHook)player.AttachedHook;
			Input.SetKey(KeyCode.Space, true);
			EngineHost.Frames(90);
			Input.SetKey(KeyCode.Space, false);
			EngineHost.Frames(30);
			Assert.InRange(magnetPos.y - player.Center.y, hook.minSizeHooked - 0.1f, hook.minSizeHooked + 0.1f);
			// At the magnet the rewind is over: the rope length answers the stick again.
			Assert.Equal(MagnetHook.HookState.Hooked, hook.State);
			AssertClean(game);
		}
	}

	// ---- J16 ----

	// (Putting the boots on and walking on the ceiling is PlayerControllerTests' path.) The boots drain their energy,
	// shown on the HUD bar; the boots-off area turns them off and the player falls back; they can't go on again
	// until the energy has recharged.
	[Fact]
	public void BootsDrainEnergyAndTheBootsOffAreaTurnsThemOff()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			Place(player, LevelScene.DisableBootsMinX - 10.0f);
			GameScope.Tap(KeyCode.LeftAlt, 2);
			Assert.True(player.BootsActive);
			EngineHost.Frames(60);
			Assert.InRange(player.Energy, 0.7f, 0.78f);
			Assert.Equal(player.Energy, gameMgr.Hud.EnergyValue);
			Assert.True(game.RunUntil(() => player.CharController.Grounded, 60));
			Assert.Equal(LevelScene.CeilingY, player.transform.position.y, 1);

			Input.SetKey(KeyCode.RightArrow, true);
			Assert.True(game.RunUntil(() => !player.BootsActive, 60));
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(player.transform.position.x >= LevelScene.DisableBootsMinX - 2.5f);
			Assert.Equal(1.0f, player.CharController.GravityMultiplier);
			Assert.True(game.RunUntil(() => player.CharController.Grounded, 120));
			Assert.Equal(LevelScene.FloorY, player.transform.position.y, 1);

			Place(player, LevelScene.SpawnPoint.x);
			float energy = player.Energy;
			Assert.True(energy < 1.0f);
			GameScope.Tap(KeyCode.LeftAlt, 2);
			Assert.False(player.BootsActive);
			Assert.True(player.Energy > energy);
			AssertClean(game);
		}
	}

	// ---- J17 + J28 ----

	// J14's hook shot that splits the big ball is PlayerControllerTests' path; from there each pop (Ball.HitHook, what
	// a hook's collision calls) takes every ball down a size, two for one, until none is left. Each ball destroyed
	// counts in the user's stats, and the 100th unlocks the BallBuster achievement.
	[Fact]
	public void PoppingTheBigBallSplitsItDownToNothingAndCountsTheStats()
	{
		using (GameScope game = new GameScope())
		{
			UserInfo user = GameSetupInfo.Instance.userInfo;
			user.Stats.ballsDestroyed[(int)BallType.Heavy, (int)BallSize.Big] = 90;
			GameScope.StartLevel("1-1");
			EnemiesManager enemies = ObjectTracker.GetObject<EnemiesManager>();
			Ball big = enemies.ActiveBalls.Find(b => b.size == BallSize.Big);
			HashSet<Ball> others = new HashSet<Ball>(enemies.ActiveBalls);
			others.Remove(big);
			EngineHost.Frames(10);

			BallSize[] sizes = { BallSize.Big, BallSize.Medium, BallSize.Small, BallSize.VerySmall };
			int expected = 1;
			foreach (BallSize size in sizes)
			{
				List<Ball> balls = LiveBalls(others);
				Assert.Equal(expected, balls.Count);
				Assert.All(balls, b => Assert.Equal(size, b.size));
				Assert.All(balls, b => Assert.Equal(BallType.Yellow, b.type));
				foreach (Ball ball in balls)
				{
					Assert.True(ball.HitHook(null));
				}
				EngineHost.Frames(10);
				Assert.Equal(expected, user.Stats.ballsDestroyed[(int)BallType.Yellow, (int)size]);
				expected *= 2;
			}
			Assert.Empty(LiveBalls(others));
			Assert.Equal(105, user.Stats.TotalBallsDestroyed);
			Assert.True(user.AchievementsMgr.Achievements[(int)SpheroidsAchievement.BallBuster].Unlocked);
			Assert.False(user.AchievementsMgr.Achievements[(int)SpheroidsAchievement.BallAnihilation].Unlocked);
			AssertClean(game);
		}
	}

	// ---- J18 ----

	// Ball kinds: a shielded ball hit by a hook that is not electrified (the magnet hook) or dynamite only speeds up
	// (no split, shield kept) until an electrified hook (the one the player shoots) takes the shield off, and then it
	// splits like the others; two joinable balls side by side glide together and become one ball a size bigger.
	[Fact]
	public void ShieldedBallsNeedAnElectrifiedHookAndJoinableBallsJoin()
	{
		using (GameScope game = new GameScope())
		{
			GameScope.StartLevel("1-1");
			EngineHost.Frames(20);
			EnemiesManager enemies = ObjectTracker.GetObject<EnemiesManager>();
			WeaponsMgr weapons = ObjectTracker.GetObject<WeaponsMgr>();
			ShieldedBall shielded = (ShieldedBall)enemies.ActiveBalls.Find(b => b.type == BallType.Shielded);
			int liveBalls = LiveBalls(new HashSet<Ball>()).Count;

			Assert.True(shielded.HitHook(weapons.grapplingHookPrefab.GetComponent<Hook>()));
			Assert.True(shielded.HitHook(null));
			EngineHost.Frames(5);
			Assert.True(shielded.gameObject.activeInHierarchy);
			Assert.True(shielded.ShieldOn);
			Assert.True(shielded.shield.activeSelf);
			Assert.Equal(liveBalls, LiveBalls(new HashSet<Ball>()).Count);

			Hook electric = weapons.simpleHookPrefab.GetComponent<Hook>();
			Assert.True(shielded.HitHook(electric));
			EngineHost.Frames(5);
			Assert.False(shielded.ShieldOn);
			Assert.False(shielded.shield.activeSelf);
			Assert.True(shielded.gameObject.activeInHierarchy);
			Assert.True(shielded.HitHook(null));
			EngineHost.Frames(5);
			Assert.False(shielded.gameObject.activeInHierarchy);
			Assert.Equal(2, enemies.ActiveBalls.FindAll(b => b.type == BallType.Shielded && b.size == BallSize.Small && b.gameObject.activeInHierarchy).Count);

			List<Ball> joinable = enemies.ActiveBalls.FindAll(b => b.type == BallType.Joinable);
			Assert.Equal(2, joinable.Count);
			Assert.All(joinable, b => Assert.Equal(BallSize.Small, b.size));
			joinable[1].transform.position = joinable[0].transform.position + new Vector3(1.0f, 0.0f, 0.0f);
			Assert.True(game.RunUntil(() => !joinable[0].gameObject.activeInHierarchy && !joinable[1].gameObject.activeInHierarchy, 60));
			EngineHost.Frames(20);
			List<Ball> joined = enemies.ActiveBalls.FindAll(b => b.type == BallType.Joinable && b.gameObject.activeInHierarchy);
			Assert.Single(joined);
			Assert.Equal(BallSize.Medium, joined[0].size);
			AssertClean(game);
		}
	}

	// ---- J19 ----

	// Power-ups: the hook breaks the crate, its shield power-up falls on the player and is taken (shield on, counted
	// in the stats); the armoured ball's extra life adds a heart; the shielded ball's double hook (once the hook has
	// taken its shield off and popped it) lets two hooks fly at once.
	[Fact]
	public void PowerUpsFallOnThePlayerAndTakeEffect()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			HUD hud = gameMgr.Hud;
			Place(player, LevelScene.DestructiblePlatformX);
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => player.ShieldActive, 120));
			Assert.True(player.shield.gameObject.activeSelf);
			Assert.Equal(1, GameSetupInfo.Instance.userInfo.Stats.powerUpsAcquired[(int)PowerUpType.Shield]);

			int lives = gameMgr.HealthSystem.LivesLeft;
			PopPenBallAbove(player, BallType.Armoured);
			Assert.True(game.RunUntil(() => gameMgr.HealthSystem.LivesLeft == lives + 1, 60));
			Assert.Equal(lives + 1, ActiveHearts(hud));

			Assert.Equal(1, player.MaxHooksActive);
			PopPenBallAbove(player, BallType.Shielded);
			Assert.True(game.RunUntil(() => player.MaxHooksActive == 2, 60));
			Assert.Equal(WeaponType.DoubleHook, player.SelectedWeapon);
			Place(player, LevelScene.SpawnPoint.x);
			GameScope.Tap(KeyCode.LeftShift, 2);
			EngineHost.Frames(3);
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.Equal(2, Object.FindObjectsOfType<Hook>().Length);
			AssertClean(game);
		}
	}

	// ---- J20 ----

	// Walking over the coins collects them: money and the HUD count go up by one each.
	[Fact]
	public void WalkingOverCoinsRaisesTheMoneyAndHud()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Frames(30);
			Input.SetKey(KeyCode.RightArrow, false);
			EngineHost.Frames(45);

			Assert.Equal(LevelScene.CoinXs.Length, GameSetupInfo.Instance.userInfo.storyModeInfo.Money);
			Assert.Equal(LevelScene.CoinXs.Length, gameMgr.CoinsCollected);
			Assert.Equal("x " + LevelScene.CoinXs.Length, gameMgr.Hud.moneyLabel.text);
			Assert.Null(Object.FindObjectOfType<Coin>());
			AssertClean(game);
		}
	}

	// ---- J21 (+ J28) ----

	// The shop: Up at the machine opens it (game paused); A on an item the money doesn't cover is refused; with the
	// money, A asks for confirmation and A buys it (money taken, upgrade on, HUD, profile saved, GoneShopping); an
	// owned upgrade is refused; B goes back to the game.
	[Fact]
	public void ShopPurchaseIsMadeAndSavedAndRefusedWithoutMoney()
	{
		using (GameScope game = new GameScope())
		{
			GiveMoney(30);
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			InGameUIManager ui = gameMgr.UIManager;
			InGameUIScreen shop = ui.GetScreen(InGameUIScreenType.ShopScreen);
			ConfirmSaleScreen confirm = (ConfirmSaleScreen)ui.GetScreen(InGameUIScreenType.ConfirmSaleScreen);
			StoryModeInfo story = GameSetupInfo.Instance.userInfo.storyModeInfo;
			Place(player, LevelScene.ShopMachineX);
			GameScope.Tap(KeyCode.UpArrow, 2);
			Assert.True(gameMgr.Paused);
			Assert.True(shop.gameObject.activeInHierarchy);
			EngineHost.Frames(20);
			EngineHost.Frames(1);
			Assert.Equal(0.0f, Time.timeScale);

			// Focus starts on item 1, the longer stop time (50 coins).
			GameScope.Tap(KeyCode.LeftControl, 2);
			EngineHost.Frames(20);
			Assert.Contains(game.Logs, l => l.Contains("Unable to do the purchase. Conditions not met"));
			Assert.False(confirm.gameObject.activeInHierarchy);
			Assert.Equal(30, story.Money);

			GiveMoney(40);
			GameScope.Tap(KeyCode.LeftControl, 2);
			EngineHost.Frames(20);
			Assert.True(confirm.gameObject.activeInHierarchy);
			Assert.Equal("Are you sure you want to purchase " + LevelScene.ShopDescriptions[1] + " for " + LevelScene.ShopPrices[1] + " coins?", confirm.textLabel.text);
			GameScope.Tap(KeyCode.LeftControl, 2);
			EngineHost.Frames(20);
			Assert.True(shop.gameObject.activeInHierarchy);
			Assert.Equal(20, story.Money);
			Assert.True(story.LongStopTimePowerUps);
			Assert.Equal("x 20", gameMgr.Hud.moneyLabel.text);
			StoryModeInfo saved = LoadSavedProfile().storyModeInfo;
			Assert.Equal(20, saved.Money);
			Assert.True(saved.LongStopTimePowerUps);
			Assert.True(GameSetupInfo.Instance.userInfo.AchievementsMgr.Achievements[(int)SpheroidsAchievement.GoneShopping].Unlocked);

			GiveMoney(50);
			GameScope.Tap(KeyCode.LeftControl, 2);
			EngineHost.Frames(20);
			Assert.False(confirm.gameObject.activeInHierarchy);
			Assert.Equal(70, story.Money);

			GameScope.Tap(KeyCode.LeftShift, 2);
			EngineHost.Frames(2);
			Assert.False(gameMgr.Paused);
			Assert.False(shop.gameObject.activeInHierarchy);
			Assert.Equal(1.0f, Time.timeScale);
			AssertClean(game);
		}
	}

	// ---- J22 ----

	// A ball falling on the player knocks it down: a life (and a HUD heart) less, then Recovering, which the balls
	// pass through. Falling in the death area kills it: it respawns at the spawn point with half the maximum lives.
	[Fact]
	public void ABallHitCostsALifeAndDeathRespawnsThePlayer()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			Health health = gameMgr.HealthSystem;
			Assert.Equal(3, health.LivesLeft);
			Place(player, 200.0f);
			GameObject ballObj = ObjectTracker.GetObject<EnemiesManager>().PopBall(BallType.Yellow, BallSize.Small);
			ballObj.transform.position = player.transform.position + new Vector3(0.0f, 12.0f, 0.0f);
			ballObj.GetComponent<Ball>().bounceFloor = LevelScene.FloorY;
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Dying, 60));
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Recovering, 180));
			Assert.Equal(2, health.LivesLeft);
			Assert.Equal(2, ActiveHearts(gameMgr.Hud));
			EngineHost.Frames(30);
			Assert.Equal(LogicPlayer.PlayerState.Recovering, player.State);
			Assert.Equal(2, health.LivesLeft);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Normal, 240));

			Place(player, 0.5f * (LevelScene.DeathAreaMinX + LevelScene.DeathAreaMaxX));
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Dying, 10));
			Assert.True(game.RunUntil(() => player.State != LogicPlayer.PlayerState.Dying, 120));
			Assert.Equal(LevelScene.SpawnPoint.x, player.transform.position.x, 1);
			Assert.Equal(3, health.LivesLeft);
			Assert.Equal(3, ActiveHearts(gameMgr.Hud));
			AssertClean(game);
		}
	}

	// ---- J23 ----

	// Hazards: touching Spikey knocks the player down (one life); the crusher closing on the squashing zone below
	// kills it (respawn at the spawn point, lives back to half the maximum).
	[Fact]
	public void SpikeyKnocksThePlayerDownAndTheCrusherKillsIt()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			Health health = gameMgr.HealthSystem;
			Place(player, LevelScene.SpikeyX - 6.0f);
			Input.SetKey(KeyCode.RightArrow, true);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Dying, 60));
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Recovering, 180));
			Assert.Equal(2, health.LivesLeft);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Normal, 240));

			Place(player, LevelScene.CrusherTop.x);
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Dying, 300));
			Assert.True(game.RunUntil(() => player.State != LogicPlayer.PlayerState.Dying, 120));
			Assert.Equal(LevelScene.SpawnPoint.x, player.transform.position.x, 1);
			Assert.Equal(3, health.LivesLeft);
			AssertClean(game);
		}
	}

	// ---- J24 ----

	// Entering the zone locks it (walls up and solid, camera fixed on the zone); once its ball is popped to nothing
	// it finishes: walls down, the camera goes back to the player.
	[Fact]
	public void ZoneLocksUntilItsBallsAreGone()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			Zone zone = Object.FindObjectOfType<Zone>();
			Assert.Equal(Zone.ZoneState.Idle, zone.State);
			Place(player, LevelScene.ZoneTriggerX);
			EngineHost.Frames(5);
			Assert.Equal(Zone.ZoneState.Active, zone.State);
			Assert.All(zone.walls, w => Assert.Equal(ZoneWall.WallState.Active, w.State));
			Assert.All(zone.walls, w => Assert.Equal(LayerMask.NameToLayer("Default"), w.wallCollider.layer));
			Assert.True(game.RunUntil(() => gameMgr.GameCam.State == GameCamera.CameraState.Fixed, 180));

			HashSet<Ball> outside = new HashSet<Ball>(ObjectTracker.GetObject<EnemiesManager>().ActiveBalls.FindAll(b => b.transform.position.x < LevelScene.ZoneMinX));
			for (int round = 0; round < 2; round++)
			{
				foreach (Ball ball in LiveBalls(outside))
				{
					ball.HitHook(null);
				}
				// A zone finishes after 0.2 s with no balls.
				EngineHost.Frames(20);
				Assert.Equal(round == 0 ? Zone.ZoneState.Active : Zone.ZoneState.Finished, zone.State);
			}
			Assert.Empty(LiveBalls(outside));
			Assert.All(zone.walls, w => Assert.Equal(ZoneWall.WallState.Inactive, w.State));
			Assert.All(zone.walls, w => Assert.Equal(LayerMask.NameToLayer("DontCollidePlayers"), w.wallCollider.layer));
			Assert.NotEqual(GameCamera.CameraState.Fixed, gameMgr.GameCam.State);
			AssertClean(game);
		}
	}

	// ---- J25 ----

	// A hook shot up at a button presses it: the door it drives slides up, and the other button starts its moving
	// platform.
	[Fact]
	public void HookedButtonsOpenTheDoorAndStartThePlatform()
	{
		using (GameScope game = new GameScope())
		{
			GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			MechanicDoor door = Object.FindObjectOfType<MechanicDoor>();
			Transform doorVisuals = door.doorVisuals;
			float doorY = doorVisuals.position.y;
			Place(player, LevelScene.DoorButtonX);
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => doorVisuals.position.y >= doorY + LevelScene.DoorHeight - 0.01f, 180));

			MovingPlatform platform = Named<MovingPlatform>("ButtonPlatform");
			EngineHost.Frames(30);
			Assert.Equal(LevelScene.ButtonPlatformFrom, platform.transform.position);
			Place(player, LevelScene.PlatformButtonX);
			GameScope.Tap(KeyCode.LeftShift, 2);
			Assert.True(game.RunUntil(() => platform.transform.position.x > LevelScene.ButtonPlatformFrom.x + 2.0f, 120));
			AssertClean(game);
		}
	}

	// Stepping on the trigger starts its platform, and a death while it moves puts it back at rest on its first point;
	// the conveyor belt carries a standing player; pushing up in a teleporter takes the player to the other end, and
	// the ball time comes back to normal.
	[Fact]
	public void TriggerPlatformConveyorAndTeleporterMoveThings()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			MovingPlatform platform = Named<MovingPlatform>("TriggerPlatform");
			EngineHost.Frames(30);
			Assert.Equal(LevelScene.TriggerPlatformFrom, platform.transform.position);
			Place(player, LevelScene.PlatformTriggerX);
			Assert.True(game.RunUntil(() => platform.transform.position.x > LevelScene.TriggerPlatformFrom.x + 2.0f, 120));
			Place(player, 0.5f * (LevelScene.DeathAreaMinX + LevelScene.DeathAreaMaxX));
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Dying, 10));
			Assert.True(game.RunUntil(() => player.State == LogicPlayer.PlayerState.Normal, 120));
			EngineHost.Frames(2);
			Assert.Equal(LevelScene.TriggerPlatformFrom, platform.transform.position);
			Assert.Equal(Vector2.zero, platform.Velocity);

			Place(player, LevelScene.ConveyorMinX + 4.0f);
			float x0 = player.transform.position.x;
			EngineHost.Frames(30);
			Assert.InRange(player.transform.position.x - x0, 3.0f, 7.0f);
			// It rides on until its middle leaves the belt, though its edge reaches the floor beside it first.
			EngineHost.Frames(120);
			Assert.Equal(LevelScene.ConveyorMaxX, player.transform.position.x, 1);

			Place(player, LevelScene.TeleporterAX);
			Input.SetKey(KeyCode.UpArrow, true);
			Assert.True(game.RunUntil(() => gameMgr.BallTimeScale < 1.0f, 30));
			Input.SetKey(KeyCode.UpArrow, false);
			Assert.True(game.RunUntil(() => Mathf.Abs(player.transform.position.x - LevelScene.TeleporterBX) < 0.5f
				&& player.State == LogicPlayer.PlayerState.Normal, 240));
			Assert.Equal(1.0f, gameMgr.BallTimeScale);
			AssertClean(game);
		}
	}

	// A sign post shows its localized hint and button icon on the HUD while the player stands by it.
	[Fact]
	public void SignPostShowsItsHintWhileThePlayerStandsByIt()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			HUD hud = gameMgr.Hud;
			Assert.False(hud.signPostParent.gameObject.activeSelf);
			Place(player, LevelScene.SignPostX);
			Assert.True(hud.signPostParent.gameObject.activeSelf);
			Assert.Equal(Localization.Get(LevelScene.SignPostMessage), hud.signPostMessage.text);
			Assert.Equal(HUD.GetSpriteNameFromButtonType(GamepadButtonType.B, InputType.Keyboard), hud.signPostIcon.spriteName);
			Assert.NotEqual(string.Empty, hud.signPostIcon.spriteName);
			Place(player, LevelScene.SignPostX - 20.0f);
			Assert.False(hud.signPostParent.gameObject.activeSelf);
			AssertClean(game);
		}
	}

	// ---- J26 ----

	// Start (Return) pauses (pause screen, time stopped); A resumes; Start then Y goes back to the menu through the
	// loading screen, saving the profile.
	[Fact]
	public void PauseResumesAndGoesBackToTheMenuSavingTheProfile()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-2");
			InGameUIScreen pause = gameMgr.UIManager.GetScreen(InGameUIScreenType.PauseScreen);
			GameScope.Tap(KeyCode.Return, 1);
			EngineHost.Frame();
			Assert.True(gameMgr.Paused);
			Assert.True(pause.gameObject.activeInHierarchy);
			Assert.Equal(0.0f, Time.timeScale);

			GameScope.Tap(KeyCode.LeftControl, 1);
			EngineHost.Frame();
			Assert.False(gameMgr.Paused);
			Assert.False(pause.gameObject.activeInHierarchy);
			Assert.Equal(1.0f, Time.timeScale);
			// The A that resumed is not kept as a jump for after the pause.
			EngineHost.Frames(10);
			Assert.Equal(LevelScene.FloorY, LevelScene.Player.transform.position.y);

			GiveMoney(5);
			GameScope.Tap(KeyCode.Return, 1);
			Assert.True(gameMgr.Paused);
			GameScope.Tap(KeyCode.LeftAlt, 1);
			EngineHost.Frame();
			Assert.Contains("loading", game.Loads);
			Assert.Equal(GameConstants.MenusScene, GameSetupInfo.Instance.levelToLoad);
			Assert.Equal(5, LoadSavedProfile().storyModeInfo.Money);
			AssertClean(game);
		}
	}

	// A lost controller (the platform's event, raised by the host's input script) brings up its screen, the game
	// stopped; Return (Join Game) takes the keyboard back and leaves the game on the pause screen, where A resumes and
	// the arrows move the player again. A sign-out (the other event) goes back to the menu through the loading screen,
	// without saving.
	[Fact]
	public void ControllerLostWaitsForAJoinAndSignOutGoesToTheJoinScreen()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-3");
			GameSetupInfo setup = GameSetupInfo.Instance;
			InGameUIManager ui = gameMgr.UIManager;
			InputScript.Parse(new[] { "1 controller-lost" }).Apply(1);
			EngineHost.Frames(2);
			Assert.False(setup.wantsToGoToControllerDisconnectedScreen);
			Assert.True(ui.GetScreen(InGameUIScreenType.ControllerDisconnected).gameObject.activeInHierarchy);
			Assert.True(gameMgr.Paused);
			Assert.Equal(0.0f, Time.timeScale);

			GameScope.Tap(KeyCode.Return, 2);
			Assert.True(ui.GetScreen(InGameUIScreenType.PauseScreen).gameObject.activeInHierarchy);
			Assert.False(ui.GetScreen(InGameUIScreenType.ControllerDisconnected).gameObject.activeInHierarchy);
			Assert.Same(Rewired.ReInput.players.GetPlayer(0), setup.userInfo.RewiredPlayer);
			Assert.Equal(InputType.Keyboard, setup.DefaultInputType);
			Assert.True(gameMgr.Paused);
			// A resumes, and the keyboard that joined moves the player again.
			GameScope.Tap(KeyCode.LeftControl, 1);
			EngineHost.Frame();
			Assert.False(gameMgr.Paused);
			float x = LevelScene.Player.transform.position.x;
			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Frames(20);
			Input.SetKey(KeyCode.RightArrow, false);
			Assert.True(LevelScene.Player.transform.position.x > x + 1.0f);

			System.IO.File.Delete(game.ProfilePath);
			InputScript.Parse(new[] { "1 signout" }).Apply(1);
			EngineHost.Frames(2);
			Assert.Contains("loading", game.Loads);
			Assert.True(setup.goToInitialScreen);
			Assert.Equal(GameConstants.MenusScene, setup.levelToLoad);
			Assert.False(System.IO.File.Exists(game.ProfilePath));
			AssertClean(game);
		}
	}

	// ---- J27 ----

	// Finishing a level (its only trigger in the code is the Ctrl+Shift+F3 cheat) saves the next level as the story
	// progress and loads it (through its cutscene); the lives left carry over.
	[Fact]
	public void FinishingALevelSavesProgressAndLoadsTheNext()
	{
		using (GameScope game = new GameScope())
		{
			GameScope.StartLevel("1-4");
			FinishLevelWithTheCheat();

			GameSetupInfo setup = GameSetupInfo.Instance;
			Assert.Equal("2-1", setup.levelName);
			// 2-1 has a cutscene before it.
			Assert.Contains("c_2-1", game.Loads);
			StoryModeInfo saved = LoadSavedProfile().storyModeInfo;
			Assert.Equal("2-1", saved.LastPlayedLevelName);
			Assert.Equal(2, saved.UnlockedChapters);
			Assert.Equal(3, setup.initialLives);
			// J28: finishing the 4th level of chapter 1 counts in the stats and unlocks the chapter's achievement.
			UserInfo user = setup.userInfo;
			Assert.Equal(1, user.Stats.HighestChapterFinished);
			Assert.True(user.AchievementsMgr.Achievements[(int)SpheroidsAchievement.ChapterOne].Unlocked);
			Assert.False(user.AchievementsMgr.Achievements[(int)SpheroidsAchievement.ChapterTwo].Unlocked);
			AssertClean(game);
		}
	}

	// ---- J29 ----

	// Music: the menu plays the menu theme; the cutscene before 2-1 pauses it; the level plays chapter 2's theme
	// (the music manager carried over from the menu).
	[Fact]
	public void MusicGoesFromTheMenuThemeThroughTheCutsceneToTheChapterTheme()
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.userInfo.RewiredPlayer = null;
			Assert.True(EngineHost.LoadFirstScene(MenuScene.Name));
			EngineHost.Frames(2);
			MusicManager music = MusicManager.Instance;
			AudioSource source = music.GetComponentInChildren<AudioSource>();
			Assert.Equal("MenuTheme", source.clip.name);
			Assert.True(source.isPlaying);

			// As the play screen starts a level (MenuSceneController.StartPlaying).
			setup.userInfo.RewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
			setup.levelName = "2-1";
			setup.gameType = GameType.StoryMode;
			setup.LoadNextLevel();
			EngineHost.Frames(2);
			Assert.Equal("c_2-1", EngineHost.CurrentSceneName);
			Assert.True(music.Paused);
			Assert.False(source.isPlaying);
			Assert.Same(music, MusicManager.Instance);

			CutsceneManager cutscene = ObjectTracker.GetObject<CutsceneManager>();
			Input.SetKey(KeyCode.LeftControl, true);
			Assert.True(game.RunUntil(() => game.Loads.Contains("loading"), 400));
			Input.SetKey(KeyCode.LeftControl, false);
			Assert.True(game.RunUntil(() => LevelScene.Player != null, 60));
			EngineHost.Frames(2);
			Assert.Equal("Chapter2Theme", source.clip.name);
			Assert.True(source.isPlaying);
			Assert.False(music.Paused);
			AssertClean(game);
		}
	}

	// ---- J30 ----

	// Sound effects: each ball pop plays its pop sound through the SFX pool, pitched up 0.05 a pop; at most two of
	// one clip start in a quarter second; a sound frees its pool item when its clip has played.
	[Fact]
	public void BallPopSoundsRiseInPitchAndAreThrottled()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			EnemiesManager enemies = ObjectTracker.GetObject<EnemiesManager>();
			SFXManager sfx = ObjectTracker.GetObject<SFXManager>();
			EngineHost.Frames(10);
			Ball big = enemies.ActiveBalls.Find(b => b.size == BallSize.Big);
			AudioClip bigPop = big.ballPopSound;
			big.HitHook(null);
			EngineHost.Frame();
			List<AudioSource> playing = Playing(sfx, bigPop);
			Assert.Single(playing);
			Assert.Equal(1.0f, playing[0].pitch, 3);

			EngineHost.Frames(20);
			List<Ball> medium = enemies.ActiveBalls.FindAll(b => b.size == BallSize.Medium && b.type == BallType.Yellow
				&& b.transform.position.x < LevelScene.BigBallPenMaxX + 5.0f && b.gameObject.activeInHierarchy);
			Assert.Equal(2, medium.Count);
			AudioClip mediumPop = medium[0].ballPopSound;
			medium[0].HitHook(null);
			medium[1].HitHook(null);
			EngineHost.Frames(20);
			List<Ball> small = enemies.ActiveBalls.FindAll(b => b.size == BallSize.Small && b.type == BallType.Yellow
				&& b.transform.position.x < LevelScene.BigBallPenMaxX + 5.0f && b.gameObject.activeInHierarchy);
			Assert.Equal(4, small.Count);
			AudioClip smallPop = small[0].ballPopSound;
			for (int i = 0; i < 3; i++)
			{
				small[i].HitHook(null);
			}
			EngineHost.Frame();
			List<AudioSource> smallSounds = Playing(sfx, smallPop);
			Assert.Equal(2, smallSounds.Count);
			smallSounds.Sort((a, b) => a.pitch.CompareTo(b.pitch));
			Assert.Equal(1.15f, smallSounds[0].pitch, 3);
			Assert.Equal(1.2f, smallSounds[1].pitch, 3);
			Assert.Equal(1.3f, gameMgr.BallPopPitch, 3);

			EngineHost.Frames(30);
			Assert.Empty(Playing(sfx, smallPop));
			AssertClean(game);
		}
	}

	static List<AudioSource> Playing(SFXManager sfx, AudioClip clip)
	{
		List<AudioSource> sources = new List<AudioSource>();
		foreach (AudioSource source in sfx.GetComponentsInChildren<AudioSource>(true))
		{
			if (source.isPlaying && source.clip == clip)
			{
				sources.Add(source);
			}
		}
		return sources;
	}

	// ---- J31 ----

	// The camera follows the walking player, keeping it within its dead zone, and a point of interest pulls it and
	// widens its field of view; a heavy ball bouncing over the player shakes it.
	[Fact]
	public void CameraFollowsThePlayerAndAPointOfInterestPullsIt()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			GameCamera cam = gameMgr.GameCam;
			Place(player, 100.0f);
			EngineHost.Frames(30);
			float camX0 = cam.transform.position.x;
			Input.SetKey(KeyCode.RightArrow, true);
			EngineHost.Frames(60);
			Input.SetKey(KeyCode.RightArrow, false);
			EngineHost.Frames(30);
			Assert.Equal(GameCamera.CameraState.FollowPlayer, cam.State);
			Assert.True(player.transform.position.x > 120.0f);
			Assert.True(cam.transform.position.x > camX0 + 15.0f);
			Assert.InRange(cam.transform.position.x - player.transform.position.x, -cam.maxMovementOffset.x - 0.5f, cam.maxMovementOffset.x + 0.5f);

			float fov = cam.Cam.fieldOfView;
			Assert.Equal(cam.DefaultFieldOfView, fov);
			Place(player, LevelScene.PointOfInterestX - 2.0f);
			EngineHost.Frames(60);
			Assert.True(cam.Cam.fieldOfView > fov + 1.0f);

			Assert.Equal(Vector3.zero, cam.ShakeOffset);
			Place(player, LevelScene.Pieces.penBalls[System.Array.IndexOf(LevelScene.PenKinds, BallType.Heavy)].transform.position.x);
			Assert.True(game.RunUntil(() => cam.ShakeOffset.sqrMagnitude > 0.0f, 150));
			AssertClean(game);
		}
	}

	// ---- J32 ----

	// Time bending: a ball pop slows the game for a moment; the stop-time power-up freezes the balls (HUD icon,
	// desaturated picture) for its 3 s, then they move again.
	[Fact]
	public void BallPopsSlowTimeAndStopTimeFreezesTheBalls()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			LogicPlayer player = LevelScene.Player;
			EnemiesManager enemies = ObjectTracker.GetObject<EnemiesManager>();
			EngineHost.Frames(10);
			Ball big = enemies.ActiveBalls.Find(b => b.size == BallSize.Big);
			big.HitHook(null);
			EngineHost.Frame();
			Assert.Equal(big.deathSlowDownTimeScale, Time.timeScale, 3);
			Assert.True(game.RunUntil(() => Time.timeScale == 1.0f, 20));

			Ball ball = enemies.ActiveBalls.Find(b => b.type == BallType.Heavy);
			PowerUpManager powerUps = ObjectTracker.GetObject<PowerUpManager>();
			powerUps.CreateNewPowerUp(PowerUpType.StopTime, player.transform.position + new Vector3(0.0f, 15.0f, 0.0f));
			Assert.True(game.RunUntil(() => gameMgr.BallTimeScale == 0.0f, 60));
			Assert.True(gameMgr.Hud.powerUpImages[(int)PowerUpType.StopTime].gameObject.activeSelf);
			Assert.True(gameMgr.GameCam.DesaturationFX.enabled);
			Vector3 frozen = ball.transform.position;
			EngineHost.Frames(60);
			Assert.Equal(frozen, ball.transform.position);
			Assert.True(game.RunUntil(() => gameMgr.BallTimeScale == 1.0f, 150));
			Assert.False(gameMgr.GameCam.DesaturationFX.enabled);
			Assert.False(gameMgr.Hud.powerUpImages[(int)PowerUpType.StopTime].gameObject.activeSelf);
			EngineHost.Frames(10);
			Assert.NotEqual(frozen, ball.transform.position);
			AssertClean(game);
		}
	}

	// ---- J33 ----

	// Ctrl+Shift+F4 adds 1000 coins (money and HUD); Ctrl+Shift+F5 hides and shows the HUD.
	[Fact]
	public void CheatsAddCoinsAndToggleTheHud()
	{
		using (GameScope game = new GameScope())
		{
			GameManager gameMgr = GameScope.StartLevel("1-1");
			Input.SetKey(KeyCode.LeftControl, true);
			Input.SetKey(KeyCode.LeftShift, true);
			GameScope.Tap(KeyCode.F4, 1);
			Assert.Equal(1000, GameSetupInfo.Instance.userInfo.storyModeInfo.Money);
			Assert.Equal("x 1000", gameMgr.Hud.moneyLabel.text);

			GameScope.Tap(KeyCode.F5, 1);
			Assert.False(gameMgr.Hud.gameObject.activeSelf);
			GameScope.Tap(KeyCode.F5, 1);
			Assert.True(gameMgr.Hud.gameObject.activeSelf);
			Input.SetKey(KeyCode.LeftControl, false);
			Input.SetKey(KeyCode.LeftShift, false);
			AssertClean(game);
		}
	}

	// Finishing a level played from Select Chapter (not story mode) saves the profile but leaves the story's last
	// played level as it was.
	[Fact]
	public void FinishingALevelOutsideTheStoryKeepsTheStoryProgress()
	{
		using (GameScope game = new GameScope())
		{
			GameSetupInfo setup = GameSetupInfo.Instance;
			setup.userInfo.storyModeInfo.UpdateLastPlayedLevel("1-1");
			setup.levelName = "1-1";
			setup.gameType = GameType.PlayLevel;
			Assert.True(EngineHost.LoadFirstScene("1-1"));
			EngineHost.Frame();
			FinishLevelWithTheCheat();

			Assert.Equal("1-2", setup.levelName);
			Assert.Equal("1-1", LoadSavedProfile().storyModeInfo.LastPlayedLevelName);
			AssertClean(game);
		}
	}
}

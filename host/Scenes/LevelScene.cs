using System.Collections.Generic;
using UnityEngine;

/// <summary>The pieces of the level LevelScene built last (LevelScene.Pieces), for tests to reach them directly.</summary>
public sealed class LevelPieces
{
	public GameManager gameManager;
	public Ball bigBall;
	/// <summary>The balls of the other pens, in LevelScene.PenKinds order (Joinable: the first of its two Small balls).</summary>
	public Ball[] penBalls;
	public Coin[] coins;
	public SignPost signPost;
	public ShopMachine shopMachine;
	public Ladder ladder;
	public DestructiblePlatform destructiblePlatform;
	public FixedMagnet fixedMagnet;
	public MovingMagnet movingMagnet;
	public Spikey spikey;
	public MechanicDoor door;
	public Button doorButton;
	public Button platformButton;
	public MovingPlatform buttonPlatform;
	public MovingPlatform triggerPlatform;
	public MovingPlatformTriggerConnection platformTrigger;
	public ConveyorBelt conveyorBelt;
	public Teleporter teleporterA;
	public Teleporter teleporterB;
	public Checkpoint checkpoint;
	public DeathArea deathArea;
	public MovingPlatform crusher;
	public DisableBootsArea disableBootsArea;
	public CameraPointOfInterest pointOfInterest;
	public BallShowTrigger ballShowTrigger;
	public Ball hiddenBall;
	public Zone zone;
	public Ball zoneBall;
}

/// <summary>
/// The level scenes "x-y" (1-1 … 8-4, from AutogenListActiveScenes): one arena built in code for every
/// level name. A floor (top at FloorY) runs from ArenaMinX to ArenaMaxX between two walls under a
/// ceiling. Each level piece has its own x range (the constants below), so a test can put the player
/// beside one (LogicPlayer.transform.position; the player's feet are at its origin). The balls bounce in
/// raised pens whose floor and walls are on the "DontCollidePlayers" layer: balls bounce on them, the
/// player walks under them and the hook passes through them, so a ball can be shot from below.
/// Popping a pen's ball drops its power-up (PenPowerUps): the Heavy ball the dynamite (destroy all balls), the
/// Armoured ball an extra life, the Fast ball stop time, the Shielded ball a double hook, the SingleHit ball slow
/// down time; breaking the crate drops a shield. A power-up falls through the pen floor to the arena floor.
/// Start a level as the game does (GameSetupInfo.Instance.levelName/gameType, then
/// EngineHost.LoadFirstScene(name)); the player is LevelScene.Player once the first frame has run, and
/// LevelScene.Pieces holds the pieces built.
/// </summary>
public static class LevelScene
{
	// ---- Arena ----
	public const float FloorY = 0.0f;
	public const float ArenaMinX = 0.0f;
	public const float ArenaMaxX = 820.0f;
	public const float CeilingY = 90.0f;
	public const float Gravity = -100.0f;
	public static readonly Vector2 BoundsMin = new Vector2(-20.0f, -20.0f);
	public static readonly Vector2 BoundsMax = new Vector2(840.0f, 110.0f);

	public static readonly Vector3 SpawnPoint = new Vector3(6.0f, FloorY, 0.0f);

	// ---- Coins (trigger circles at chest height) ----
	public static readonly float[] CoinXs = { 14.0f, 17.0f, 20.0f };
	public const float CoinY = 4.0f;

	// ---- Ball pens: floor top at PenFloorY, walls up to the ceiling ----
	public const float PenFloorY = 22.0f;
	/// <summary>Big yellow ball pen: x from BigBallPenMinX to BigBallPenMaxX; the ball starts at BigBallStart.</summary>
	public const float BigBallPenMinX = 26.0f;
	public const float BigBallPenMaxX = 56.0f;
	public static readonly Vector3 BigBallStart = new Vector3(41.0f, 40.0f, 0.0f);
	/// <summary>Pens of the other kinds, PenWidth wide each from KindPensMinX, in this order (Joinable holds two Small balls, SingleHit its one-pop ball, the others one Medium).</summary>
	public static readonly BallType[] PenKinds = { BallType.Heavy, BallType.Joinable, BallType.Armoured, BallType.Fast, BallType.Shielded, BallType.SingleHit };
	/// <summary>The power-up the ball of each pen drops when popped, in PenKinds order.</summary>
	public static readonly PowerUpType[] PenPowerUps = { PowerUpType.DestroyAllBalls, PowerUpType.Invalid, PowerUpType.ExtraLife, PowerUpType.StopTime, PowerUpType.DoubleHook, PowerUpType.SlowDownTime };
	public const float KindPensMinX = 70.0f;
	public const float PenWidth = 30.0f;

	// ---- Pieces on the floor (x of the piece's centre) ----
	public const float SignPostX = 258.0f;
	public const string SignPostMessage = "SIGNPOST_SHOP";
	public const float ShopMachineX = 268.0f;
	public const float LadderX = 280.0f;
	public const float LadderTopY = 16.0f;
	/// <summary>The ledge the ladder leads to: x from LadderX - 1 to LedgeMaxX, top at LadderTopY.</summary>
	public const float LedgeMaxX = 300.0f;
	public const float DestructiblePlatformX = 312.0f;
	public const float DestructiblePlatformTopY = 9.5f;
	public const string DestructiblePlatformName = "Crate";
	public static readonly Vector3 FixedMagnetPos = new Vector3(326.0f, 35.0f, 0.0f);
	public static readonly Vector3 MovingMagnetFrom = new Vector3(345.0f, 35.0f, 0.0f);
	public static readonly Vector3 MovingMagnetTo = new Vector3(365.0f, 35.0f, 0.0f);
	public const float SpikeyX = 380.0f;
	/// <summary>Buttons hang from the ceiling of a beam at ButtonY, facing down: a hook shot up from below presses them.</summary>
	public const float ButtonY = 20.0f;
	public const float DoorButtonX = 395.0f;
	public const float DoorX = 405.0f;
	public const float DoorHeight = 16.0f;
	public const float PlatformButtonX = 418.0f;
	public static readonly Vector3 ButtonPlatformFrom = new Vector3(430.0f, 9.0f, 0.0f);
	public static readonly Vector3 ButtonPlatformTo = new Vector3(450.0f, 9.0f, 0.0f);
	public const float PlatformTriggerX = 464.0f;
	public static readonly Vector3 TriggerPlatformFrom = new Vector3(472.0f, 9.0f, 0.0f);
	public static readonly Vector3 TriggerPlatformTo = new Vector3(492.0f, 9.0f, 0.0f);
	/// <summary>The conveyor belt is the floor between these x.</summary>
	public const float ConveyorMinX = 500.0f;
	public const float ConveyorMaxX = 520.0f;
	public static readonly Vector2 ConveyorVelocity = new Vector2(10.0f, 0.0f);
	public const float TeleporterAX = 535.0f;
	public const float TeleporterBX = 555.0f;
	public const float CheckpointX = 570.0f;
	public const float DeathAreaMinX = 580.0f;
	public const float DeathAreaMaxX = 586.0f;
	/// <summary>A crusher platform going down and up between these points over the squashing zone on the floor.</summary>
	public static readonly Vector3 CrusherTop = new Vector3(602.0f, 24.0f, 0.0f);
	public static readonly Vector3 CrusherBottom = new Vector3(602.0f, 9.0f, 0.0f);
	public const float DisableBootsMinX = 620.0f;
	public const float DisableBootsMaxX = 640.0f;
	public const float PointOfInterestX = 660.0f;
	public const float BallShowTriggerX = 680.0f;
	/// <summary>Pen of the ball hidden until the player enters the ball-show trigger.</summary>
	public const float ShowBallPenMinX = 690.0f;
	public static readonly Vector3 ShowBallStart = new Vector3(705.0f, 36.0f, 0.0f);
	/// <summary>The zone: its area spans ZoneMinX..ZoneMaxX, walls at both ends, enter trigger at ZoneTriggerX, a Small ball bouncing on the floor inside.</summary>
	public const float ZoneMinX = 740.0f;
	public const float ZoneMaxX = 800.0f;
	public const float ZoneTriggerX = 752.0f;
	public static readonly Vector3 ZoneBallStart = new Vector3(775.0f, 12.0f, 0.0f);

	// ---- Balls ----
	public static readonly float[] BallRadius = { 4.0f, 2.5f, 1.5f, 0.8f };
	public static readonly float[] BallBounceHeight = { 30.0f, 24.0f, 18.0f, 12.0f };
	public const float BallHorizontalSpeed = 10.0f;
	public const float FastBallHorizontalSpeed = 20.0f;

	// ---- Shop: permanent items then single-use ones, in ShopItemType order ----
	public static readonly int[] ShopPrices = { 100, 50, 50, 150, 100, 100, 20, 30, 25 };
	public static readonly string[] ShopDescriptions =
	{
		"an extra heart", "longer stop time", "longer slow down", "the triple hook", "a bigger dynamite blast",
		"a better shield", "a double hook", "an extra life", "a shield"
	};

	// ---- Hooks ----
	public const float HookSpeed = 80.0f;
	public const float HookMaxLength = 70.0f;
	public const float MagnetHookSpeed = 100.0f;

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>The pieces of the level built last (set when a level scene is built).</summary>
	public static LevelPieces Pieces { get; private set; }

	/// <summary>The level names the code can load, in play order.</summary>
	public static string[] Names
	{
		get
		{
			List<string> names = new List<string>();
			foreach (string name in AutogenListActiveScenes.sceneNames)
			{
				int chapter;
				int level;
				if (!name.StartsWith("c_") && GameConstants.GetLevelChapterAndIndex(name, out chapter, out level))
				{
					names.Add(name);
				}
			}
			return names.ToArray();
		}
	}

	/// <summary>The level after levelName in play order; "menu" after the last one (or for an unknown name).</summary>
	public static string NextLevel(string levelName)
	{
		string[] names = Names;
		int index = System.Array.IndexOf(names, levelName);
		return index >= 0 && index + 1 < names.Length ? names[index + 1] : GameConstants.MenusScene;
	}

	/// <summary>The player of the running level (null before the GameManager's Start).</summary>
	public static LogicPlayer Player
	{
		get
		{
			GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
			return gameMgr != null && gameMgr.Initialized ? gameMgr.Player1 : null;
		}
	}

	/// <summary>The level part of the host's status line (in-game screen, lives, money, live balls by size, power-up, weapon); empty outside a level.</summary>
	public static string StatusText()
	{
		GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
		if (gameMgr == null || !gameMgr.Initialized)
		{
			return string.Empty;
		}
		int[] bySize = new int[4];
		EnemiesManager enemies = ObjectTracker.GetObject<EnemiesManager>();
		if (enemies != null)
		{
			foreach (Ball ball in enemies.ActiveBalls)
			{
				bySize[(int)ball.size]++;
			}
		}
		string powerUp = "none";
		UISprite[] icons = gameMgr.Hud.powerUpImages;
		for (int i = 0; i < icons.Length; i++)
		{
			if (icons[i] != null && icons[i].gameObject.activeSelf)
			{
				powerUp = ((PowerUpType)i).ToString();
			}
		}
		if (gameMgr.Player1.ShieldActive)
		{
			powerUp += "+shield";
		}
		string screen = "none";
		foreach (InGameUIScreenType type in System.Enum.GetValues(typeof(InGameUIScreenType)))
		{
			InGameUIScreen ui = gameMgr.UIManager.GetScreen(type);
			if (ui != null && ui.gameObject.activeSelf)
			{
				screen = type.ToString();
			}
		}
		return " ui=" + screen + " lives=" + gameMgr.HealthSystem.LivesLeft + "/" + gameMgr.HealthSystem.MaxLives
			+ " money=" + GameSetupInfo.Instance.userInfo.storyModeInfo.Money
			+ " balls=B" + bySize[0] + ",M" + bySize[1] + ",S" + bySize[2] + ",VS" + bySize[3]
			+ " powerup=" + powerUp + " weapon=" + gameMgr.Hud.WeaponType;
	}

	public static void Register()
	{
		foreach (string name in Names)
		{
			string levelName = name;
			EngineHost.RegisterScene(levelName, () => Build(levelName));
		}
	}

	/// <summary>Builds the level named levelName in the scene being loaded (call it from a scene builder).</summary>
	public static GameManager Build(string levelName)
	{
		GameSetupInfo setup = GameSetupInfo.Instance;
		if (string.IsNullOrEmpty(setup.levelName))
		{
			// Started straight from this scene (host --scene): the level being played is this one.
			setup.levelName = levelName;
		}

		Pieces = new LevelPieces();
		// Managers first: their Awake registers them before the pieces' OnEnable/Start look them up.
		BootScenes.Make<FadeEffect>("FadeEffect", null);
		BootScenes.Make<SFXManager>("SFXManager", null).customRestrictions = new SFXManager.SoundTimeRestrictions[0];
		LevelManager levelMgr = BuildLevelManager();
		BuildEnemiesManager();
		BuildWeaponsManager();
		BuildPowerUpManager();
		BootScenes.Make<MagnetsManager>("MagnetsManager", null);
		BootScenes.Make<ParticleSystem>("BallsFXParticles", null).gameObject.AddComponent<BallsFXParticlesSystem>();
		AccumParticleSystemsManager accum = BootScenes.Make<AccumParticleSystemsManager>("AccumParticleSystems", null);
		BootScenes.Make<ParticleSystem>("Sparks", accum.transform);
		BuildCamera(levelMgr);
		BuildUI();

		GameObject spawn = new GameObject("SpawnPoint");
		spawn.transform.position = SpawnPoint;
		GameManager gameMgr = BootScenes.Make<GameManager>("GameManager", null);
		gameMgr.spawnPoint = spawn.transform;
		gameMgr.playerPrefab = LevelPlayerPrefab();
		gameMgr.nextLevel = NextLevel(levelName);
		Pieces.gameManager = gameMgr;

		BuildArena();
		BuildBallPens();
		BuildPieces();
		return gameMgr;
	}

	// ------------------------------------------------------------------ managers

	static LevelManager BuildLevelManager()
	{
		LevelManager levelMgr = BootScenes.Make<LevelManager>("LevelManager", null);
		levelMgr.gravity = Gravity;
		levelMgr.boundsMin = BoundsMin;
		levelMgr.boundsMax = BoundsMax;
		levelMgr.destructiblePlatformPrefabs = new GameObject[] { Prefab("DestructiblePlatform", BuildDestructiblePlatformPrefab) };
		return levelMgr;
	}

	static void BuildEnemiesManager()
	{
		EnemiesManager enemies = BootScenes.Make<EnemiesManager>("EnemiesManager", null);
		for (int s = 0; s < 4; s++)
		{
			BallSize size = (BallSize)s;
			enemies.yellowBallPrefabs[s] = BallPrefab(BallType.Yellow, size);
			enemies.heavyBallPrefabs[s] = BallPrefab(BallType.Heavy, size);
			enemies.rejoinBallPrefabs[s] = BallPrefab(BallType.Joinable, size);
			enemies.armouredBallPrefabs[s] = BallPrefab(BallType.Armoured, size);
			enemies.fastBallPrefabs[s] = BallPrefab(BallType.Fast, size);
			enemies.shieldBallPrefabs[s] = BallPrefab(BallType.Shielded, size);
		}
		enemies.singleHitBallPrefab = BallPrefab(BallType.SingleHit, BallSize.VerySmall);
		// The single-hit pool is built without a null check, so it gets a (blank) death prefab too.
		enemies.singleHitBallDiePrefab = Prefab("SingleHitBallDie", BuildBallDieFX);
	}

	static void BuildWeaponsManager()
	{
		WeaponsMgr weapons = BootScenes.Make<WeaponsMgr>("WeaponsMgr", null);
		weapons.simpleHookPrefab = Prefab("SimpleHook", () => BuildHookPrefab("SimpleHook", false, true));
		weapons.grapplingHookPrefab = Prefab("GrapplingHook", () => BuildHookPrefab("GrapplingHook", true, false));
		weapons.electricHookPrefab = Prefab("ElectricHook", () => BuildHookPrefab("ElectricHook", false, true));
	}

	static void BuildPowerUpManager()
	{
		PowerUpManager powerUps = BootScenes.Make<PowerUpManager>("PowerUpManager", null);
		powerUps.extraLifePrefab = PowerUpPrefab(PowerUpType.ExtraLife);
		powerUps.slowDownTimePrefab = PowerUpPrefab(PowerUpType.SlowDownTime);
		powerUps.stopTimePrefab = PowerUpPrefab(PowerUpType.StopTime);
		powerUps.shieldPrefab = PowerUpPrefab(PowerUpType.Shield);
		powerUps.destroyAllBallsPrefab = PowerUpPrefab(PowerUpType.DestroyAllBalls);
		powerUps.doubleHookPrefab = PowerUpPrefab(PowerUpType.DoubleHook);
	}

	static void BuildCamera(LevelManager levelMgr)
	{
		GameObject go = new GameObject("Main Camera");
		go.transform.position = new Vector3(SpawnPoint.x, SpawnPoint.y + 20.0f, -50.0f);
		go.AddComponent<Camera>();
		go.AddComponent<CameraShakeEffect>();
		GameCamera gameCam = go.AddComponent<GameCamera>();
		gameCam.levelMgr = levelMgr;
		gameCam.composeShader = Shader.Find("Hidden/ComposeShader");
		gameCam.blurPlaneShader = Shader.Find("Hidden/BlurPlaneShader");
	}

	// ------------------------------------------------------------------ UI

	static void BuildUI()
	{
		InGameUIManager ui = BootScenes.Make<InGameUIManager>("InGameUI", null);
		ui.firstScreen = InGameUIScreenType.HUD;
		Transform root = ui.transform;

		HUD hud = BootScenes.Make<HUD>("HUD", root);
		hud.healthImagesParent = new GameObject("Hearts").transform;
		hud.healthImagesParent.SetParent(hud.transform, false);
		hud.heartImage = Sprite("Heart", hud.healthImagesParent, "heart");
		UIProgressBar energy = BootScenes.Make<UIProgressBar>("EnergyBar", hud.transform);
		energy.backgroundWidget = BootScenes.Make<UIWidget>("Background", energy.transform);
		energy.foregroundWidget = BootScenes.Make<UIWidget>("Foreground", energy.transform);
		energy.value = 1.0f;
		hud.energyBar = energy;
		for (int i = 0; i < hud.weaponImages.Length; i++)
		{
			hud.weaponImages[i] = Sprite("Weapon" + (WeaponType)i, hud.transform, "weapon" + (WeaponType)i);
		}
		for (int i = 0; i < hud.powerUpImages.Length; i++)
		{
			hud.powerUpImages[i] = Sprite("PowerUp" + (PowerUpType)i, hud.transform, "powerUp" + (PowerUpType)i);
		}
		hud.signPostParent = new GameObject("SignPostPanel").transform;
		hud.signPostParent.SetParent(hud.transform, false);
		hud.signPostIcon = Sprite("SignPostIcon", hud.signPostParent, string.Empty);
		hud.signPostMessage = Label("SignPostMessage", hud.signPostParent, string.Empty);
		hud.moneyLabel = Label("Money", hud.transform, "x 0");

		// Every screen but the HUD starts hidden; InGameUIManager.Init finds them anyway and shows the first one.
		PauseScreen pause = BootScenes.Make<PauseScreen>("PauseScreen", root);
		pause.gameObject.SetActive(false);
		Label("PauseLabel", pause.transform, "PAUSED (A: resume, Y: menu)");

		ShopScreen shop = BootScenes.Make<ShopScreen>("ShopScreen", root);
		// Its OnEnable needs the shop data, which ShopScreen.Init creates.
		shop.gameObject.SetActive(false);
		shop.shopItemsPrefab = Prefab("ShopItemsInfo", BuildShopItemsPrefab);
		for (int i = 0; i < shop.items.Length; i++)
		{
			UIShopItemButton item = BootScenes.Make<UIShopItemButton>("Item" + (ShopItemType)i, shop.transform);
			item.shopItem = (ShopItemType)i;
			item.itemIconSprite = BootScenes.Make<UITexture>("Icon", item.transform);
			item.priceLabel = Label("Price", item.transform, ShopPrices[i].ToString());
			item.descriptionLabel = Label("Description", item.transform, ShopDescriptions[i]);
			item.selectionSprite = Sprite("Selection", item.transform, "selection");
			shop.items[i] = item;
		}
		shop.moneyLabel = Label("ShopMoney", shop.transform, "0");

		ConfirmSaleScreen confirm = BootScenes.Make<ConfirmSaleScreen>("ConfirmSaleScreen", root);
		confirm.gameObject.SetActive(false);
		confirm.textLabel = Label("ConfirmText", confirm.transform, string.Empty);
		confirm.iconTexture = BootScenes.Make<UITexture>("ConfirmIcon", confirm.transform);

		ControllerDisconnectedScreen disconnected = BootScenes.Make<ControllerDisconnectedScreen>("ControllerDisconnectedScreen", root);
		disconnected.gameObject.SetActive(false);
		Label("DisconnectedLabel", disconnected.transform, "Controller disconnected: press Return");
	}

	static UISprite Sprite(string name, Transform parent, string spriteName)
	{
		UISprite sprite = BootScenes.Make<UISprite>(name, parent);
		sprite.spriteName = spriteName;
		return sprite;
	}

	static UILabel Label(string name, Transform parent, string text)
	{
		UILabel label = BootScenes.Make<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	static GameObject BuildShopItemsPrefab()
	{
		GameObject go = new GameObject("ShopItemsInfo");
		ShopItemsInfo info = go.AddComponent<ShopItemsInfo>();
		info.permanentItems = new ShopItemsInfo.ShopItem[ShopItemsInfo.NumPermanentItems];
		info.singleUseItems = new ShopItemsInfo.ShopItem[ShopItemsInfo.NumSingleUseItems];
		for (int i = 0; i < ShopPrices.Length; i++)
		{
			ShopItemsInfo.ShopItem item = new ShopItemsInfo.ShopItem();
			item.type = (ShopItemType)i;
			item.icon = new Texture2D(64, 64);
			item.price = ShopPrices[i];
			item.description = ShopDescriptions[i];
			if (i < ShopItemsInfo.NumPermanentItems)
			{
				info.permanentItems[i] = item;
			}
			else
			{
				info.singleUseItems[i - ShopItemsInfo.NumPermanentItems] = item;
			}
		}
		return go;
	}

	// ------------------------------------------------------------------ prefabs

	/// <summary>Prefabs are built once and kept (as the engine keeps prefabs across scene loads) until EngineHost.Reset destroys them.</summary>
	static GameObject Prefab(string key, System.Func<GameObject> build)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(key, out prefab) || prefab == null)
		{
			prefab = EngineHost.MakePrefab(build());
			prefabs[key] = prefab;
		}
		return prefab;
	}

	/// <summary>The shared player prefab plus a SquashableObj, so squashing zones can crush the player.</summary>
	public static GameObject LevelPlayerPrefab()
	{
		return Prefab("LevelPlayer", () =>
		{
			GameObject player = Object.Instantiate(PlayerPrefab.Build());
			player.name = "Player";
			player.AddComponent<SquashableObj>();
			return player;
		});
	}

	static int Layer(string name)
	{
		return LayerMask.NameToLayer(name);
	}

	/// <summary>The ball prefab of a type and size (SingleHit has one, whatever the size).</summary>
	public static GameObject BallPrefab(BallType type, BallSize size)
	{
		if (type == BallType.SingleHit)
		{
			size = BallSize.VerySmall;
		}
		return Prefab("Ball" + type + size, () => BuildBallPrefab(type, size));
	}

	static GameObject BuildBallPrefab(BallType type, BallSize size)
	{
		GameObject go = new GameObject(type + "Ball" + size);
		go.layer = Layer("Balls");
		Ball ball;
		switch (type)
		{
			case BallType.Heavy:
				ball = go.AddComponent<HeavyBall>();
				break;
			case BallType.Joinable:
				ball = go.AddComponent<JoinableBall>();
				break;
			case BallType.Fast:
				FastBall fast = go.AddComponent<FastBall>();
				fast.leftMat = new Material(Shader.Find("Sprites/Default"));
				fast.leftMat.name = "FastBallLeft";
				fast.rightMat = new Material(Shader.Find("Sprites/Default"));
				fast.rightMat.name = "FastBallRight";
				ball = fast;
				break;
			case BallType.Shielded:
				ShieldedBall shielded = go.AddComponent<ShieldedBall>();
				GameObject shield = new GameObject("Shield");
				shield.layer = go.layer;
				shield.transform.SetParent(go.transform, false);
				shield.AddComponent<SpriteRenderer>().sprite = new Sprite();
				shielded.shield = shield;
				shielded.extraSpeedWhenHit = 10.0f;
				ball = shielded;
				break;
			default:
				// Yellow, Armoured and SingleHit have no class of their own.
				ball = go.AddComponent<BouncingBall>();
				break;
		}
		BouncingBall bouncing = (BouncingBall)ball;
		bouncing.ballMat = new Material(Shader.Find("Sprites/Default"));
		bouncing.ballMat.name = type + "BallMat";
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();

		int s = (int)size;
		float radius = BallRadius[s];
		if (type == BallType.SingleHit)
		{
			// One pop and gone: it is VerySmall (no split) but as big as a Medium ball.
			size = BallSize.VerySmall;
			radius = BallRadius[(int)BallSize.Medium];
			s = (int)BallSize.Medium;
		}
		ball.type = type;
		ball.size = size;
		ball.radius = radius;
		ball.bounceHeight = BallBounceHeight[s];
		ball.horiztonalSpeed = type == BallType.Fast ? FastBallHorizontalSpeed : BallHorizontalSpeed;
		ball.splitVerticalSpeed = 30.0f;
		ball.minBounceSpeed = 10.0f;
		ball.ballPopSound = AudioClip.Create("BallPop", 0.3f);
		// Heavy balls shake the camera when they bounce near the player, whose feet are 24 or more below a ball
		// bouncing on a pen floor.
		ball.camShakeOnBounce = type == BallType.Heavy;
		ball.shakeInfo.distNoEffect = 30.0f;
		// The unit mesh and collider are scaled to the radius, as in the ball prefabs of the game.
		go.transform.localScale = new Vector3(radius, radius, 1.0f);
		CircleCollider2D col = go.AddComponent<CircleCollider2D>();
		col.radius = 1.0f;
		col.isTrigger = true;
		go.AddComponent<SquashableObj>();
		return go;
	}

	static GameObject BuildBallDieFX()
	{
		GameObject go = new GameObject("BallDieFX");
		go.AddComponent<PooledParticleFX>();
		ParticleSystem ps = BootScenes.Make<ParticleSystem>("Particles", go.transform);
		ps.loop = false;
		ps.playOnAwake = false;
		return go;
	}

	static GameObject BuildHookPrefab(string name, bool magnet, bool electric)
	{
		GameObject go = new GameObject(name);
		Hook hook = magnet ? go.AddComponent<MagnetHook>() : go.AddComponent<Hook>();
		hook.speed = magnet ? MagnetHookSpeed : HookSpeed;
		hook.maxLength = HookMaxLength;
		hook.electrified = electric;
		hook.ShootSound = AudioClip.Create(name + "Shot", 0.2f);

		GameObject head = new GameObject("Head");
		head.transform.SetParent(go.transform, false);
		head.AddComponent<MeshFilter>();
		hook.head = head.AddComponent<MeshRenderer>();

		GameObject cable = new GameObject("Cable");
		cable.transform.SetParent(go.transform, false);
		cable.AddComponent<MeshFilter>();
		cable.AddComponent<MeshRenderer>();
		hook.cable = cable.AddComponent<Cable>();

		Utils.SetLayerRecursively(go, Layer("Hooks"));
		return go;
	}

	static GameObject PowerUpPrefab(PowerUpType type)
	{
		return Prefab("PowerUp" + type, () =>
		{
			GameObject go = new GameObject("PowerUp" + type);
			go.layer = Layer("Triggers");
			PowerUp powerUp = go.AddComponent<PowerUp>();
			powerUp.type = type;
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(3.0f, 3.0f);
			box.offset = new Vector2(0.0f, 1.5f);
			box.isTrigger = true;
			GameObject visuals = new GameObject("Visuals");
			visuals.layer = go.layer;
			visuals.transform.SetParent(go.transform, false);
			visuals.AddComponent<SpriteRenderer>().sprite = new Sprite();
			if (type == PowerUpType.DestroyAllBalls)
			{
				// The blast area around the pickup: twice the 35-unit reach of the dynamite.
				DottedLineSquare square = BootScenes.Make<DottedLineSquare>("BlastArea", go.transform);
				square.mat = new Material(Shader.Find("Sprites/Default"));
				square.size = new Vector2(70.0f, 70.0f);
			}
			return go;
		});
	}

	static GameObject BuildDestructiblePlatformPrefab()
	{
		GameObject go = new GameObject("DestructiblePlatform");
		go.layer = Layer("Platforms");
		go.AddComponent<SpriteRenderer>().sprite = new Sprite();
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(8.0f, 1.0f);
		DestructiblePlatform platform = go.AddComponent<DestructiblePlatform>();
		platform.platformName = DestructiblePlatformName;
		platform.col = box;
		platform.pieces = new Transform[4];
		for (int i = 0; i < platform.pieces.Length; i++)
		{
			GameObject piece = new GameObject("Piece" + i);
			piece.layer = Layer("FX");
			piece.transform.SetParent(go.transform, false);
			piece.transform.localPosition = new Vector3(-3.0f + 2.0f * i, 0.25f, 0.0f);
			piece.AddComponent<SpriteRenderer>().sprite = new Sprite();
			piece.SetActive(false);
			platform.pieces[i] = piece.transform;
		}
		return go;
	}

	// ------------------------------------------------------------------ arena

	/// <summary>A GameObject at pos with a box collider (size, centred at offset) on the layer.</summary>
	static BoxCollider2D Box(string name, Transform parent, Vector3 pos, Vector2 size, Vector2 offset, string layer, bool trigger)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		go.transform.position = pos;
		go.layer = Layer(layer);
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.offset = offset;
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>A solid block covering the rectangle (xMin, yMin)-(xMax, yMax).</summary>
	static BoxCollider2D Block(string name, Transform parent, float xMin, float yMin, float xMax, float yMax, string layer)
	{
		Vector3 center = new Vector3(0.5f * (xMin + xMax), 0.5f * (yMin + yMax), 0.0f);
		BoxCollider2D box = Box(name, parent, center, new Vector2(xMax - xMin, yMax - yMin), Vector2.zero, layer, false);
		box.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite();
		return box;
	}

	/// <summary>A trigger standing on the floor at x: its object sits at (x, FloorY), the box rises size.y from there.</summary>
	static BoxCollider2D FloorTrigger(string name, float x, Vector2 size, string layer)
	{
		return Box(name, null, new Vector3(x, FloorY, 0.0f), size, new Vector2(0.0f, 0.5f * size.y), layer, true);
	}

	static void BuildArena()
	{
		Transform arena = new GameObject("Arena").transform;
		// The conveyor belt is the floor between ConveyorMinX and ConveyorMaxX (BuildPlatforms).
		Block("Floor", arena, ArenaMinX - 10.0f, FloorY - 10.0f, ConveyorMinX, FloorY, "Default");
		Block("Floor", arena, ConveyorMaxX, FloorY - 10.0f, ArenaMaxX + 10.0f, FloorY, "Default");
		Block("LeftWall", arena, ArenaMinX - 10.0f, FloorY, ArenaMinX, CeilingY, "Default");
		Block("RightWall", arena, ArenaMaxX, FloorY, ArenaMaxX + 10.0f, CeilingY, "Default");
		Block("Ceiling", arena, ArenaMinX - 10.0f, CeilingY, ArenaMaxX + 10.0f, CeilingY + 10.0f, "Default");
	}

	/// <summary>A raised pen: a floor at PenFloorY and two walls up to the ceiling, all on "DontCollidePlayers".</summary>
	static void Pen(string name, float xMin, float xMax)
	{
		Transform pen = new GameObject(name).transform;
		Block("PenFloor", pen, xMin, PenFloorY - 1.0f, xMax, PenFloorY, "DontCollidePlayers");
		Block("PenLeftWall", pen, xMin - 1.0f, PenFloorY, xMin, CeilingY, "DontCollidePlayers");
		Block("PenRightWall", pen, xMax, PenFloorY, xMax + 1.0f, CeilingY, "DontCollidePlayers");
	}

	/// <summary>A ball of the type and size placed in the scene at pos, bouncing on bounceFloor.</summary>
	public static Ball PlaceBall(BallType type, BallSize size, Vector3 pos, float bounceFloor)
	{
		GameObject go = Object.Instantiate(BallPrefab(type, size));
		go.transform.position = pos;
		Ball ball = go.GetComponent<Ball>();
		go.name = type + "Ball" + ball.size;
		ball.bounceFloor = bounceFloor;
		return ball;
	}

	static void BuildBallPens()
	{
		Pen("BigBallPen", BigBallPenMinX, BigBallPenMaxX);
		Pieces.bigBall = PlaceBall(BallType.Yellow, BallSize.Big, BigBallStart, PenFloorY);
		Pieces.penBalls = new Ball[PenKinds.Length];
		for (int i = 0; i < PenKinds.Length; i++)
		{
			BallType type = PenKinds[i];
			float xMin = KindPensMinX + i * PenWidth;
			Pen(type + "BallPen", xMin, xMin + PenWidth);
			float x = xMin + 0.5f * PenWidth;
			if (type == BallType.Joinable)
			{
				Pieces.penBalls[i] = PlaceBall(type, BallSize.Small, new Vector3(x - 6.0f, PenFloorY + 10.0f, 0.0f), PenFloorY);
				PlaceBall(type, BallSize.Small, new Vector3(x + 6.0f, PenFloorY + 10.0f, 0.0f), PenFloorY);
			}
			else
			{
				Pieces.penBalls[i] = PlaceBall(type, BallSize.Medium, new Vector3(x, PenFloorY + 14.0f, 0.0f), PenFloorY);
			}
			Pieces.penBalls[i].powerUpType = PenPowerUps[i];
		}
	}

	// ------------------------------------------------------------------ pieces

	static void BuildPieces()
	{
		Pieces.coins = new Coin[CoinXs.Length];
		for (int i = 0; i < CoinXs.Length; i++)
		{
			GameObject coin = new GameObject("Coin" + i);
			coin.layer = Layer("Triggers");
			coin.transform.position = new Vector3(CoinXs[i], CoinY, 0.0f);
			coin.AddComponent<SpriteRenderer>().sprite = new Sprite();
			CircleCollider2D col = coin.AddComponent<CircleCollider2D>();
			col.radius = 1.0f;
			col.isTrigger = true;
			Pieces.coins[i] = coin.AddComponent<Coin>();
		}

		SignPost sign = FloorTrigger("SignPost", SignPostX, new Vector2(6.0f, 10.0f), "Triggers").gameObject.AddComponent<SignPost>();
		sign.messageStr = SignPostMessage;
		sign.buttonIcon = GamepadButtonType.B;
		Pieces.signPost = sign;

		ShopMachine shop = FloorTrigger("ShopMachine", ShopMachineX, new Vector2(6.0f, 10.0f), "Triggers").gameObject.AddComponent<ShopMachine>();
		GameObject indicator = new GameObject("ShopSign");
		indicator.transform.SetParent(shop.transform, false);
		indicator.transform.localPosition = new Vector3(0.0f, 12.0f, 0.0f);
		indicator.AddComponent<SpriteRenderer>().sprite = new Sprite();
		shop.indicatorSign = indicator;
		Pieces.shopMachine = shop;

		Pieces.ladder = FloorTrigger("Ladder", LadderX, new Vector2(2.0f, LadderTopY - FloorY), "Ladders").gameObject.AddComponent<Ladder>();
		Block("Ledge", null, LadderX - 1.0f, LadderTopY - 1.0f, LedgeMaxX, LadderTopY, "Platforms");

		GameObject crate = Object.Instantiate(Prefab("DestructiblePlatform", BuildDestructiblePlatformPrefab));
		crate.name = "DestructiblePlatform";
		crate.transform.position = new Vector3(DestructiblePlatformX, DestructiblePlatformTopY - 0.5f, 0.0f);
		Pieces.destructiblePlatform = crate.GetComponent<DestructiblePlatform>();
		Pieces.destructiblePlatform.powerUpType = PowerUpType.Shield;

		BuildMagnets();
		BuildSpikey();
		BuildSwitches();
		BuildPlatforms();
		BuildTeleporters();
		BuildHazards();
		BuildZone();
	}

	static BaseMagnet Magnet(string name, Vector3 pos, bool moving)
	{
		GameObject go = new GameObject(name);
		go.layer = Layer("Magnets");
		go.transform.position = pos;
		CircleCollider2D col = go.AddComponent<CircleCollider2D>();
		col.radius = 1.5f;
		col.isTrigger = true;
		GameObject visuals = new GameObject("Visuals");
		visuals.transform.SetParent(go.transform, false);
		visuals.AddComponent<SpriteRenderer>().sprite = new Sprite();
		BaseMagnet magnet;
		if (moving)
		{
			go.AddComponent<Rigidbody2D>().isKinematic = true;
			magnet = go.AddComponent<MovingMagnet>();
		}
		else
		{
			magnet = go.AddComponent<FixedMagnet>();
		}
		magnet.selectedSprite = new Sprite();
		magnet.rechargeBoots = true;
		return magnet;
	}

	static void BuildMagnets()
	{
		Pieces.fixedMagnet = (FixedMagnet)Magnet("FixedMagnet", FixedMagnetPos, false);
		MovingMagnet moving = (MovingMagnet)Magnet("MovingMagnet", MovingMagnetFrom, true);
		Pieces.movingMagnet = moving;
		Vector3[] points = { MovingMagnetTo, MovingMagnetFrom };
		moving.waypoints = new MagnetWaypoint[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			MagnetWaypoint waypoint = BootScenes.Make<MagnetWaypoint>("MagnetWaypoint" + i, null);
			waypoint.transform.position = points[i];
			waypoint.waitTime = 0.5f;
			moving.waypoints[i] = waypoint;
		}
	}

	static void BuildSpikey()
	{
		BoxCollider2D box = Box("Spikey", null, new Vector3(SpikeyX, FloorY + 2.0f, 0.0f), new Vector2(2.0f, 2.0f), Vector2.zero, "Default", false);
		box.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
		GameObject go = box.gameObject;
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		Spikey spikey = go.AddComponent<Spikey>();
		Pieces.spikey = spikey;
		spikey.spikeyMat = new Material(Shader.Find("Sprites/Default"));
		spikey.eyeRoot = new GameObject("EyeRoot").transform;
		spikey.eyeRoot.SetParent(go.transform, false);
		GameObject eye = new GameObject("Eye");
		eye.transform.SetParent(spikey.eyeRoot, false);
		spikey.eye = eye.AddComponent<SpriteRenderer>();
		for (int i = 0; i < spikey.eyePositions.Length; i++)
		{
			Transform p = new GameObject("EyePos" + i).transform;
			p.SetParent(spikey.eyeRoot, false);
			p.localPosition = new Vector3(-0.25f + 0.1f * i, 0.2f, -0.1f);
			spikey.eyePositions[i] = p;
		}
	}

	/// <summary>A button hanging under a beam at (x, ButtonY), facing down (hit by a hook going up).</summary>
	static Button HangingButton(string name, float x, BaseSwitchConnectedObj target)
	{
		Block(name + "Beam", null, x - 3.0f, ButtonY, x + 3.0f, ButtonY + 1.0f, "Default");
		BoxCollider2D box = Box(name, null, new Vector3(x, ButtonY - 0.5f, 0.0f), new Vector2(3.0f, 1.0f), Vector2.zero, "Switches", false);
		box.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
		GameObject visuals = new GameObject("Visuals");
		visuals.transform.SetParent(box.transform, false);
		visuals.AddComponent<SpriteRenderer>();
		Button button = box.gameObject.AddComponent<Button>();
		button.notPressedSprite = new Sprite();
		button.notPressedSprite.name = "ButtonUp";
		button.pressedSprite = new Sprite();
		button.pressedSprite.name = "ButtonDown";
		button.connectedObjs = new BaseSwitchConnectedObj[] { target };
		return button;
	}

	static MovingPlatform Platform(string name, Vector3 from, Vector3 to)
	{
		GameObject go = new GameObject(name);
		go.layer = Layer("Platforms");
		go.transform.position = from;
		go.AddComponent<SpriteRenderer>().sprite = new Sprite();
		go.AddComponent<BoxCollider2D>().size = new Vector2(8.0f, 1.0f);
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		MovingPlatform platform = go.AddComponent<MovingPlatform>();
		platform.routePoints = new Transform[2];
		Vector3[] points = { from, to };
		for (int i = 0; i < points.Length; i++)
		{
			Transform p = new GameObject(name + "Point" + i).transform;
			p.position = points[i];
			platform.routePoints[i] = p;
		}
		return platform;
	}

	static void BuildSwitches()
	{
		GameObject door = new GameObject("MechanicDoor");
		door.transform.position = new Vector3(DoorX, FloorY, 0.0f);
		MechanicDoor mechanicDoor = door.AddComponent<MechanicDoor>();
		BoxCollider2D visuals = Box("DoorVisuals", door.transform, door.transform.position, new Vector2(2.0f, DoorHeight), new Vector2(0.0f, 0.5f * DoorHeight), "Default", false);
		visuals.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite();
		mechanicDoor.doorVisuals = visuals.transform;
		mechanicDoor.initialState = MechanicDoor.DoorState.Down;
		mechanicDoor.upOffset = new Vector3(0.0f, DoorHeight, 0.0f);
		Pieces.door = mechanicDoor;
		Pieces.doorButton = HangingButton("DoorButton", DoorButtonX, mechanicDoor);

		MovingPlatform platform = Platform("ButtonPlatform", ButtonPlatformFrom, ButtonPlatformTo);
		MovingPlatformButtonConnection connection = platform.gameObject.AddComponent<MovingPlatformButtonConnection>();
		Pieces.buttonPlatform = platform;
		Pieces.platformButton = HangingButton("PlatformButton", PlatformButtonX, connection);
	}

	static void BuildPlatforms()
	{
		MovingPlatform platform = Platform("TriggerPlatform", TriggerPlatformFrom, TriggerPlatformTo);
		MovingPlatformTriggerConnection connection = FloorTrigger("PlatformTrigger", PlatformTriggerX, new Vector2(4.0f, 8.0f), "Triggers").gameObject.AddComponent<MovingPlatformTriggerConnection>();
		connection.movingPlatform = platform;
		connection.resetPointOnDeath = true;
		Pieces.triggerPlatform = platform;
		Pieces.platformTrigger = connection;

		BoxCollider2D belt = Block("ConveyorBelt", null, ConveyorMinX, FloorY - 10.0f, ConveyorMaxX, FloorY, "Platforms");
		Pieces.conveyorBelt = belt.gameObject.AddComponent<ConveyorBelt>();
		Pieces.conveyorBelt.velocity = ConveyorVelocity;
	}

	static Teleporter Teleporter(string name, float x)
	{
		GameObject go = FloorTrigger(name, x, new Vector2(4.0f, 8.0f), "Triggers").gameObject;
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip("Idle", 1.0f);
		anim.AddClip("InitTeleportation", 0.5f);
		Teleporter teleporter = go.AddComponent<Teleporter>();
		teleporter.playerPos = new GameObject("PlayerPos").transform;
		teleporter.playerPos.SetParent(go.transform, false);
		GameObject message = new GameObject("TeleportMessage");
		message.transform.SetParent(go.transform, false);
		message.transform.localPosition = new Vector3(0.0f, 10.0f, 0.0f);
		message.AddComponent<SpriteRenderer>().sprite = new Sprite();
		teleporter.message = message;
		return teleporter;
	}

	static void BuildTeleporters()
	{
		Teleporter a = Teleporter("TeleporterA", TeleporterAX);
		Teleporter b = Teleporter("TeleporterB", TeleporterBX);
		a.otherEnd = b;
		b.otherEnd = a;
		Pieces.teleporterA = a;
		Pieces.teleporterB = b;
	}

	static void BuildHazards()
	{
		Pieces.checkpoint = FloorTrigger("Checkpoint", CheckpointX, new Vector2(4.0f, 8.0f), "Triggers").gameObject.AddComponent<Checkpoint>();
		Pieces.deathArea = FloorTrigger("DeathArea", 0.5f * (DeathAreaMinX + DeathAreaMaxX), new Vector2(DeathAreaMaxX - DeathAreaMinX, 2.0f), "Triggers").gameObject.AddComponent<DeathArea>();

		MovingPlatform crusher = Platform("Crusher", CrusherTop, CrusherBottom);
		crusher.speed = 8.0f;
		crusher.waitingTimeAtWaypoints = 1.0f;
		Pieces.crusher = crusher;
		SquashingZone top = Box("CrusherSquashZone", crusher.transform, CrusherTop + new Vector3(0.0f, -1.0f, 0.0f), new Vector2(7.0f, 1.0f), Vector2.zero, "Triggers", true).gameObject.AddComponent<SquashingZone>();
		top.isTopZone = true;
		FloorTrigger("FloorSquashZone", CrusherTop.x, new Vector2(7.0f, 1.0f), "Triggers").gameObject.AddComponent<SquashingZone>();

		DisableBootsArea boots = Box("DisableBootsArea", null, new Vector3(0.5f * (DisableBootsMinX + DisableBootsMaxX), 0.5f * (FloorY + CeilingY), 0.0f),
			new Vector2(DisableBootsMaxX - DisableBootsMinX, CeilingY - FloorY), Vector2.zero, "Triggers", true).gameObject.AddComponent<DisableBootsArea>();
		boots.bootsDisabledSound = AudioClip.Create("BootsDisabled", 0.3f);
		Pieces.disableBootsArea = boots;

		// The area reaches the no-attraction distances (30), so the pull and the wider view fade in instead of jumping.
		CameraPointOfInterest poi = Box("CameraPointOfInterest", null, new Vector3(PointOfInterestX, FloorY + 10.0f, 0.0f), new Vector2(60.0f, 60.0f), Vector2.zero, "Triggers", true)
			.gameObject.AddComponent<CameraPointOfInterest>();
		poi.maxAttractionDistX = 5.0f;
		poi.noAttractionDistX = 30.0f;
		poi.maxAttractionDistY = 5.0f;
		poi.noAttractionDistY = 30.0f;
		poi.modifyFieldOfView = true;
		poi.maxFoVDist = 5.0f;
		poi.noFoVDist = 30.0f;
		Pieces.pointOfInterest = poi;

		BallShowTrigger show = FloorTrigger("BallShowTrigger", BallShowTriggerX, new Vector2(4.0f, 10.0f), "Triggers").gameObject.AddComponent<BallShowTrigger>();
		Pen("ShowBallPen", ShowBallPenMinX, ShowBallPenMinX + PenWidth);
		Ball hidden = PlaceBall(BallType.Yellow, BallSize.Medium, ShowBallStart, PenFloorY);
		hidden.showTrigger = show;
		Pieces.ballShowTrigger = show;
		Pieces.hiddenBall = hidden;
	}

	static void BuildZone()
	{
		Zone zone = Box("Zone", null, new Vector3(0.5f * (ZoneMinX + ZoneMaxX), 0.5f * (FloorY + CeilingY), 0.0f),
			new Vector2(ZoneMaxX - ZoneMinX, CeilingY - FloorY), Vector2.zero, "Zones", true).gameObject.AddComponent<Zone>();
		zone.enterTrigger = FloorTrigger("ZoneEnterTrigger", ZoneTriggerX, new Vector2(4.0f, 10.0f), "Triggers").gameObject.AddComponent<ZoneEnterTrigger>();
		float[] wallXs = { ZoneMinX - 0.5f, ZoneMaxX + 0.5f };
		zone.walls = new ZoneWall[wallXs.Length];
		for (int i = 0; i < wallXs.Length; i++)
		{
			GameObject wall = new GameObject("ZoneWall" + i);
			wall.transform.position = new Vector3(wallXs[i], FloorY, 0.0f);
			wall.AddComponent<Animator>().SetStateLength("Active", 0.5f);
			ZoneWall zoneWall = wall.AddComponent<ZoneWall>();
			BoxCollider2D col = Box("WallCollider", wall.transform, wall.transform.position, new Vector2(1.0f, CeilingY - FloorY), new Vector2(0.0f, 0.5f * (CeilingY - FloorY)), "DontCollidePlayers", false);
			zoneWall.wallCollider = col.gameObject;
			zone.walls[i] = zoneWall;
		}
		Pieces.zone = zone;
		Pieces.zoneBall = PlaceBall(BallType.Yellow, BallSize.Small, ZoneBallStart, FloorY);
	}
}

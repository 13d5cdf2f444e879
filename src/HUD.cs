/*
 * Drives the in-game HUD: hearts for lives, the selected weapon icon, the current power-up icon,
 * an energy bar, a coin count and a signpost message panel with a button icon. Init clones the
 * heart sprite into a grid sized for the fully upgraded health capacity and subscribes to the
 * health system, after which OnHealthChanged toggles the hearts. ScreenUpdate only animates
 * power-up blinking; everything else changes when callers use the properties and methods. Static
 * helpers map a gamepad button and input type to a sprite name, with key sprites for keyboard and
 * Xbox sprites for every other input type.
 */
using UnityEngine;

public class HUD : InGameUIScreen 
{
    public Transform healthImagesParent = null;
    public UISprite heartImage = null;
    public float distBetweenHearts = 40.0f;
    public UIProgressBar energyBar = null;
    /// <summary>
    /// Indexed by (int)WeaponType; SetWeaponType looks at the first four slots and skips null ones.
    /// </summary>
    public UISprite[] weaponImages = new UISprite[4];
	/// <summary>
	/// Indexed by (int)PowerUpType; null slots are allowed and are treated like Invalid.
	/// </summary>
	public UISprite[] powerUpImages = new UISprite[6];
	public Transform signPostParent = null;
	public UISprite signPostIcon = null;
	public UILabel signPostMessage = null;
	public UILabel moneyLabel = null;

	/// <summary>
	/// Invalid means no power-up icon is shown and blinking is skipped.
	/// </summary>
	private PowerUpType powerUpType = PowerUpType.Invalid;
    private Health health = null;
    private UISprite[] livesImages;
    private WeaponType weaponType;
    /// <summary>
    /// Starts at 0, and the Money setter only writes the label when the value differs, so a stored
    /// amount of 0 at Init leaves the label as it was authored.
    /// </summary>
    private int money = 0;
	private float blinkingTimer = 0.0f;
	private bool powerUpIconBlinking = false;

    public override InGameUIScreenType Type
    {
        get
        {
            return InGameUIScreenType.HUD;
        }
    }

    public WeaponType WeaponType
    {
        get
        {
            return weaponType;
        }
        set
        {
            SetWeaponType(value);
        }
    }

    public bool EnergyBarActive
    {
        get
        {
            return energyBar.gameObject.activeSelf;
        }
        set
        {
            energyBar.gameObject.SetActive(value);
        }
    }

    public float EnergyValue
    {
        get
        {
            return energyBar.value;
        }
        set
        {
            energyBar.value = value;
        }
    }

	public int Money
	{
		get
		{
			return money;
		}
		set
		{
			if(money != value)
			{
				money = value;
				// For example 25 coins shows "x 25".
				moneyLabel.text = "x " + money;
			}
		}
	}

	public bool PowerUpIconBlinking
	{
		get
		{
			return powerUpIconBlinking;
		}
	}

    public override void Init(InGameUIManager uiMgr)
    {
        base.Init(uiMgr);

        GameManager gameMgr = uiMgr.GameMgr;
        health = gameMgr.HealthSystem;

        // Sized for the fully upgraded capacity so later health upgrades can be shown without
        // creating more hearts; OnHealthChanged requires MaxLives to stay within this length.
        int maxLives = GameConstants.MaxHealthCapacityFullyUpgraded;
        livesImages = new UISprite[maxLives];
        // The original heart is slot 0; the loop below only creates and toggles slots 1 onward.
        livesImages[0] = heartImage;
        int initialLives = health.InitialLives;
        for (int i=1; i<maxLives; ++i)
        {
            // The clone starts at the original's world position; after reparenting, the offset is
            // added to its local position, so placement is relative to the original heart.
            GameObject newObj = Instantiate(heartImage.gameObject, heartImage.transform.position, heartImage.transform.rotation);
            livesImages[i] = newObj.GetComponent<UISprite>();

            // Set up the transform
            livesImages[i].transform.SetParent(heartImage.transform.parent);
            // Scale is forced to 1 after reparenting so every clone matches the original size.
            livesImages[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            // Hearts are laid out five per row: for i = 7 the column is 2 and the row is 1, so
            // with the default spacing of 40 the offset is (80, 40).
            float deltaX = (i % 5) * distBetweenHearts;
            float deltaY = (i / 5) * distBetweenHearts;
            livesImages[i].transform.localPosition += new Vector3(deltaX, deltaY, 0.0f);
            
            // Activate the ones that are initially there for the player
            livesImages[i].gameObject.SetActive(i < initialLives);
        }

        // Subscribed here and never removed.
        health.HealthChanged += OnHealthChanged;

		// Deactivate the signpost panel
		signPostParent.gameObject.SetActive(false);

		// Set the initial weapon type
		SetWeaponType(gameMgr.Player1.SelectedWeapon);

		// Set initial power up type
		SetPowerUpType(PowerUpType.Invalid);

		// Set some values
		StoryModeInfo storyModeInfo = GameSetupInfo.Instance.userInfo.storyModeInfo;
		// Assigned through the property so the label is updated.
		Money = storyModeInfo.Money; 
    }

	public override void ScreenUpdate(float dt)
	{
		// Check if it needs to blink
		if(powerUpIconBlinking && powerUpType != PowerUpType.Invalid && powerUpImages[(int)powerUpType] != null)
		{
			blinkingTimer += dt;
			// The counter rises by one every 0.25 s, so the icon is hidden for 0.25 s and shown
			// for 0.25 s: at 0.3 s the counter is 1 (shown), at 0.6 s it is 2 (hidden).
			int blinkCounter = Mathf.FloorToInt(blinkingTimer * 4.0f);
			if((blinkCounter%2) == 0)
			{
				powerUpImages[(int)powerUpType].gameObject.SetActive(false);
			}
			else
			{
				powerUpImages[(int)powerUpType].gameObject.SetActive(true);
			}
		}
	}

    public void SetWeaponType(WeaponType type)
    {
        weaponType = type;
        // Only the slot whose index equals the weapon type is activated; a type outside 0 to 3
        // hides all four.
        for (int i=0; i<4; ++i)
        {
            bool isActive = (i == (int)type);
            if (weaponImages[i] != null)
            {
                weaponImages[i].gameObject.SetActive(isActive);
            }
        }
    }

	public void SetPowerUpType(PowerUpType type)
	{
		// Deactivate all power up images
		for(int i=0; i<powerUpImages.Length; ++i)
		{
			if(powerUpImages[i] != null)
			{
				powerUpImages[i].gameObject.SetActive(false);
			}
		}
		// Any change of power-up stops blinking, and the loop above resets whatever visibility
		// blinking left behind.
		powerUpIconBlinking = false;

		// A null image slot is handled like Invalid, so the type is not stored and nothing blinks.
		if(type != PowerUpType.Invalid && powerUpImages[(int)type] != null)
		{
			powerUpType = type;
			powerUpImages[(int)type].gameObject.SetActive(true);
		}
		else
		{
			powerUpType = PowerUpType.Invalid;
		}
	}

	public void StartBlinkingPowerUp()
	{
		powerUpIconBlinking = true;
		// Restarting at 0 makes blinking begin with the icon hidden, since counter 0 is even.
		blinkingTimer = 0.0f;
	}

	public void ShowSignPostMessage(string message, GamepadButtonType buttonType, InputType inputType)
	{
		signPostParent.gameObject.SetActive(true);
		signPostMessage.text = message;

		// GamepadButtonType.Count means no button, so the icon is hidden and only the text is
		// shown.
		if(buttonType != GamepadButtonType.Count)
		{
			// We need to find an icon using the button type and input type
			string spriteName = GetSpriteNameFromButtonType(buttonType, inputType);
			signPostIcon.gameObject.SetActive(true);
			signPostIcon.spriteName = spriteName;
		}
		else
		{
			signPostIcon.gameObject.SetActive(false);
		}
	}

	public void HideSignPostMessage()
	{
		signPostParent.gameObject.SetActive(false);
	}

    public void OnHealthChanged(Health health)
    {
        // Unlike Init, this also toggles slot 0; it reads MaxLives and LivesLeft from the health
        // passed by the event.
        for (int i=0; i<health.MaxLives; ++i)
        {
            bool active = (i < health.LivesLeft);
            livesImages[i].gameObject.SetActive(active);
        }
    }

	/// <summary>
	/// Unsupported buttons trigger the assert and yield an empty sprite name.
	/// </summary>
	public static string GetSpriteNameFromButtonType(GamepadButtonType buttonType, InputType inputType)
	{
		string spriteName = string.Empty;
		switch(buttonType)
		{
			case GamepadButtonType.A:
				spriteName = GetSpriteNameForButtonA(inputType);
				break;

			case GamepadButtonType.B:
				spriteName = GetSpriteNameForButtonB(inputType);
				break;

			case GamepadButtonType.X:
				spriteName = GetSpriteNameForButtonX(inputType);
				break;

			case GamepadButtonType.Y:
				spriteName = GetSpriteNameForButtonY(inputType);
				break;

			case GamepadButtonType.Start:
				spriteName = GetSpriteNameForButtonStart(inputType);
				break;

			case GamepadButtonType.Back:
				spriteName = GetSpriteNameForButtonBack(inputType);
				break;

			default:
				DebugUtils.Assert(false, "Invalid button type: " + buttonType);
				spriteName = string.Empty;
				break;
		}
		return spriteName;
	}

	/// <summary>
	/// Only InputType.Keyboard gets a key sprite; every other input type falls to the Xbox sprite.
	/// </summary>
	static string GetSpriteNameForButtonA(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keySpacebar";
				break;

			default:
				spriteName = "xboxButtonA";
				break;
		}
		return spriteName;
	}

	static string GetSpriteNameForButtonB(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keyA";
				break;
			default:
				spriteName = "xboxButtonB";
				break;
		}
		return spriteName;
	}

	static string GetSpriteNameForButtonX(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keyS";
				break;
			default:
				spriteName = "xboxButtonX";
				break;
		}
		return spriteName;
	}

	static string GetSpriteNameForButtonY(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keyD";
				break;
			default:
				spriteName = "xboxButtonY";
				break;
		}
		return spriteName;
	}

	static string GetSpriteNameForButtonStart(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keyEscape";
				break;
			default:
				spriteName = "xboxStartButton";
				break;
		}
		return spriteName;
	}

	/// <summary>
	/// Back shares the Escape key sprite with Start on keyboard.
	/// </summary>
	static string GetSpriteNameForButtonBack(InputType inputType)
	{
		string spriteName = string.Empty;
		switch(inputType)
		{
			case InputType.Keyboard:
				spriteName = "keyEscape";
				break;
			default:
				spriteName = "xboxBackButton";
				break;
		}
		return spriteName;
	}
}

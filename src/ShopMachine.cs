/*
 * Makes a shop terminal that shows a sign while a player is in its trigger. It opens the shop
 * screen when the left stick is pushed up. On the first Update, Init reads the default input type,
 * finds the shop screen and subscribes to its dismissal. The trigger callbacks switch between
 * Normal and SignVisible. A successful ShowShopScreen moves the machine to InShop, and dismissing
 * the screen returns it to SignVisible.
 */
using UnityEngine;

public class ShopMachine : MonoBehaviour
{
	public enum State
	{
		Normal,
		SignVisible,
		InShop,
		
		Count,
	}
	
	public GameObject indicatorSign;
	
	private bool initialized = false;
	private State state = State.Normal;
	private InputType inputType;
	
	private ShopScreen shopScreen;
	
	private GamepadInputs inputs = new GamepadInputs();
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Init is guarded, so the per-frame check only does work on the first call.
		if(!initialized)
		{
			Init();
		}
		
		switch(state)
		{
		case State.Normal:
			UpdateNormal();
			break;
		case State.SignVisible:
			UpdateSignVisible();
			break;
		case State.InShop:
			UpdateInShop();
			break;
		default:
			DebugUtils.Assert(false, string.Empty);
			break;
		}
	}
	
	void OnTriggerEnter2D (Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		if(player != null)
		{
			indicatorSign.SetActive(true);
			state = State.SignVisible;
		}
	}
	
	void OnTriggerExit2D (Collider2D other)
	{
		LogicPlayer player = other.GetComponent<LogicPlayer>();
		if(player != null)
		{
			indicatorSign.SetActive(false);
			state = State.Normal;
		}
	}
	
	private void Init ()
	{
		if(initialized)
		{
			return;
		}
	
		inputType = GameSetupInfo.Instance.DefaultInputType;
		
		InGameUIManager inGameUIManager = ObjectTracker.GetObject<InGameUIManager>();
		if(inGameUIManager != null)
		{
			shopScreen = inGameUIManager.GetScreen(InGameUIScreenType.ShopScreen) as ShopScreen;
			if(shopScreen != null)
			{
				shopScreen.ScreenDismissedEvent += OnShopScreenDismissed;
			}
		}
		DebugUtils.Assert(shopScreen != null, "Couldn't find the shop screen! Can't use the shop in this level");
		
		indicatorSign.SetActive(false);
	
		initialized = true;
	}
	
	private void UpdateNormal ()
	{
	}
	
	private void UpdateSignVisible ()
	{
		// Input is read with the default input type captured in Init, not the type of the player
		// who entered.
		inputs.Update(inputType);
		if(inputs.leftStickVertical > 0.5f)
		{
			GameManager gameManager = ObjectTracker.GetObject<GameManager>();
			// The state changes only if the game manager reports the screen was shown. A stick
			// value above 0.5 counts as the request.
			bool shopScreenShown = gameManager.ShowShopScreen();
			if(shopScreenShown)
			{
				state = State.InShop;
			}
		}
	}
	
	private void UpdateInShop ()
	{
	}
	
	private void OnShopScreenDismissed ()
	{
		// Only an open shop returns to SignVisible. If the player left meanwhile, the state stays
		// Normal.
		if(state == State.InShop)
		{
			state = State.SignVisible;
		}
	}
}

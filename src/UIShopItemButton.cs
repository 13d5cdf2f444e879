/*
 * A shop entry showing an item's icon, price and purchasability, with a selection sprite that
 * pulses while focused. UpdateItemInfo reads the item from ShopItemsInfo and dims the price and
 * icon when the GameManager cannot buy it. Focus shows or hides the selection sprite and restarts
 * the pulse. Update ping-pongs its scale between the default and big sizes, and only while the
 * item is focused and purchasable.
 */
using UnityEngine;

public class UIShopItemButton : MonoBehaviour, IFocuseable {
	#region Inspector Assigned
	public ShopItemType shopItem;

	public UITexture itemIconSprite;
	public UILabel priceLabel;
	public UILabel descriptionLabel;

	public UISprite selectionSprite;
	public Vector3 defaultSelectionScale = new Vector3(1.0f, 1.0f, 1.0f);
	public Vector3 bigSelectScale = new Vector3(1.15f, 1.15f, 1.15f);
	public float selectionSizeAnimPeriod = 0.75f;
	public InterpolationType selectionAnimInterpType;
	#endregion

	#region Private Members
	private bool gettingBig = true;
	private bool initialized = false;
	private bool isFocused = false;
	private bool canBePurchased = true;
	private TimedVector3Interpolator sizeInterpolator;
	#endregion

	#region MonoBehaviour Methods
	private void Start() {
		Init();
	}

	private void Update() {
		// Unscaled time keeps the pulse running when the game's time scale is zero.
		float dt = Time.unscaledDeltaTime;

		if(isFocused && canBePurchased) {
			selectionSprite.transform.localScale = sizeInterpolator.Update(dt);
			// Each finished half-cycle reverses direction, giving a continuous ping-pong of
			// selectionSizeAnimPeriod per half.
			if(sizeInterpolator.Finished) {
				if(gettingBig) {
					sizeInterpolator.Init(bigSelectScale, defaultSelectionScale, selectionSizeAnimPeriod);
					gettingBig = false;
				} else {
					sizeInterpolator.Init(defaultSelectionScale, bigSelectScale, selectionSizeAnimPeriod);
					gettingBig = true;
				}
			}
		}
	}
	#endregion

	#region Interface Methods
	public virtual void Focus(bool focus) {
		if(!initialized) {
			// Focus can arrive before Start, so the interpolator is created here if needed.
			Init();
		}

		// Repeated calls with the same value do not restart the animation.
		if(isFocused != focus) {
			if(focus) {
				sizeInterpolator.Init(defaultSelectionScale, bigSelectScale, selectionSizeAnimPeriod);
				gettingBig = true;
			}
			// Resets the scale whether focus is gained or lost, so a lost focus leaves no enlarged
			// sprite.
			selectionSprite.transform.localScale = defaultSelectionScale;
			selectionSprite.gameObject.SetActive(focus);
		}

		isFocused = focus;
	}

	public virtual void FocusInstantly(bool focus) {
		Focus(focus);
	}
	#endregion

	#region Private Methods
	private void Init() {
		if(initialized) {
			return;
		}

		sizeInterpolator = new TimedVector3Interpolator(selectionAnimInterpType);
		// The selection sprite is shown only while focused.
		selectionSprite.gameObject.SetActive(isFocused);

		initialized = true;
	}
	#endregion

	#region Public Methods
	public void UpdateItemInfo(ShopItemType item) {
		shopItem = item;

		ShopItemsInfo shopInfo = ShopItemsInfo.Instance;
		DebugUtils.Assert(shopInfo != null, "Couldn't find the shop items singleton!");
		// Without the singleton or item data, the labels keep their previous values.
		if(shopInfo == null) {
			return;
		}

		ShopItemsInfo.ShopItem info = shopInfo.GetItemInfo(item);
		DebugUtils.Assert(info != null, "Couldn't find info on this item type: " + item);
		if(info == null) {
			return;
		}

		priceLabel.text = info.price.ToString();

		GameManager gameManager = ObjectTracker.GetObject<GameManager>();
		canBePurchased = shopInfo.CanPurchaseItem(item, gameManager);
		// Items that cannot be bought get a gray price and a darker icon; the pulse also stops for
		// them.
		priceLabel.color = canBePurchased ? new Color(1.0f, 1.0f, 1.0f) : new Color(0.7f, 0.7f, 0.7f);
		itemIconSprite.color = canBePurchased ? new Color(1.0f, 1.0f, 1.0f) : new Color(0.5f, 0.5f, 0.5f);
	}
	#endregion
}

/*
 * Shows and times a magnet's focus highlight. FocusMagnet swaps in selectedSprite and zeroes a
 * timer, Update advances that timer, and once it reaches timeNotFocusedToUnfocus the magnet goes
 * back to the sprite it had at Init. Hook attach and detach only store or clear the hook
 * reference.
 */
using UnityEngine;

public class BaseMagnet : MonoBehaviour {
	
	public Sprite selectedSprite;
	public float timeNotFocusedToUnfocus = 0.25f;
	public bool rechargeBoots;
	
	protected bool initialized = false;
	protected bool focused = false;
	protected float focusTimer = 0;
	protected IGrapplingHook attachedHook;
	protected SpriteRenderer spriteRenderer;
	protected Sprite notSelectedSprite;

	public bool Initialized {
		get { return initialized; }
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {

		float dt = Time.deltaTime;
		DoUpdate(dt);
	}
	
	/// <summary>
	/// Guarded by initialized so the Start call and any earlier call from a subclass or another
	/// object run the setup only once; spriteRenderer must be set before FocusMagnet or
	/// UnfocusMagnet runs.
	/// </summary>
	protected virtual void Init() {
		if (initialized) {
			return;
		}
		
		spriteRenderer = GetComponentInChildren<SpriteRenderer>();
		// The sprite found at Init becomes the unfocused look that UnfocusMagnet restores.
		notSelectedSprite = spriteRenderer.sprite;
		
		initialized = true;
	}
	
	protected virtual void DoUpdate(float dt) {
		// Focus has to be renewed every frame. With the 0.25 default, a magnet that is not
		// refocused for a quarter second unfocuses, and the timer reset in UnfocusMagnet repeats
		// this every 0.25 seconds.
		focusTimer += dt;
		if (focusTimer >= timeNotFocusedToUnfocus) {
			UnfocusMagnet();
		}
	}

	public virtual void HookAttached(IGrapplingHook hook) {
		attachedHook = hook;
	}
	
	public virtual void HookDetached() {
		attachedHook = null;
	}
	
	public virtual void FocusMagnet() {
		focused = true;
		spriteRenderer.sprite = selectedSprite;
		focusTimer = 0;
	}
	
	public virtual void UnfocusMagnet() {
		focused = false;
		spriteRenderer.sprite = notSelectedSprite;
		focusTimer = 0;
	}
}

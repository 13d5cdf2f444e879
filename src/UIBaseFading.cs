/*
 * Runs a per-frame state machine for showing and hiding a UI object, and leaves the visual effect
 * to subclasses through UpdateFading. StartFadingIn and StartFadingOut move to a waiting state.
 * Update adds deltaTime until the start delay passes, then the object fades for fadeInTime or
 * fadeOutTime, calling UpdateFading with t from 0 to 1. FinishedFadingIn or FinishedFadingOut then
 * settles the final state. Init lazily caches the child widgets, the start position and the first
 * widget's alpha, which the helper fades rely on.
 */
using UnityEngine;

public abstract class UIBaseFading : MonoBehaviour {
	#region Public Enums
	public enum State {
		Disabled,
		WaitingToFadeIn,
		FadingIn,
		Enabled,
		WaitingToFadeOut,
		FadingOut,
		Count
	}
	#endregion

	#region Properties
	public bool DisableAfterFadeIn {
		get { return disableAfterFadeIn; }
		set { disableAfterFadeIn = value; }
	}

	public State CurrState {
		get { return state; }
	}
	#endregion

	#region Inspector Assigned
	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.5f;
	public float timeToStartFadeIn = 0.0f;
	public float timeToStartFadeOut = 0.0f;
	#endregion

	#region Protected Members
	/// <summary>
	/// When set, finishing a fade-in forces every cached widget to alpha 1.
	/// </summary>
	public bool setAlphaOnFadeIn = false;
	protected bool initialized = false;

	protected UIWidget[] widgets;

	/// <summary>
	/// Alpha of the first cached widget, or 1 when there are none; UpdateAlphaFading blends from
	/// it.
	/// </summary>
	protected float initAlpha;
	protected Vector3 initPos;
	protected bool disableAfterFadeIn = false;

	/// <summary>
	/// Objects start Disabled, so nothing animates until a fade is requested.
	/// </summary>
	protected State state = State.Disabled;
	protected float timer = 0.0f;
	#endregion

	#region MonoBehaviour Methods
	private void Start() {
		Init();
	}

	private void OnEnable() {
		if(!initialized) {
			Init();
		}
	}

	private void Update() {
		float dt = Time.deltaTime;
		switch(state) {
			case State.Disabled:
			UpdateDisabled(dt);
			break;

			case State.WaitingToFadeIn:
			UpdateWaitingToFadeIn(dt);
			break;

			case State.FadingIn:
			UpdateFadingIn(dt);
			break;

			case State.Enabled:
			UpdateEnabled(dt);
			break;

			case State.WaitingToFadeOut:
			UpdateWaitingToFadeOut(dt);
			break;

			case State.FadingOut:
			UpdateFadingOut(dt);
			break;

			default:
			DebugUtils.Assert(false, "Unknown state!: " + state);
			break;
		}
	}
	#endregion

	#region Public Methods
	public void StartFadingIn() {
		StartFadingIn(false);
	}

	public void StartFadingOut() {
		StartFadingOut(false);
	}

	public virtual void StartFadingIn(bool force) {
		// Fade-in is accepted only from Disabled or a fade-out stage, unless forced; calling it
		// while fading in or enabled does not restart the fade.
		if(state == State.Disabled ||
			state == State.WaitingToFadeOut ||
			state == State.FadingOut ||
			force) {
			state = State.WaitingToFadeIn;
			timer = 0.0f;
		}
	}

	public virtual void StartFadingOut(bool force) {
		// Mirrors StartFadingIn: only Enabled or a fade-in stage can start fading out, unless
		// forced.
		if(state == State.Enabled ||
			state == State.WaitingToFadeIn ||
			state == State.FadingIn ||
			force) {
			state = State.WaitingToFadeOut;
			timer = 0.0f;
		}
	}

	public virtual void ForceInstantFadeIn() {
		if(!initialized) {
			Init();
		}

		// Skips UpdateFading and the delay and goes straight to the finished fade-in state.
		FinishedFadingIn();
	}

	public virtual void ForceInstantFadeOut() {
		if(!initialized) {
			Init();
		}

		// Draws the fully hidden frame (t = 1 of the fade-out) before settling into Disabled.
		UpdateFading(false, 1.0f);
		FinishedFadingOut();
	}
	#endregion

	#region Protected Methods
	protected virtual void FinishedFadingIn() {
		UIButton uiButton = GetComponent<UIButton>();
		if(uiButton != null) {
			uiButton.defaultColor = new Color(uiButton.defaultColor.r, uiButton.defaultColor.g, uiButton.defaultColor.b, 1.0f);
		}
		if(setAlphaOnFadeIn) {
			foreach(UIWidget w in widgets) {
				w.alpha = 1.0f;
				if(disableAfterFadeIn) {
					w.enabled = false;
				}
			}
		}
		// Restores the position recorded by Init, undoing any offset fade.
		transform.localPosition = initPos;
		state = State.Enabled;
		timer = 0.0f;
	}

	protected virtual void FinishedFadingOut() {
		state = State.Disabled;
		timer = 0.0f;
	}

	protected abstract void UpdateFading(bool fadingIn, float t);

	protected virtual void Init() {
		if(initialized) {
			return;
		}

		// Passing true includes inactive children, so widgets hidden at init time are faded too.
		widgets = GetComponentsInChildren<UIWidget>(true);

		initPos = transform.localPosition;

		if(widgets.Length > 0) {
			initAlpha = widgets[0].alpha;
		} else {
			initAlpha = 1.0f;
		}

		initialized = true;
	}

	protected void UpdateFadingType(float t, FadingType type, float targetAlpha, Vector3 offset) {
		if(!initialized) {
			Init();
		}

		switch(type) {
		case FadingType.None:
			// do nothing
			break;

		case FadingType.Alpha:
			UpdateAlphaFading(t, targetAlpha);
			break;

		case FadingType.Offset:
			UpdateOffsetFading(t, offset);
			break;

		case FadingType.QuadraticOffset:
			UpdateQuadraticOffsetFading(t, offset);
			break;

		default:
			DebugUtils.Assert(false, "Invalid or unknown fading type: " + type);
			break;
		}
	}

	protected void UpdateAlphaFading(float t, float targetAlpha) {
		if(!initialized) {
			Init();
		}

		// Blends from the alpha found at init, not from the widgets' current alpha.
		float alpha = Mathf.Lerp(initAlpha, targetAlpha, t);
		foreach(UIWidget w in widgets) {
			w.alpha = alpha;
		}
	}

	protected void UpdateOffsetFading(float t, Vector3 offset) {
		transform.localPosition = initPos + t * offset;
	}

	protected void UpdateQuadraticOffsetFading(float t, Vector3 offset) {
		// Squaring eases the start: at t = 0.5 the object has moved a quarter of the offset.
		t = t * t;
		transform.localPosition = initPos + t * offset;
	}
	#endregion

	#region Fading State Methods
	protected void UpdateDisabled(float dt) {
	}

	protected void UpdateWaitingToFadeIn(float dt) {
		timer += dt;
		// The timer is reset on leaving the delay, so the fade itself is timed from zero.
		if(timer >= timeToStartFadeIn) {
			state = State.FadingIn;
			timer = 0.0f;
		}
	}

	protected void UpdateFadingIn(float dt) {
		timer += dt;
		// With fadeInTime 0.5 and timer 0.2, t is 0.4; Clamp01 keeps overshooting frames at 1.
		float t = Mathf.Clamp01(timer / fadeInTime);
		UpdateFading(true, t);
		// The last frame is drawn at t = 1 before FinishedFadingIn runs.
		if(timer >= fadeInTime) {
			FinishedFadingIn();
		}
	}

	protected void UpdateEnabled(float dt) {
	}

	protected void UpdateWaitingToFadeOut(float dt) {
		timer += dt;
		if(timer >= timeToStartFadeOut) {
			state = State.FadingOut;
			timer = 0.0f;
		}
	}

	protected void UpdateFadingOut(float dt) {
		timer += dt;
		float t = Mathf.Clamp01(timer / fadeOutTime);
		UpdateFading(false, t);
		if(timer >= fadeOutTime) {
			FinishedFadingOut();
		}
	}
	#endregion
}

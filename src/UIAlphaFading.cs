/*
 * Fades the NGUI widgets under this object by blending their alpha between hiddenAlpha and
 * visibleAlpha. It uses the timing and state machine of UIBaseFading. Widgets listed in
 * ignoreWidgets keep their alpha while fading in and at the end of the fade-in. Fading out and
 * finishing the fade-out set every widget, ignored ones included.
 */
using UnityEngine;

public class UIAlphaFading : UIBaseFading {
	#region Inspector Assigned
	public float hiddenAlpha = 0.0f;
	public UIWidget[] ignoreWidgets;
	public float visibleAlpha = 1.0f;
	#endregion

	#region UIBaseFading Overriden Methods
	protected override void UpdateFading(bool fadingIn, float t) {
		float alpha;
		if(fadingIn) {
			// With hiddenAlpha 0, visibleAlpha 1 and t 0.25, alpha is 0.25.
			alpha = Mathf.Lerp(hiddenAlpha, visibleAlpha, t);
			// set alpha to all widgets that are not ignored
			for(int i = 0; i < widgets.Length; ++i) {
				bool ignore = false;
				// The inner loop stops at the first match, so each widget is compared until it is
				// found in ignoreWidgets.
				for(int ignoreIndex = 0; ignoreIndex < ignoreWidgets.Length && !ignore; ++ignoreIndex) {
					ignore = (widgets[i] == ignoreWidgets[ignoreIndex]);
				}

				if(!ignore) {
					widgets[i].alpha = alpha;
				}
			}
		} else {
			// we need to inverse t to get the fading out direction
			float tInv = 1.0f - t;
			// set alpha to all widgets
			if(widgets != null) {
				for(int i = 0; i < widgets.Length; ++i) {
					alpha = Mathf.Lerp(hiddenAlpha, visibleAlpha, tInv);
					widgets[i].alpha = alpha;
				}
			}
		}
	}

	public override void StartFadingOut(bool force) {
		base.StartFadingOut(force);
	}

	protected override void FinishedFadingIn() {
		UIButton uiButton = GetComponent<UIButton>();
		if(uiButton != null) {
			// Gives the button's default colour the visible alpha so its own colour changes do not
			// bring back a different transparency.
			uiButton.defaultColor = new Color(uiButton.defaultColor.r, uiButton.defaultColor.g, uiButton.defaultColor.b, visibleAlpha);
		}
		foreach(UIWidget w in widgets) {
			bool ignore = false;
			for(int ignoreIndex = 0; ignoreIndex < ignoreWidgets.Length && !ignore; ++ignoreIndex) {
				ignore = (ignoreWidgets[ignoreIndex] == w);
			}

			if(!ignore) {
				w.alpha = visibleAlpha;
				// With disableAfterFadeIn, each faded widget is disabled after its final alpha has
				// been set.
				if(disableAfterFadeIn) {
					w.enabled = false;
				}
			}
		}
		state = State.Enabled;
		timer = 0.0f;
	}

	protected override void FinishedFadingOut() {
		// Init fills widgets, so this also works when the fade-out is forced before Start has run.
		if(!initialized) {
			Init();
		}

		for(int i = 0; i < widgets.Length; ++i) {
			widgets[i].alpha = hiddenAlpha;
		}

		// The base class sets the state to Disabled and resets the timer after the widgets are
		// hidden.
		base.FinishedFadingOut();
	}
	#endregion
}

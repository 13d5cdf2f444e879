/*
 * Slides the object between hiddenOffset and the local origin, easing t with interpType, as the
 * visual effect of UIBaseFading. Start and finish calls snap it to the end positions.
 */
using UnityEngine;

public class UIOffsetFading : UIBaseFading {
	#region Inspector Assigned
	public InterpolationType interpType;
	public Vector3 hiddenOffset = new Vector3(0.0f, 0.0f, 0.0f);
	#endregion

	#region UIBaseFading Overriden Methods
	protected override void UpdateFading(bool fadingIn, float t) {
		Vector3 offset = new Vector3(0.0f, 0.0f, 0.0f);
		// Eased once, so fade-in and fade-out share the same curve.
		float interpT = BasicInterpolation.Interpolate(interpType, t);
		if(fadingIn) {
			offset = Vector3.Lerp(hiddenOffset, new Vector3(0.0f, 0.0f, 0.0f), interpT);
		} else {
			offset = Vector3.Lerp(new Vector3(0.0f, 0.0f, 0.0f), hiddenOffset, interpT);
		}
		// The offset is written as the whole local position, so the visible position is the
		// origin, not the position found at init.
		transform.localPosition = offset;
	}

	public override void StartFadingOut(bool force) {
		base.StartFadingOut(force);
		// Snaps to the visible position as soon as fading out is requested, during the start delay
		// too.
		transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}

	public override void StartFadingIn(bool force) {
		base.StartFadingIn(force);
		// Jumps to the hidden offset at once and stays there through the start delay.
		transform.localPosition = hiddenOffset;
	}

	protected override void FinishedFadingIn() {
		base.FinishedFadingIn();
		// The base class restores the position found at init; this then overrides it with the
		// origin.
		transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
	}

	protected override void FinishedFadingOut() {
		if(!initialized) {
			Init();
		}

		base.FinishedFadingOut();
		transform.localPosition = hiddenOffset;
	}
	#endregion
}

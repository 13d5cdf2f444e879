/*
 * Shows the key or gamepad sprite for keyButtonType and keeps it in step with the current default
 * input type. It checks every frame and refreshes when the input type changes. Fitting works as in
 * UIKeyButton: the sprite is sized within maxWidth by maxHeight without changing its aspect ratio.
 * It has no forced input type.
 */
using UnityEngine;

public class UILabelWithButton : MonoBehaviour {
	#region Inspector Assigned
	public GamepadButtonType keyButtonType;
	public UISprite buttonSprite;

	public float maxHeight = -1;
	public float maxWidth = -1;
	#endregion

	#region Private Members
	private InputType inputType = InputType.Invalid;
	#endregion

	#region MonoBehaviour Methods
	private void Start() {
		UpdateKeySprite();
	}

	private void Update() {
		// Checked every frame, so switching between keyboard and gamepad swaps the sprite on the
		// next frame.
		if(inputType != GameSetupInfo.Instance.DefaultInputType) {
			UpdateKeySprite();
		}
	}
	#endregion

	#region Public Methods
	public void UpdateKeySprite() {
		if(buttonSprite != null) {
			// Non-positive limits take the sprite's size once and keep it for every later refresh.
			if(maxHeight <= 0.0f) {
				maxHeight = buttonSprite.height;
			}
			if(maxWidth <= 0.0f) {
				maxWidth = buttonSprite.width;
			}

			// Recorded before the lookup, so a missing sprite is not looked up again each frame.
			inputType = GameSetupInfo.Instance.DefaultInputType;
			string spriteName = UIKeyButton.GetSpriteNameFromButtonType(keyButtonType, inputType);

			UIAtlas atlas = buttonSprite.atlas;
			UISpriteData data = atlas.GetSprite(spriteName);
			if(data != null) {
				float width = data.width + data.paddingLeft + data.paddingRight;
				float height = data.height + data.paddingTop + data.paddingBottom;

				float scaleToFitWidth = maxWidth/width;
				float scaleToFitHeight = maxHeight/height;

				float scale = Mathf.Min(scaleToFitWidth, scaleToFitHeight);

				buttonSprite.spriteName = spriteName;
				buttonSprite.width = Mathf.RoundToInt(scale * width);
				buttonSprite.height = Mathf.RoundToInt(scale * height);
			}
		}
	}
	#endregion
}

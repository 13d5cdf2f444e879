/*
 * A UIButton whose sprite shows the key or gamepad button for keyButtonType. It picks a keyboard
 * or gamepad sprite from the default input type or from forceInputType. UpdateKeySprite runs on
 * every enable, looks the sprite up in the sprite's atlas and scales it to fit within maxWidth by
 * maxHeight while keeping its aspect ratio. The static name lookup is also used by
 * UILabelWithButton.
 */
using UnityEngine;

public class UIKeyButton : UIButton {
	#region Inspector Assigned
	public GamepadButtonType keyButtonType;
	public UISprite buttonSprite;

	/// <summary>
	/// A value of 0 or less means the box is taken from the sprite's size on the first update.
	/// </summary>
	public float maxHeight = -1;
	public float maxWidth = -1;

	/// <summary>
	/// Invalid means follow GameSetupInfo's default input type; any other value pins the sprite to
	/// that input.
	/// </summary>
	public InputType forceInputType = InputType.Invalid;
	#endregion

	#region Private Members
	private InputType inputType = InputType.Invalid;
	#endregion

	#region UIButton Overriden Methods
	/// <summary>
	/// Refreshed on each enable, so a change of input device shows after the button is re-enabled.
	/// </summary>
	protected override void OnEnable() {
		base.OnEnable();
		UpdateKeySprite();
	}
	#endregion

	#region Public Methods
	public void UpdateKeySprite() {
		if(buttonSprite != null) {
			// Once captured, the box is kept, so later updates fit into the original size, not the
			// last scaled one.
			if(maxHeight <= 0.0f) {
				maxHeight = buttonSprite.height;
			}
			if(maxWidth <= 0.0f) {
				maxWidth = buttonSprite.width;
			}

			if(forceInputType == InputType.Invalid) {
				inputType = GameSetupInfo.Instance.DefaultInputType;
			} else {
				inputType = forceInputType;
			}

			string spriteName = GetSpriteNameFromButtonType(keyButtonType, inputType);

			UIAtlas atlas = buttonSprite.atlas;
			UISpriteData data = atlas.GetSprite(spriteName);
			// If the atlas has no sprite of that name, the sprite keeps its previous name and
			// size.
			if(data != null) {
				// Padding is included so the fitted box covers the sprite's full cell.
				float width = data.width + data.paddingLeft + data.paddingRight;
				float height = data.height + data.paddingTop + data.paddingBottom;

				float scaleToFitWidth = maxWidth/width;
				float scaleToFitHeight = maxHeight/height;

				// The smaller factor keeps the aspect ratio inside the box: a 40x40 box and an
				// 80x40 sprite give scale 0.5, so 40x20.
				float scale = Mathf.Min(scaleToFitWidth, scaleToFitHeight);

				buttonSprite.spriteName = spriteName;
				buttonSprite.width = Mathf.RoundToInt(scale * width);
				buttonSprite.height = Mathf.RoundToInt(scale * height);
			}
		}
	}
	#endregion

	#region Public Static Methods
	/// <summary>
	/// Button types outside A, B, X, Y, Start and Back assert and return an empty name, which then
	/// finds no sprite.
	/// </summary>
	public static string GetSpriteNameFromButtonType(GamepadButtonType buttonType, InputType inputType) {
		string spriteName;
		switch(buttonType) {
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
	#endregion

	#region Private Static Methods
	private static string GetSpriteNameForButtonA(InputType inputType) {
		string spriteName = string.Empty;
		// Only Keyboard gets a key sprite; every other input type falls back to the gamepad
		// sprite.
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keyEnter";
			break;
		
			default:
			spriteName = "xboxButtonA";
			break;
		}
		return spriteName;
	}

	private static string GetSpriteNameForButtonB(InputType inputType) {
		string spriteName = string.Empty;
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keyEscape";
			break;
		
			default:
			spriteName = "xboxButtonB";
			break;
		}
		return spriteName;
	}

	private static string GetSpriteNameForButtonX(InputType inputType) {
		string spriteName = string.Empty;
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keyTab";
			break;
		
			default:
			spriteName = "xboxButtonX";
			break;
		}
		return spriteName;
	}

	private static string GetSpriteNameForButtonY(InputType inputType) {
		string spriteName = string.Empty;
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keySpacebar";
			break;
		
			default:
			spriteName = "xboxButtonY";
			break;
		}
		return spriteName;
	}

	/// <summary>
	/// On keyboard, Start shares its key sprite with B and Back.
	/// </summary>
	private static string GetSpriteNameForButtonStart(InputType inputType) {
		string spriteName = string.Empty;
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keyEscape";
			break;
		
			default:
			spriteName = "xboxStartButton";
			break;
		}
		return spriteName;
	}

	private static string GetSpriteNameForButtonBack(InputType inputType) {
		string spriteName = string.Empty;
		switch(inputType) {
			case InputType.Keyboard:
			spriteName = "keyEscape";
			break;
		
			default:
			spriteName = "xboxBackButton";
			break;
		}
		return spriteName;
	}
	#endregion
}

/*
 * Fills this object's UILabel with a localized message whose placeholder names the button or key
 * to press. It re-renders when the default input type switches to or from keyboard.
 */
using UnityEngine;

public class UIMenuLocalizedMsg : MonoBehaviour {
	#region Inspector
	public string dictionaryKey = string.Empty;
	public string buttonName = "A";
	public string keyName = "Space";
	#endregion

	#region Private Members
	private UILabel label;
	/// <summary>
	/// Remembers which variant is shown, so the label is rebuilt only when the input type changes.
	/// </summary>
	private bool isKeyboard = false;
	#endregion

	#region MonoBehaviour Methods
	private void Start() {
		ShowMessage();
	}

	private void Update() {
		GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
		Rewired.Player player = gameSetupInfo.userInfo.RewiredPlayer;
		// Without a Rewired player, changes in input type are not tracked.
		if(player != null) {
			if(!isKeyboard && gameSetupInfo.DefaultInputType == InputType.Keyboard) {
				isKeyboard = true;
				ShowMessage();
			} else if(isKeyboard && gameSetupInfo.DefaultInputType != InputType.Keyboard) {
				isKeyboard = false;
				ShowMessage();
			}
		}
	}
	#endregion

	#region Private Methods
	private void ShowMessage() {
		string translated = Localization.Get(dictionaryKey);
		string button = isKeyboard ? keyName : buttonName;
		// The translation must carry a {0} placeholder: "Press {0}" becomes "Press Space" on
		// keyboard.
		string formated = string.Format(translated, button);
		label = GetComponent<UILabel>();
		if(label != null) {
			label.text = formated;
		}
	}
	#endregion
}

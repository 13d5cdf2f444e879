using UnityEngine;

public class UserSignedOutScreen : BaseScreen {
	#region Properties
	public override ScreenType Type {
		get {
			return ScreenType.UserSigendOutScreen;
		}
	}
	#endregion

	public override void ActivateScreen() {
		base.ActivateScreen();

		// The controller may not exist here, so the lookup is null-checked before stopping
		// movement.
		MenuSceneController menuSceneController = ObjectTracker.GetObject<MenuSceneController>();
		if(menuSceneController != null) {
			menuSceneController.StopPlayerMovement();
		}
	}

	protected override void UpdateScreenInputs() {
		if(timeSinceLastPress < MinTimeBetweenKeyPresses ||
			timeSinceLastMove < MinTimeBetweenKeyPresses) {
			return;
		}

		// Escape is read with GetKey, so holding it keeps requesting the change each frame once
		// the cooldown passes.
		if(inputs.bJustReleased || Input.GetKey(KeyCode.Escape)) {
			OnGoToInitialScreen();
		}
	}

	#region Public Methods
	public void OnGoToInitialScreen() {
		manager.ChangeScreen(ScreenType.InitialScreen);
	}
	#endregion
}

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

		// Escape is read with GetKeyDown, so only a fresh press requests the change; one held from
		// the previous screen does not.
		if(inputs.bJustReleased || Input.GetKeyDown(KeyCode.Escape)) {
			OnGoToInitialScreen();
		}
	}

	#region Public Methods
	public void OnGoToInitialScreen() {
		manager.ChangeScreen(ScreenType.InitialScreen);
	}
	#endregion
}

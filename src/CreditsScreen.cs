/*
 * Credits screen whose only input is releasing B. That returns to the menu scene and resets the
 * press timer, so a repeat release is ignored for MinTimeBetweenKeyPresses.
 */
using UnityEngine;

public class CreditsScreen : BaseScreen
{

    public override ScreenType Type
    {
        get { return ScreenType.CreditsScreen; }
    }

    public override void ActivateScreen()
    {
        base.ActivateScreen();
    }

    protected override void UpdateScreenInputs()
    {
        if (timeSinceLastPress < MinTimeBetweenKeyPresses || timeSinceLastMove < MinTimeBetweenKeyPresses)
        {
            return;
        }

        if (inputs.bJustReleased)
        {
            MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
            controller.GoBackToMenuScene();
            timeSinceLastPress = 0;
        }
    }
}

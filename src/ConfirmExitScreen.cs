/*
 * Exit confirmation screen. Once both input timers pass MinTimeBetweenKeyPresses, releasing B
 * returns to the menu scene and releasing A quits the application.
 */
using UnityEngine;

public class ConfirmExitScreen : BaseScreen
{

    public override ScreenType Type
    {
        get { return ScreenType.ConfirmExit; }
    }

    public override void ActivateScreen()
    {
        base.ActivateScreen();
    }

    protected override void UpdateScreenInputs()
    {
        if(timeSinceLastPress < MinTimeBetweenKeyPresses || timeSinceLastMove < MinTimeBetweenKeyPresses)
        {
            return;
        }

        // Both checks run in the same frame and neither resets a timer, so a release of both
        // buttons does both actions.
        if(inputs.bJustReleased)
        {
            OnGoBackToMenu();
        }
        
        if(inputs.aJustReleased)
        {
            OnExitGame();
        }
    }

    public void OnExitGame()
    {
        Application.Quit();
    }

    public void OnGoBackToMenu()
    {
        MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
        controller.GoBackToMenuScene();
    }
}

/*
 * Pause menu that polls the user's Rewired player, or the default input type when none is set,
 * every frame with no delay; releasing A resumes the game and releasing Y returns to the menu,
 * both through GameManager.
 */
using UnityEngine;

public class PauseScreen : InGameUIScreen 
{
    public override InGameUIScreenType Type
    {
        get
        {
            return InGameUIScreenType.PauseScreen;
        }
    }

    public override void Init(InGameUIManager manager)
    {
        base.Init(manager);
    }

    public override void ScreenUpdate(float dt)
    {
        InputType inputType = GameSetupInfo.Instance.DefaultInputType;
        Rewired.Player player = GameSetupInfo.Instance.userInfo.RewiredPlayer;
        if (player != null)
        {
            inputs.Update(player);
        }
        else
        {
            inputs.Update(inputType);
        }

        // A is tested first, so at most one action runs per frame.
        if (inputs.aJustReleased)
        {
            OnResume();
        }
        else if (inputs.yJustReleased)
        {
            OnBackToMenu();
        }
    }

    public void OnBackToMenu()
    {
        manager.GameMgr.GoBackToMenu();
    }

    public void OnResume()
    {
        manager.GameMgr.ResumeGame();
    }
}

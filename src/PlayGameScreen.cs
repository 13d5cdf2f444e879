/*
 * Story mode entry menu. After each fade-in it enables continue and select chapter only when a
 * level has been played, and rebuilds iterativeWidgets to match, then focuses the first entry.
 * Continue and new game fill GameSetupInfo and start play, while select chapter opens the level
 * selection screen.
 */
using UnityEngine;

public class PlayGameScreen : BaseScreen
{
    public UIButton continueStoryButton;
    public UIButton newGameStoryButton;
    public UIButton selectChapterButton;

    public override ScreenType Type
    {
        get { return ScreenType.PlayGameScreen; }
    }

    public override void ActivateScreen()
    {
        base.ActivateScreen();
    }

    protected override void FinishFadingIn()
    {
        base.FinishFadingIn();
        UserInfo ui = GameSetupInfo.Instance.userInfo;
        // A LastPlayedLevel of -1 or lower means no story progress exists.
        bool storyStarted = ui.storyModeInfo.LastPlayedLevel >= 0;
        continueStoryButton.isEnabled = storyStarted;
        selectChapterButton.isEnabled = storyStarted;

        // The list is rebuilt only when its length does not match the state. With no progress it
        // holds just new game, and with progress it holds all three buttons in on-screen order.
        if (!storyStarted && iterativeWidgets.Length > 1)
        {
            iterativeWidgets = new GameObject[]
            {
                newGameStoryButton.gameObject,
            };
        }
        else if(storyStarted && iterativeWidgets.Length < 3)
        {
            iterativeWidgets = new GameObject[]
            {
                continueStoryButton.gameObject,
                newGameStoryButton.gameObject,
                selectChapterButton.gameObject,
            };
        }

        // Focus always returns to the first entry, which overrides the base class's habit of
        // keeping the last focused widget.
        focusedWidget = 0;
        for (int i = 0; i < iterativeWidgets.Length; ++i)
        {
            FocusControl(iterativeWidgets[i], i == focusedWidget);
        }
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

    public void OnContinue()
    {
        GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
        StoryModeInfo storyInfo = gameSetupInfo.userInfo.storyModeInfo;

        // Guards against a call with no saved progress, for example from a pointer click.
        if(storyInfo.LastPlayedLevel < 0)
        {
            return;
        }

        gameSetupInfo.levelName = storyInfo.LastPlayedLevelName;
        gameSetupInfo.gameType = GameType.StoryMode;
        // Starting lives are half of MaxLives, rounded up. For example, MaxLives 5 gives 2.5,
        // which rounds to 3.
        gameSetupInfo.initialLives = Mathf.CeilToInt(0.5f * gameSetupInfo.MaxLives);

        MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
        controller.StartPlaying();
    }

    public void OnNewGame()
    {
        GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;
        // A new game always starts at level "1-1", with the same starting lives as a continued
        // game.
        gameSetupInfo.levelName = "1-1";
        gameSetupInfo.gameType = GameType.StoryMode;
        gameSetupInfo.initialLives = Mathf.CeilToInt(0.5f * gameSetupInfo.MaxLives);

        MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
        controller.StartPlaying();
    }

    public void OnSelectChapter()
    {
        manager.ChangeScreen(ScreenType.SelectLevelScreen);
    }
}

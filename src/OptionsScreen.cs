/*
 * Options screen for music and SFX volume, screen resolution and fullscreen mode. Volume changes
 * go straight into the user's options, and SFX also updates SFXManager immediately. Resolution and
 * fullscreen choices are kept in currResolutionIndex and isFullscreen, and only reach
 * GraphicsOptions when leaving with B or through the credits button. Both exits also save the
 * user. The resolution list is read from Screen each time the fade-in finishes, and focus
 * highlighting also tints the label at the same index as the focused widget.
 */
using UnityEngine;

public class OptionsScreen : BaseScreen
{
    public UISlider musicVolume;
    public UISlider sfxVolume;

    /// <summary>
    /// Matched to iterativeWidgets by index. A widget whose index is past the end of this array
    /// gets no label tint.
    /// </summary>
    public UILabel[] labels;

    public UILabel resolutionLabel;
    public UIButton resolutionButton;
    public UIToggle fullscreenCheckbox;
    public UIButton creditsButton;
    public UIToggle audioSourceCheckbox;

    Resolution[] resolutions = null;
    int currResolutionIndex = 0;
    bool isFullscreen = true;

    UILabel resolutionButtonLabel;
    UILabel audioSourceButtonLabel;

    public override ScreenType Type
    {
        get { return ScreenType.OptionsScreen; }
    }

    public bool IsFullscreen
    {
        get { return isFullscreen; }
    }

    public Resolution CurrentResolution
    {
        get
        {
            // An out-of-range index falls back to the first resolution in the list.
            if(resolutions != null && currResolutionIndex >= 0 && currResolutionIndex < resolutions.Length)
            {
                return resolutions[currResolutionIndex];
            }

            return resolutions[0];
        }
    }

    public override void ActivateScreen()
    {
        base.ActivateScreen();

        OptionsInfo optionsInfo = GameSetupInfo.Instance.userInfo.optionsInfo;
        musicVolume.value = optionsInfo.MusicVolume;
        sfxVolume.value = optionsInfo.SFXVolume;

        resolutionLabel.gameObject.SetActive(true);
        resolutionButton.gameObject.SetActive(true);
        fullscreenCheckbox.gameObject.SetActive(true);

        resolutionButtonLabel = resolutionButton.gameObject.GetComponentInChildren<UILabel>(true);

        audioSourceCheckbox.gameObject.SetActive(false);
    }

    /// <summary>
    /// The current window size is looked up in the resolution list. When it is not found, the index
    /// stays at 0. For example, a 1920x1080 window that matches entry 5 selects index 5.
    /// </summary>
    protected override void FinishFadingIn()
    {
        base.FinishFadingIn();
        
        isFullscreen = Screen.fullScreen;
        resolutions = Screen.resolutions;
        int currWidth = Screen.width; 
        int currHeight = Screen.height;
        currResolutionIndex = 0;

        for (int i = 0; i < resolutions.Length; ++i)
        {
            if(currWidth == resolutions[i].width && currHeight == resolutions[i].height)
            {
                currResolutionIndex = i;
                break;
            }
        }

        UpdateResolutionButton();
        fullscreenCheckbox.value = isFullscreen;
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
            // The menu scene change is requested before the graphics options are applied and the
            // user is saved.
            UpdateGraphicsOptions();
            GameSetupInfo gsi = GameSetupInfo.Instance;
            UserInfo.Save(gsi.userInfo, gsi.DefaultInputType, null);
            timeSinceLastPress = 0;
        }
    }

    protected override void FocusControl(GameObject obj, bool focus)
    {
        base.FocusControl(obj, focus);

        int i = System.Array.IndexOf(iterativeWidgets, obj);
        if(i >= 0 && i < labels.Length)
        {
            // The focused widget's label is drawn white, and all other labels are drawn at half
            // grey (0.5, 0.5, 0.5).
            float value = focus ? 1 : 0.5f;
            labels[i].color = new Color(value, value, value);
        }
    }

    protected override void FocusControlInstantly(GameObject obj, bool focus)
    {
        base.FocusControlInstantly(obj, focus);

        int i = System.Array.IndexOf(iterativeWidgets, obj);
        if (i >= 0 && i < labels.Length)
        {
            float value = focus ? 1 : 0.5f;
            labels[i].color = new Color(value, value, value);
        }
    }

    void UpdateResolutionButton()
    {
        if(resolutions.Length == 0)
        {
            return;
        }

        Resolution res = resolutions[currResolutionIndex];
        // Shows text such as "1920 x 1080" on the resolution button.
        string resString = res.width + " x " + res.height;

        resolutionButtonLabel.text = resString;
    }

    void UpdateGraphicsOptions()
    {
        bool applyChanges = false;

        if(resolutions.Length > 0)
        {
            Resolution res = resolutions[currResolutionIndex];
            GraphicsOptions options = GraphicsOptions.Instance;
            options.ScreenHeight = res.height;
            options.ScreenWidth = res.width;
            options.Fullscreen = isFullscreen;
            options.Save();

            // Changes are applied when the chosen size differs from the current resolution, or
            // when the size is the same but the fullscreen flag differs. The options are saved in
            // either case.
            bool changedFullscreen = res.width == Screen.currentResolution.width &&
                                     res.height == Screen.currentResolution.height &&
                                     Screen.fullScreen != isFullscreen;
            applyChanges = changedFullscreen || (
                           res.width != Screen.currentResolution.width ||
                           res.height != Screen.currentResolution.height);

            if (applyChanges)
            {
                options.Apply();
            }
        }
    }

    public void OnMusicVolumeChanged()
    {
        float vol = musicVolume.value;
        GameSetupInfo.Instance.userInfo.optionsInfo.MusicVolume = vol;
    }

    public void OnSFXVolumeChanged()
    {
        float vol = sfxVolume.value;
        GameSetupInfo.Instance.userInfo.optionsInfo.SFXVolume = vol;

        SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
        if (sfxManager != null)
        {
            sfxManager.volume = vol;
        }
    }

    public void OnFullscreen()
    {
        // Only updates the local flag. The change takes effect the next time UpdateGraphicsOptions
        // runs.
        isFullscreen = fullscreenCheckbox.value;
    }

    public void OnGoToCredits()
    {
        UpdateGraphicsOptions();
        GameSetupInfo gsi = GameSetupInfo.Instance;
        UserInfo.Save(gsi.userInfo, gsi.DefaultInputType, null);
        manager.ChangeScreen(ScreenType.CreditsScreen);
    }

    public void OnChangeResolution()
    {
        if(resolutions.Length > 0)
        {
            // Cycles forward through the list and wraps at the end. With 5 entries, index 4 moves
            // to 0.
            currResolutionIndex = (currResolutionIndex + 1) % resolutions.Length;
            UpdateResolutionButton();
        }
    }

    public void OnSwitchAudioSourceWiiU()
    {
    }
}

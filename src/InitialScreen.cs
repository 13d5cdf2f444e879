/*
 * Join screen that waits for a player to press "Join Game" on any device, then signs in and loads
 * that user. Activation stops player movement, resets the user info and gives every connected
 * joystick to the Rewired system player. Once faded in, a join gives the source keyboard or
 * joystick to player 0 and starts sign-in. The sign-in callback starts the user load, and the load
 * callback applies the volumes and asks the MenuManager to change screen. The two waiting flags
 * form a small state machine: idle, then signing in, then loading, then idle again. One timer
 * animates the label and forces a timeout.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;

public class InitialScreen : BaseScreen
{
    public UISprite leftIcon;
    public UISprite rightIcon;
    public UISprite centerIcon;
    public UILabel loadingUserLabel;
    /// <summary>
    /// When neither flag is set, ScreenUpdate polls for a join. While either flag is set, it shows
    /// the waiting animation. Each callback ignores calls made outside its own stage.
    /// </summary>
    bool waitingToLoadUser;
    bool waitingToSignInUser;
    float waitingTimer;
    /// <summary>
    /// Time limit in seconds for each wait stage. waitingTimer is reset when sign-in starts and
    /// again when loading starts, so each stage gets the full time.
    /// </summary>
    public float maxTimeToWaitForUserLoad = 15;
    MainMenuXboxOneGamerInfo gamerInfoWidget = null;

    List<int> assignedJoysticks = new List<int>();

    public override ScreenType Type
    {
        get { return ScreenType.InitialScreen; }
    }

    /// <summary>
    /// The gamer info widget is found once and hidden as soon as the screen initialises.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        gamerInfoWidget = GameObject.FindObjectOfType<MainMenuXboxOneGamerInfo>();
        if (gamerInfoWidget != null)
        {
            gamerInfoWidget.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears any previous join attempt so every activation starts in the idle state, with an empty
    /// label and a zeroed timer.
    /// </summary>
    public override void ActivateScreen()
    {
        base.ActivateScreen();
        loadingUserLabel.text = System.String.Empty;
        waitingToLoadUser = false;
        waitingToSignInUser = false;
        waitingTimer = 0;

        MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
        controller.StopPlayerMovement();

        UserInfo userInfo = GameSetupInfo.Instance.userInfo;
        if (userInfo != null)
        {
            userInfo.Reset();
        }

        PrepareRewireInput();

        centerIcon.enabled = false;
    }

    /// <summary>
    /// Player movement stopped by ActivateScreen is resumed as soon as the fade-out begins.
    /// </summary>
    public override void DeactivateScreen()
    {
        base.DeactivateScreen();
        MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
        controller.ResumePlayerMovement();
    }

    protected override void ScreenUpdate()
    {
        // Joining is accepted only once the screen is fully faded in.
        if(fadeState != FadeState.Enabled)
        {
            return;
        }

        if(!waitingToLoadUser && !waitingToSignInUser)
        {
            UpdateScreenNormal();
        }
        else
        {
            UpdateScreenWaiting();
        }
    }

    /// <summary>
    /// The label is cleared every frame while idle. joinedGame can also be set back to false by a
    /// source that is neither keyboard nor joystick, and this happens even when an earlier source
    /// in the same list matched.
    /// </summary>
    protected void UpdateScreenNormal()
    {
        GameSetupInfo inputInfo = GameSetupInfo.Instance;
        loadingUserLabel.text = System.String.Empty;

        bool joinedGame = false;
        Rewired.Player sysPlayer = Rewired.ReInput.players.GetSystemPlayer();
        if (sysPlayer.GetButton("Join Game"))
        {
            joinedGame = true;
            IList<InputActionSourceData> sourceData = sysPlayer.GetCurrentInputSources("Join Game");
            foreach (InputActionSourceData sd in sourceData)
            {
                // If the event came from a keyboard or mouse source, assign the Keyboard controller to a Player
                if (sd.controllerType == ControllerType.Keyboard)
                {
                    // For a keyboard join, player 0 gets the mouse and the keyboard "UI" and
                    // "Default" maps. It is excluded from automatic controller assignment, and
                    // only the "UI" map is left enabled.
                    Rewired.Player p = Rewired.ReInput.players.GetPlayer(0);
                    p.controllers.hasMouse = true;
                    p.controllers.maps.LoadMap(ControllerType.Keyboard, 0, "UI", "Default", true);
                    p.controllers.maps.LoadMap(ControllerType.Keyboard, 0, "Default", "Default", true);
                    p.controllers.excludeFromControllerAutoAssignment = true;
                    p.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "UI");
                    p.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "Default");
                    inputInfo.DefaultInputType = InputType.Keyboard;
                    inputInfo.userInfo.RewiredPlayer = p;
                }
                else if (sd.controllerType == ControllerType.Joystick)
                {
                    Rewired.Player p = Rewired.ReInput.players.GetPlayer(0);
                    // For a joystick join, the joystick that pressed the button is moved to player
                    // 0 and taken from the system player. Its "Default" map is then enabled.
                    p.controllers.AddController(sd.controller, true);
                    p.controllers.maps.SetMapsEnabled(true, ControllerType.Joystick, "Default");
                    inputInfo.DefaultInputType = InputType.Controller1;
                    inputInfo.userInfo.RewiredPlayer = p;
                }
                else
                {
                    joinedGame = false;
                }
            }
        }
        if (joinedGame)
        {
            loadingUserLabel.gameObject.SetActive(true);
            loadingUserLabel.text = Localization.Get("LOADING_USER");

            MenuSceneController controller = ObjectTracker.GetObject<MenuSceneController>();
            LogicPlayer player1 = controller.Player;
            // Player 0 of the game setup is bound to the menu scene's player before sign-in
            // starts.
            player1.Init(inputInfo.players[0], 0, true);

            GenericUserManager userMgr = GenericUserManager.Instance;
            if (userMgr != null)
            {
                waitingToSignInUser = true;
                waitingTimer = 0;
                userMgr.UserSignIn(inputInfo.DefaultInputType, OnFinishedSigningIn);
            }
            else
            {
                // Without a user manager, the sign-in callback is called at once as a failure. The
                // flag must be set first, because the callback returns early when not waiting.
                waitingToSignInUser = true;
                OnFinishedSigningIn(false, null);
            }
        }
    }

    protected void UpdateScreenWaiting()
    {
        if(FadingOut)
        {
            return;
        }

        float dt = Time.deltaTime;
        waitingTimer += dt;

        string dots = string.Empty;
        // The dot count is the whole number of seconds modulo 4, so it cycles through 0 to 3 dots.
        // For example, 6.3 s gives 6%4 = 2 dots.
        int numDots = ((int)waitingTimer) % 4;
        for (int i = 0; i < numDots; ++i)
        {
            dots += '.';
        }
        loadingUserLabel.text = Localization.Get("LOADING_USER") + dots;

        // On timeout the flow continues as a failed load, so the profile is reset and saved. That
        // clears the wait flags, so a late sign-in or load callback is then ignored.
        if(waitingTimer >= maxTimeToWaitForUserLoad)
        {
            Logger.LogWarning(LogChannels.IO, "Error loading user from file: timeout reached (" + waitingTimer + ")!");
            OnFinishedLoadingUser(GameSetupInfo.Instance.userInfo, SaveResult.ErrorSaveTimeout);
        }
    }

    public void PrepareRewireInput()
    {
        // Removed first, so activating the screen again does not register the handler twice.
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerConnectedEvent += OnControllerConnected;

        // Many joysticks are already connected, assign them to the system player
        foreach (Joystick j in Rewired.ReInput.controllers.Joysticks)
        {
            Rewired.Player p = Rewired.ReInput.players.GetSystemPlayer();
            p.controllers.AddController<Joystick>(j.id, true);
        }
    }

    /// <summary>
    /// Ignored once a timeout has already ended the wait. A failed sign-in still moves on to
    /// loading, and success only decides whether the rich presence string is set.
    /// </summary>
    public void OnFinishedSigningIn(bool success, GenericUserManager userMgr)
    {
        if(!waitingToSignInUser)
        {
            return;
        }

        waitingToSignInUser = false;
        waitingToLoadUser = true;
        waitingTimer = 0;

        if(success)
        {
            userMgr.SetRichPresenceString(GameConstants.RichPresenceStringMenus);
        }

        // Run operation
        GameSetupInfo inputInfo = GameSetupInfo.Instance;
        UserInfo.Load(inputInfo.userInfo, inputInfo.DefaultInputType, OnFinishedLoadingUser);
    }

    /// <summary>
    /// Any result other than Ok resets the user to defaults and saves them. The volume settings are
    /// then applied from whichever data is now held, loaded or default. Clearing both flags first
    /// makes any later duplicate callback a no-op.
    /// </summary>
    public void OnFinishedLoadingUser(UserInfo user, SaveResult result)
    {
        if(!waitingToLoadUser && !waitingToSignInUser)
        {
            return;
        }

        waitingToLoadUser = false;
        waitingToSignInUser = false;
        bool loaded = result == SaveResult.Ok;
        if(!loaded)
        {
            user.Reset();
            
            UserInfo.Save(user, GameSetupInfo.Instance.DefaultInputType, true, OnFinishedSavingUser);
        }

        MusicManager musicManager = MusicManager.Instance;
        if(musicManager != null)
        {
            musicManager.Volume = user.optionsInfo.MusicVolume;
        }

        SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
        if(sfxManager != null)
        {
            sfxManager.volume = user.optionsInfo.SFXVolume;
        }

        manager.ChangeScreen(ScreenType.Invalid);
    }

    public void OnFinishedSavingUser(UserInfo user, SaveResult result)
    {
        Logger.LogWarning("Finished saving user. result = " + result);
    }

    /// <summary>
    /// Joysticks connected while this screen is up also go to the system player, so they can
    /// trigger "Join Game". Other controller types are ignored.
    /// </summary>
    public void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        if(args.controllerType != ControllerType.Joystick)
        {
            return;
        }

        if(assignedJoysticks.Contains(args.controllerId))
        {
            return;
        }

        Rewired.Player p = Rewired.ReInput.players.GetSystemPlayer();
        p.controllers.AddController<Joystick>(Rewired.ReInput.controllers.GetJoystick(args.controllerId).id, true);
    }
}

/*
 * Drives a scripted scene through three phases: a fade in from black, the timed actions, and a
 * fade out after which the next level or the menus load. Init resets the time-bending manager,
 * initializes the characters with a cutscene input type, sizes charActions to match characters,
 * and gathers the global and per-character actions into a pending list. Each frame UpdateInputs
 * runs before the per-state update: holding A speeds up time and Start skips to the fade out.
 * During the scene, actions move from pending to active when MustStart returns true and on to
 * finished when their Update reports done; the scene ends once pending and active are both empty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using Rewired;

public class CutsceneManager : MonoBehaviour
{
    public enum State
    {
        FadingFromBlack,
        InCutscene,
        FadingToBlack,
        // For internal use
        Count
    }

    /// <summary>
    /// Seconds into the fade in before the teleporter start sound plays.
    /// </summary>
    public const float TimeToPlayIniSound = 0.1f;

    public string cutsceneName = string.Empty;
    /// <summary>
    /// Duration of both the fade in and the fade out.
    /// </summary>
    public float fadeTime = 3.0f;
    public bool dyingAllowed = false;
    public bool goToMenuAfterCutscene = false;
    /// <summary>
    /// Default time scale while A is held; it returns to 1 when A is released.
    /// </summary>
    public float timeMultiplierWhenAPressed = 3.0f;

    public SpriteRenderer fadeSprite = null;
    public Camera cutsceneCamera = null;
    /// <summary>
    /// Slot i of characters pairs with charActions[i].
    /// </summary>
    public LogicPlayer[] characters = new LogicPlayer[0];
    /// <summary>
    /// Actions with no character; they get a null character when prepared.
    /// </summary>
    public CutsceneAction[] actions = new CutsceneAction[0];
    public ArrayActions[] charActions = new ArrayActions[0];

    public Animator teleporterAnimator = null;
    public AudioClip teleporterIniSound = null;
    public AudioClip teleporterEndSound = null;

    /// <summary>
    /// Created in Init with room for every action, so it does not regrow.
    /// </summary>
    private List<CutsceneAction> pendingActions = null;
    private List<CutsceneAction> activeActions = new List<CutsceneAction>();
    private List<CutsceneAction> finishedActions = null;

    /// <summary>
    /// Used for input when the user has no Rewired player.
    /// </summary>
    private InputType inputType = InputType.Controller1;

    private bool initialized = false;
    private State state = State.FadingFromBlack;
    /// <summary>
    /// Seconds spent in the current state; reset to 0 at each state change.
    /// </summary>
    private float time = 0.0f;

    private GamepadInputs inputs = new GamepadInputs();
    private bool iniSoundPlayed = false;

    //-----------------------------------------------------------
    public bool Initialized { get { return initialized; } }
    /// <summary>
    /// Seconds elapsed in the current state.
    /// </summary>
    public float CurrTime { get { return time; } }


    //-----------------------------------------------------------
    private void Awake()
    {
        ObjectTracker.RegisterObject<CutsceneManager>(this);
    }


    //-----------------------------------------------------------
    private void OnDestroy()
    {
        // Music paused by Init is resumed when the manager is destroyed.
        ObjectTracker.UnregisterObject<CutsceneManager>(this);

        MusicManager musicManager = MusicManager.Instance;
        if (musicManager != null)
        {
            musicManager.ResumeMusic();
        }
    }


    //-----------------------------------------------------------
    private void Start()
    {
        // The maximum delta time is set before Init so the first frames are already capped.
        Time.maximumDeltaTime = GameConstants.MaximumDeltaTime;
        Init();
    }


    //-----------------------------------------------------------
    private void Update()
    {
        // Inputs come first, so a Start press switches to FadingToBlack and that fade begins in
        // the same frame.
        UpdateInputs();

        float dt = Time.deltaTime;

        switch(state)
        {
            case State.FadingFromBlack:
            {
                UpdateFadingFromBlack(dt);
                break;
            }

            case State.InCutscene:
            {
                UpdateInCutscene(dt);
                break;
            }

            case State.FadingToBlack:
            {
                UpdateFadingToBlack(dt);
                break;
            }

            default:
            {
                DebugUtils.Assert(false, "Unknown state: " + state);
                break;
            }
        }

        // Checked every frame after the state update, in every state.
        if (GameSetupInfo.Instance.wantsToGoBackToInitialScreen)
        {
            GameSetupInfo.Instance.goToInitialScreen = true;
            LoadMenus();
        }
    }


    //-----------------------------------------------------------
    public void Init()
    {
        Init(false);
    }


    //-----------------------------------------------------------
    public void Init(bool force)
    {
        // Init runs once unless forced; Start calls the non-forcing overload, so an earlier call
        // to Init is not repeated.
        if (initialized && !force)
        {
            return;
        }

        // The time-bending manager is only touched outside the editor or while playing, so an Init
        // call in edit mode skips it.
        if (!Application.isEditor || Application.isPlaying)
        {
            if (TimeBendingManager.Instance == null)
            {
                TimeBendingManager.Create();
            }

            TimeBendingManager.Instance.Reset();
        }
        
        PlayerSetupInfo playerSetupInfo = new PlayerSetupInfo();
        playerSetupInfo.inputType = InputType.CutsceneController;
        
        // Array.Resize truncates or pads with default entries; a padded entry has a null array
        // until the loop below gives it an empty one.
        if (charActions.Length != characters.Length)
        {
            Array.Resize(ref charActions, characters.Length);
        }

        for (int i = 0; i < characters.Length; ++i)
        {
            if (characters[i] != null)
            {
                // A null character slot is skipped but still gets an empty action array.
                characters[i].Init(playerSetupInfo, i, true);
            }

            if (charActions[i].array == null)
            {
                charActions[i].array = new CutsceneAction[0];
            }
        }

        // Sum of global and per-character actions, used to size the pending and finished lists.
        int totalActions = actions.Length;
        for (int i = 0; i < charActions.Length; ++i)
        {
            totalActions += charActions[i].array.Length;
        }

        // Init actions
        {
            pendingActions = new List<CutsceneAction>(totalActions);
            finishedActions = new List<CutsceneAction>(totalActions);
            
            // Global actions go into the pending list first, then each character's actions in
            // character order.
            for (int i = 0; i < actions.Length; ++i)
            {
                actions[i].Init();
                pendingActions.Add(actions[i]);
            }
            
            for (int i = 0; i < charActions.Length; ++i)
            {
                for (int j = 0; j < charActions[i].array.Length; ++j)
                {
                    CutsceneAction action = charActions[i].array[j];
                    action.Init();
                    pendingActions.Add(action);
                }
            }
        }

        // The screen starts fully black, and the fade in then lifts it.
        fadeSprite.gameObject.SetActive(true);
        fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);

        // Change controller mapping to game
        GameSetupInfo gameSetupInfo = GameSetupInfo.Instance;

        Rewired.Player player = gameSetupInfo.userInfo.RewiredPlayer;
        // When the default input type is Controller1, the Rewired keyboard maps switch from the UI
        // set to the Default set.
        if (player != null && gameSetupInfo.DefaultInputType == InputType.Controller1)
        {
            player.controllers.maps.SetMapsEnabled(false, ControllerType.Keyboard, "UI");
            player.controllers.maps.SetMapsEnabled(true, ControllerType.Keyboard, "Default");
        }
        inputType = gameSetupInfo.DefaultInputType;

        MusicManager musicManager = MusicManager.Instance;
        if (musicManager != null)
        {
            // Music stays paused until OnDestroy resumes it.
            musicManager.PauseMusic();
        }

        if (teleporterAnimator != null)
        {
            teleporterAnimator.gameObject.SetActive(true);
            teleporterAnimator.Play("CutsceneTeleportInv");
        }

        initialized = true;
    }

    //-----------------------------------------------------------
    private void PrepareActionsForExecution()
    {
        // Runs once, when the fade in ends; global actions get their index in actions and no
        // character, while character actions get their index in that character's own array, so the
        // same index appears in both, matching GetAction's lookup.
        for (int i = 0; i < actions.Length; ++i)
        {
            actions[i].character = null;
            actions[i].PrepareForExecution(this, i);
        }

        for (int i = 0; i < charActions.Length; ++i)
        {
            for (int j = 0; j < charActions[i].array.Length; ++j)
            {
                charActions[i].array[j].character = characters[i];
                charActions[i].array[j].PrepareForExecution(this, j);
            }
        }
    }

    //-----------------------------------------------------------
    // Returns NULL if not found
    public CutsceneAction GetAction(LogicPlayer character, int index)
    {
        // A null or unknown character falls back to the global actions; a character in slot 1 with
        // index 2 returns charActions[1].array[2], and an index out of range returns null.
        if (index < 0)
        {
            return null;
        }

        int charIdx = -1;

        // Find character
        if (character != null)
        {
            for (int i = 0; i < characters.Length && charIdx < 0; ++i)
            {
                if (characters[i] == character)
                {
                    charIdx = i;
                }
            }
        }

        // If character found (not null) then use its array
        CutsceneAction action = null;
        if (charIdx < 0 && index < actions.Length)
        {
            action = actions[index];
        }
        else if (charIdx >= 0 && charIdx < charActions.Length && index < charActions[charIdx].array.Length)
        {
            action = charActions[charIdx].array[index];
        }

        return action;
    }

    //-----------------------------------------------------------
    public CutsceneAction GetActionByName(string name)
    {
        // Names take the form C-A, split at the first dash: C is a one-based character number
        // where 0 selects the global list, so "0-3" gives actions[3] and "2-0" gives
        // charActions[1].array[0].
        int idx = name.IndexOf('-');
        if (idx < 0)
        {
            Logger.LogWarning(LogChannels.Cutscenes, "Invalid action name! It must have the format #-#");
            return null;
        }

        int charIdx, actionIdx;
        string strCharIdx = name.Substring(0, idx);
        string strActionIdx = name.Substring(idx + 1);

        // Try to convert each part
        if (!int.TryParse(strCharIdx, out charIdx) || !int.TryParse(strActionIdx, out actionIdx))
        {
            Logger.LogWarning(LogChannels.Cutscenes, "Invalid action name! It must have the format #-#");
            return null;
        }

        // If character found (not null) then use its array
        CutsceneAction action = null;
        charIdx--; // The first character has the character index: 0, so we have to subtract 1 therefore!!
        if (charIdx < 0 && actionIdx < actions.Length)
        {
            action = actions[actionIdx];
        }
        else if (charIdx >= 0 && charIdx < charActions.Length && actionIdx < charActions[charIdx].array.Length)
        {
            action = charActions[charIdx].array[actionIdx];
        }

        if (action == null)
        {
            Logger.LogWarning(LogChannels.Cutscenes, "The action with name [" + name + "] doesn't exist. Check it's correctly written");
        }

        return action;
    }

    //-----------------------------------------------------------
    [Serializable]
    public struct ArrayActions
    {
        /// <summary>
        /// One character's actions, kept in a serializable struct so the arrays of arrays can be
        /// edited per character.
        /// </summary>
        public CutsceneAction[] array;
    }

    //-----------------------------------------------------------
    private void LoadNextLevel()
    {
        // Called on each frame after the fade out finishes.
        if (!goToMenuAfterCutscene)
        {
            GameSetupInfo.Instance.LoadNextLevelDirectly();
        }
        else
        {
            GameSetupInfo.Instance.LoadMenus();
        }
    }

    //-----------------------------------------------------------
    private void LoadMenus()
    {
        GameSetupInfo.Instance.LoadMenus();
    }

    //-----------------------------------------------------------
    private void UpdateInputs()
    {
        Rewired.Player rewiredPlayer = GameSetupInfo.Instance.userInfo.RewiredPlayer;
        if (rewiredPlayer != null)
        {
            inputs.Update(rewiredPlayer);
        }
        else
        {
            inputs.Update(inputType);
        }

        // Set TimeScale
        float newTimeScale = inputs.aPressed ? timeMultiplierWhenAPressed : 1.0f;
        // Assigned every frame, so the speed-up lasts only while A is held.
        TimeBendingManager.Instance.DefaultTimeScale = newTimeScale;

        // Start only skips from InCutscene; during the fade in it is ignored, and active actions
        // are left as they are while the fade out starts from alpha 0.
        if (inputs.startPressed && state == State.InCutscene)
        {
            state = State.FadingToBlack;
            time = 0.0f;

            fadeSprite.gameObject.SetActive(true);
            fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    //-----------------------------------------------------------
    private void UpdateInCutscene(float dt)
    {
        time += dt;

        // Update actions
        for (int i = activeActions.Count - 1; i >= 0; --i)
        {
            // Iterating backwards lets RemoveAt drop a finished action without skipping the one
            // after it.
            bool actionFinished = activeActions[i].Update(dt);

            if (actionFinished)
            {
                CutsceneAction action = activeActions[i];
                action.EndAction();

                // Move action to finished
                finishedActions.Add(action);
                activeActions.RemoveAt(i);
            }
        }

        // Start pending actions
        for (int i = pendingActions.Count - 1; i >= 0; --i)
        {
            // Started actions are inserted at the front, so the backward update loop updates the
            // earliest started first; an action started here is first updated next frame.
            CutsceneAction action = pendingActions[i];
            if (action.MustStart())
            {
                pendingActions.RemoveAt(i);

                activeActions.Insert(0, action);
                action.StartAction();
            }
        }

        // Check the cutscene finished
        if (pendingActions.Count == 0 && activeActions.Count == 0)
        {
            // With nothing pending or active, the fade out begins, with the end sound at the
            // cutscene camera and the final teleport animation.
            state = State.FadingToBlack;
            time = 0.0f;

            SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
            if (sfxManager != null && teleporterEndSound != null)
            {
                sfxManager.PlaySound(teleporterEndSound, 1.0f, cutsceneCamera.transform);
            }

            if (teleporterAnimator != null)
            {
                teleporterAnimator.Play("FinalLevelTeleport");
            }

            fadeSprite.gameObject.SetActive(true);
            fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    //-----------------------------------------------------------
    private void UpdateFadingFromBlack(float dt)
    {
        time += dt;

        // u falls from 1 to 0 over fadeTime before the Quadratic curve shapes the alpha; with
        // fadeTime 3 and time 1.5, u is 0.5.
        float u = 1.0f - Mathf.Clamp01(time / fadeTime);
        float factor = BasicInterpolation.Quadratic(u);

        fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, factor);

        // The start sound plays once, on the first frame past TimeToPlayIniSound.
        if (!iniSoundPlayed && time > TimeToPlayIniSound)
        {
            iniSoundPlayed = true;

            SFXManager sfxManager = ObjectTracker.GetObject<SFXManager>();
            if (sfxManager != null && teleporterIniSound != null)
            {
                sfxManager.PlaySound(teleporterIniSound, 1.0f, cutsceneCamera.transform);
            }
        }

        if (time >= fadeTime)
        {
            state = State.InCutscene;
            time = 0.0f;

            // Actions are prepared only now, with time reset to 0, so their timing starts after
            // the fade in.
            fadeSprite.gameObject.SetActive(false);

            PrepareActionsForExecution();
        }
    }

    //-----------------------------------------------------------
    private void UpdateFadingToBlack(float dt)
    {
        time += dt;

        // Alpha rises linearly; at 1.5 s of a 3 s fade it is 0.5.
        float factor = Mathf.Clamp01(time / fadeTime);
        fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, factor);

        if (time >= fadeTime)
        {
            // Once time passes fadeTime this runs on every frame while the state stays
            // FadingToBlack.
            LoadNextLevel();
        }
    }
}

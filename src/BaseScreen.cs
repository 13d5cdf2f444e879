/*
 * Drives a menu screen through a fade-in, active, fade-out cycle and handles gamepad navigation
 * between its widgets. Unity's Update runs only while the screen is active: it polls the child
 * UIBaseFading widgets to advance the fade state, reads input only once fully faded in, then calls
 * the ScreenUpdate hook. ActivateScreen starts a fade-in with pointer control off. Once every
 * fading widget reports Enabled or is hidden, FinishFadingIn turns pointer control back on,
 * highlights the focused entry of iterativeWidgets and raises FinishedFadingIn. DeactivateScreen
 * fades out, and FinishFadingOut clears the active flag and raises FinishedFadingOut. Init runs
 * lazily, once, from whichever entry point comes first.
 */
using UnityEngine;

public delegate void BaseScreenDelegate(BaseScreen screen);

public abstract class BaseScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds that subclasses require on both input timers before they act in UpdateScreenInputs.
    /// The base navigation uses timeToChangeControl instead.
    /// </summary>
    public const float MinTimeBetweenKeyPresses = 0.25f;

    /// <summary>
    /// Screen-level fade lifecycle, in the order Disabled, FadingIn, Enabled, FadingOut, then back
    /// to Disabled. No method in this class assigns Count.
    /// </summary>
    public enum FadeState
    {
        Disabled,
        FadingIn,
        Enabled,
        FadingOut,
        Count
    }

    /// <summary>
    /// Set only at the end of Init. It stops Init, and the lazy Init calls in the fade methods,
    /// from running a second time.
    /// </summary>
    private bool initialized = false;
    protected MenuManager manager;

    protected bool activeScreen = false;
    protected FadeState fadeState = FadeState.Disabled;
    /// <summary>
    /// Index into iterativeWidgets, where -1 means nothing is focused yet. FinishFadingIn raises a
    /// negative value to 0, and otherwise keeps the value, so returning to the screen restores the
    /// last focused widget.
    /// </summary>
    protected int focusedWidget = -1;
    /// <summary>
    /// Throttle in seconds shared by focus moves (timeSinceLastMove) and widget use
    /// (timeSinceLastPress). Holding the stick therefore repeats an action once per interval.
    /// </summary>
    public float timeToChangeControl = 0.25f;
    protected float timeSinceLastMove = 0;
    protected float timeSinceLastPress = 0;
    /// <summary>
    /// Ordered list that the vertical stick steps through. Pushing the stick down moves to a higher
    /// index, and the index wraps at both ends.
    /// </summary>
    public GameObject[] iterativeWidgets;
    public AudioClip changeFocusSound;

    /// <summary>
    /// Filled on the first EnableMouseControl call, inactive children included. Colliders or
    /// buttons added to the hierarchy later are not in the cached arrays.
    /// </summary>
    private Collider[] screenColliders = null;
    private UIButton[] screenButtons = null;

    /// <summary>
    /// Stays null until Init runs. OnEnable treats null as the sign that initialisation is still
    /// needed.
    /// </summary>
    protected UIBaseFading[] fadingWidgets = null;

    public event BaseScreenDelegate FinishedFadingIn;
    public event BaseScreenDelegate FinishedFadingOut;

    protected GamepadInputs inputs = new GamepadInputs();

    protected BaseScreen()
    {
    }

    public abstract ScreenType Type { get; }

    public bool Initialized
    {
        get { return initialized; }
    }

    public bool Active
    {
        get { return activeScreen; }
    }

    public bool ActiveAndNotFading
    {
        // Input is read under this same condition, so this is true exactly when the screen accepts
        // navigation.
        get { return activeScreen && fadeState == FadeState.Enabled; }
    }

    public bool FadingIn
    {
        get { return fadeState == FadeState.FadingIn; }
    }

    public bool FadingOut
    {
        get { return fadeState == FadeState.FadingOut; }
    }

    public FadeState FadingState
    {
        get { return fadeState;  }
    }

    protected bool aPressed
    {
        get { return inputs.aPressed; }
    }

    protected bool xPressed
    {
        get { return inputs.xPressed; }
    }

    protected bool bPressed
    {
        get { return inputs.bPressed; }
    }

    protected bool yPressed
    {
        get { return inputs.yPressed; }
    }

    protected bool aJustReleased
    {
        get { return inputs.aJustReleased; }
    }

    protected bool startPressed
    {
        get { return inputs.startPressed; }
    }

    protected bool backPressed
    {
        get { return inputs.backPressed; }
    }

    protected float horizontalAxis
    {
        get { return inputs.leftStickHorizontal; }
    }

    protected float verticalAxis
    {
        get { return inputs.leftStickVertical; }
    }

    void Update()
    {
        if(!activeScreen)
        {
            return;
        }

        UpdateFading();
        // Input is read only when fully faded in, so presses made during a fade are never seen.
        // ScreenUpdate still runs on every active frame, including frames spent fading.
        if(fadeState == FadeState.Enabled)
        {
            UpdateInputs();
        }

        ScreenUpdate();
    }

    /// <summary>
    /// Unity can enable the object before ActivateScreen is called. Initialising here guarantees
    /// fadingWidgets exists before UpdateFading reads it.
    /// </summary>
    void OnEnable()
    {
        if(fadingWidgets == null)
        {
            Init();
        }

        UpdateFading();
    }

    /// <summary>
    /// Order matters here. Init must come before the fade loop, and the input state and timers are
    /// cleared so the new screen starts from a clean state. Pointer control stays off until
    /// FinishFadingIn, and the key sprites are refreshed on inactive children too.
    /// </summary>
    public virtual void ActivateScreen()
    {
        if(!initialized)
        {
            Init();
        }

        activeScreen = true;
        StartFadingIn();
        ResetControls();

        timeSinceLastMove = 0;
        timeSinceLastPress = 0;

        EnableMouseControl(false);

        UIKeyButton[] keyButtons = GetComponentsInChildren<UIKeyButton>(true);
        foreach (UIKeyButton kb in keyButtons)
        {
            kb.UpdateKeySprite();
        }
    }

    /// <summary>
    /// activeScreen stays true, so Update keeps polling the fade until FinishFadingOut clears it.
    /// </summary>
    public virtual void DeactivateScreen()
    {
        StartFadingOut();
        EnableMouseControl(false);
    }

    /// <summary>
    /// activeScreen is cleared before the fade can finish, so Update stops polling and
    /// FinishedFadingOut is never raised. ForceInstantFadeOut then moves the state from FadingOut
    /// to Disabled.
    /// </summary>
    public virtual void ForceDeactivateScreen()
    {
        DeactivateScreen();
        activeScreen = false;
        ForceInstantFadeOut();
    }

    public virtual void PostActivation()
    {
    }

    protected virtual void ScreenUpdate()
    {
    }

    /// <summary>
    /// Subclasses that change the target scene override this and return true. The default leaves
    /// sceneIndex untouched.
    /// </summary>
    public virtual bool ChangeSceneIndex(ref int sceneIndex)
    {
        return false;
    }

    protected virtual void StartFadingIn()
    {
        if (!initialized)
        {
            Init();
        }

        fadeState = FadeState.FadingIn;

        for(int i = 0; i < fadingWidgets.Length; ++i)
        {
            UIBaseFading fw = fadingWidgets[i];
            fw.StartFadingIn();
        }
    }

    protected virtual void StartFadingOut()
    {
        if (!initialized)
        {
            Init();
        }

        fadeState = FadeState.FadingOut;

        // Drops every highlight at once on leaving, but only when a widget has been focused at
        // some point. This keeps a later fade-in from showing a stale highlight.
        if (iterativeWidgets != null && iterativeWidgets.Length > 0 && focusedWidget >= 0)
        {
            for (int i = 0; i < iterativeWidgets.Length; ++i)
            {
                FocusControlInstantly(iterativeWidgets[i], false);
            }
        }

        for (int i = 0; i < fadingWidgets.Length; ++i)
        {
            UIBaseFading fw = fadingWidgets[i];
            fw.StartFadingOut();
        }
    }

    /// <summary>
    /// Snaps every widget to visible and finishes at once, raising FinishedFadingIn. It does not
    /// set activeScreen, so Update reads no input unless the screen was already active.
    /// </summary>
    public virtual void ForceInstantFadeIn()
    {
        if (!initialized)
        {
            Init();
        }

        for (int i = 0; i < fadingWidgets.Length; ++i)
        {
            UIBaseFading fw = fadingWidgets[i];
            fw.ForceInstantFadeIn();
        }

        FinishFadingIn();
    }

    /// <summary>
    /// Goes straight to Disabled without calling FinishFadingOut. No event is raised and
    /// activeScreen keeps its value.
    /// </summary>
    public virtual void ForceInstantFadeOut()
    {
        if (!initialized)
        {
            Init();
        }

        fadeState = FadeState.Disabled;

        for (int i = 0; i < fadingWidgets.Length; ++i)
        {
            UIBaseFading fw = fadingWidgets[i];
            fw.ForceInstantFadeOut();
        }
    }

    /// <summary>
    /// A widget that is inactive in the hierarchy counts as finished, so a hidden widget can never
    /// block a fade. With no fading widgets, allFinished stays true and the fade completes on the
    /// first poll. The loop stops at the first unfinished widget. For example, with one widget
    /// Enabled, one inactive and one still fading, the fade-in keeps going.
    /// </summary>
    protected virtual void UpdateFading()
    {
        bool allFinished = true;

        if (FadingIn)
        {
            for (int i = 0; allFinished && i < fadingWidgets.Length; ++i)
            {
                bool fadeStateFinished = fadingWidgets[i].CurrState == UIBaseFading.State.Enabled || !fadingWidgets[i].gameObject.activeInHierarchy;
                allFinished = allFinished && fadeStateFinished;
            }

            if(allFinished)
            {
                FinishFadingIn();
            }
        }

        if (FadingOut)
        {
            for (int i = 0; allFinished && i < fadingWidgets.Length; ++i)
            {
                bool fadeStateFinished = fadingWidgets[i].CurrState == UIBaseFading.State.Disabled || !fadingWidgets[i].gameObject.activeInHierarchy;
                allFinished = allFinished && fadeStateFinished;
            }

            if (allFinished)
            {
                FinishFadingOut();
            }
        }
    }

    /// <summary>
    /// Looks up the scene's MenuManager and gathers all fading widgets, inactive ones included.
    /// Each widget is snapped to faded out so the first fade-in starts from hidden. Each UILocalize
    /// component then gets its key assigned to its value.
    /// </summary>
    protected virtual void Init()
    {
        if(initialized)
        {
            return;
        }

        manager = FindObjectOfType(typeof(MenuManager)) as MenuManager;
        fadingWidgets = GetComponentsInChildren<UIBaseFading>(true);

        for (int i = 0; i < fadingWidgets.Length; ++i)
        {
            UIBaseFading fw = fadingWidgets[i];
            fw.ForceInstantFadeOut();
        }

        UILocalize[] locs = GetComponentsInChildren<UILocalize>(true);
        for (int i = 0; i < locs.Length; ++i)
        {
            UILocalize loc = locs[i];
            loc.value = loc.key;
        }

        initialized = true;
    }

    protected virtual void FinishFadingIn()
    {
        EnableMouseControl(true);

        if (focusedWidget < 0)
        {
            focusedWidget = 0;
        }

        // After the line above, focusedWidget is never negative. This check therefore only skips
        // screens that have no iterative widgets.
        if (iterativeWidgets != null && iterativeWidgets.Length > 0 && focusedWidget >= 0)
        {
            for (int i = 0; i < iterativeWidgets.Length; ++i)
            {
                bool focused = i == focusedWidget;
                FocusControl(iterativeWidgets[i], focused);
            }
        }

        // Set after the highlighting and before the event, so FinishedFadingIn handlers already
        // see ActiveAndNotFading as true.
        fadeState = FadeState.Enabled;

        if(FinishedFadingIn != null)
        {
            FinishedFadingIn(this);
        }
    }

    protected virtual void FinishFadingOut()
    {
        activeScreen = false;
        fadeState = FadeState.Disabled;

        if (FinishedFadingOut != null)
        {
            FinishedFadingOut(this);
        }
    }

    /// <summary>
    /// Switches every cached UIButton and collider in the screen on or off together, which stops
    /// pointer interaction while the screen is fading.
    /// </summary>
    public virtual void EnableMouseControl(bool enable)
    {
        if (screenColliders == null)
        {
            screenColliders = GetComponentsInChildren<Collider>(true);
            screenButtons = GetComponentsInChildren<UIButton>(true);
        }

        for(int i = 0; i < screenButtons.Length; ++i)
        {
            screenButtons[i].isEnabled = enable;
        }

        for (int i = 0; i < screenColliders.Length; ++i)
        {
            screenColliders[i].enabled = enable;
        }
    }

    /// <summary>
    /// Runs only while the screen is Enabled, so both timers count only time spent on the active
    /// screen. The subclass hook runs before the emptiness check, so it still works on screens with
    /// no iterative widgets.
    /// </summary>
    protected virtual void UpdateInputs()
    {
        float deltaTime = Time.deltaTime;
        timeSinceLastMove += deltaTime;
        timeSinceLastPress += deltaTime;

        GatherInputs();
        UpdateScreenInputs();

        if (focusedWidget < 0 || iterativeWidgets == null || iterativeWidgets.Length == 0)
        {
            return;
        }

        CheckChangeFocus();
        CheckUseWidget();
    }

    protected virtual void ResetControls()
    {
        inputs.Reset();
    }

    protected virtual void GatherInputs()
    {
        // When no Rewired player has been assigned to the user yet, the input state is reset
        // rather than updated from a device.
        Rewired.Player p = GameSetupInfo.Instance.userInfo.RewiredPlayer;
        if (p != null)
        {
            inputs.Update(p);
        }
        else
        {
            inputs.Reset();
        }
    }

    /// <summary>
    /// The stick has a dead zone of ±0.5, and down means +1. For example, with 4 widgets, moving
    /// down from index 3 gives (3+1)%4 = 0. Moving up from index 0 gives (0-1)%4 = -1, because the
    /// C# remainder keeps the sign, so the check below wraps it to 3.
    /// </summary>
    protected virtual void CheckChangeFocus()
    {
        if (timeSinceLastMove < timeToChangeControl ||
            iterativeWidgets.Length == 0)
        {
            return;
        }
        
        int deltaY = 0;
        if (verticalAxis < -0.5f)
        {
            deltaY = +1;
        }

        if (verticalAxis > 0.5f)
        {
            deltaY = -1;
        }

        if (deltaY != 0)
        {
            FocusControl(iterativeWidgets[focusedWidget], false);

            focusedWidget = (focusedWidget + deltaY) % iterativeWidgets.Length;
            if (focusedWidget < 0)
            {
                focusedWidget = iterativeWidgets.Length - 1;
            }

            FocusControl(iterativeWidgets[focusedWidget], true);
            NGUITools.PlaySound(changeFocusSound);
            timeSinceLastMove = 0;
        }
    }

    /// <summary>
    /// Sets the hover look on a UIButton, and calls Focus on every component of the object that
    /// implements IFocuseable.
    /// </summary>
    protected virtual void FocusControl(GameObject obj, bool focus)
    {
        UIButton button = obj.GetComponent<UIButton>();
        if(button != null)
        {
            button.OnHover(focus);
        }

        MonoBehaviour[] allMonos = obj.GetComponents<MonoBehaviour>();
        for (int i = 0; i < allMonos.Length; ++i )
        {
            IFocuseable focusMono = allMonos[i] as IFocuseable;
            if(focusMono != null)
            {
                focusMono.Focus(focus);
            }
        }
    }

    /// <summary>
    /// Unlike FocusControl, this checks only the single UIWidgetContainer that GetComponent returns
    /// for IFocuseable. It uses the instant variant, then applies the button hover.
    /// </summary>
    protected virtual void FocusControlInstantly(GameObject obj, bool focus)
    {
        UIWidgetContainer widgetContainer = obj.GetComponent<UIWidgetContainer>();

        IFocuseable focusableObj = widgetContainer as IFocuseable;
        if(focusableObj != null)
        {
            focusableObj.FocusInstantly(focus);
        }

        UIButton button = obj.GetComponent<UIButton>();
        if (button != null)
        {
            button.OnHover(focus);
        }
    }

    /// <summary>
    /// Only the first matching component type is used, checked in the order button, slider, toggle,
    /// popup list. A focused popup list does nothing. Slider steps are 0.1, clamped to the range 0
    /// to 1, so 0.95 goes up to 1 rather than 1.05. Each successful use resets timeSinceLastPress.
    /// </summary>
    void CheckUseWidget()
    {
        if (timeSinceLastPress < timeToChangeControl)
        {
            return;
        }

        GameObject objectFocused = iterativeWidgets[focusedWidget];
        UIButton button = objectFocused.GetComponent<UIButton>();
        UISlider slider = objectFocused.GetComponent<UISlider>();
        UIToggle toggle = objectFocused.GetComponent<UIToggle>();
        UIPopupList popupList = objectFocused.GetComponent<UIPopupList>();
        
        if (button != null)
        {
            if(aPressed)
            {
                button.OnClick();
                timeSinceLastPress = 0;
            }
        }
        else if(slider != null)
        {
            if(horizontalAxis < -0.5f)
            {
                slider.value = Mathf.Max(slider.value - 0.1f, 0);
                timeSinceLastPress = 0;
            }
            else if (horizontalAxis > 0.5f)
            {
                slider.value = Mathf.Min(slider.value + 0.1f, 1);
                timeSinceLastPress = 0;
            }
        }
        else if (toggle)
        {
            if (aPressed)
            {
                toggle.value = !toggle.value;
                timeSinceLastPress = 0;
            }
        }
        else if (popupList)
        {
        }
        else
        {
            Debug.LogWarning("Unknown type of widget");
        }
    }

    protected virtual void UpdateScreenInputs()
    {
    }
}

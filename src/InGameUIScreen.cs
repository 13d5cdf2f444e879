/*
 * Base for in-game screens: Init stores the manager, and Unity's Update passes unscaled delta time
 * to ScreenUpdate, so screens keep running when the time scale is 0.
 */
using UnityEngine;

public abstract class InGameUIScreen : MonoBehaviour 
{
    public abstract InGameUIScreenType Type
    {
        get;
    }

    protected InGameUIManager manager = null;
    protected GamepadInputs inputs = new GamepadInputs ();

    //
    //  Unity methods
    //

    private void Update()
    {
        float dt = Time.unscaledDeltaTime;
        ScreenUpdate(dt);
    }

    //
    //  Public methods
    //

    public virtual void Init(InGameUIManager manager)
    {
        this.manager = manager;
    }

    public virtual void ScreenUpdate(float dt) {}
}

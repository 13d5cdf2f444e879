/*
 * Toggles a wall between passable and blocking by moving its collider object between two physics
 * layers and driving an Animator bool. Init must run first to store the zone and look up both
 * layer indices, and it puts the collider on the non-colliding layer. The state starts as Inactive
 * because that is the enum's first value.
 */
using UnityEngine;

public class ZoneWall : MonoBehaviour
{
    public enum WallState
    {
        Inactive,
        Active,
        Count,
    }

    // Components

    public GameObject wallCollider;
    private Zone zone;
    private WallState state;
    private Animator animator;
    private int activeLayer;
    private int inactiveLayer;

    // Properties

    public WallState State
    {
        get { return state; }
    }

    public Zone Zone
    {
        get { return zone; }
    }

    // MonoBehaviour API

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        switch (state)
        {
            case WallState.Active:
                break;
            case WallState.Inactive:
                break;
            default:
                // Count is not a real state, so reaching it or any other value fails this
                // assertion.
                DebugUtils.Assert(false, "Unknown state: " + state);
                break;
        }
    }

    // API

    public void Init( Zone zone )
    {
        this.zone = zone;

        activeLayer = LayerMask.NameToLayer("Default");
        inactiveLayer = LayerMask.NameToLayer("DontCollidePlayers");
        wallCollider.layer = inactiveLayer;
    }

    public void DeactivateWall(float targetAlpha)
    {
        // The state check makes repeated calls do nothing. The animator is fetched in Start, so a
        // call made before Start changes the layer without animating.
        if (state == WallState.Active)
        {
            state = WallState.Inactive;
            wallCollider.layer = inactiveLayer;
            if (animator != null)
            {
                animator.SetBool("Active", false);
            }
        }
    }

    public void ActivateWall()
    {
        if (state == WallState.Inactive)
        {
            state = WallState.Active;
            wallCollider.layer = activeLayer;
            if (animator != null)
            {
                animator.SetBool("Active", true);
            }
        }
    }
}

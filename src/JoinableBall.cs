/*
 * Adds a join lifecycle to a bouncing ball. Two Normal balls that CanJoin accepts both enter
 * Joining, slide to their shared midpoint over joiningTime and then release themselves. A new ball
 * grows from zero scale in BeingCreated before bouncing normally. UpdateAlive dispatches on state
 * each frame, and timer is both the clock for each phase and, in Normal, the age checked against
 * MinTimeAfterCreationToJoin.
 */
using UnityEngine;

public class JoinableBall : BouncingBall
{
    public enum State
    {
        Normal = 0,
        Joining = 1,
        Disappearing = 2,
        BeingCreated = 3,
        Count = 4
    }

    public const float MinTimeAfterCreationToJoin = 0.25f;
    /// <summary>
    /// Centres within 2.2 radii count as touching; a radius of 0.5 gives a join distance of 1.1.
    /// </summary>
    public const float JoiningRadiusFactor = 2.2f;

    private Vector3 joinTargetPos = new Vector3(0, 0, 0);

    public float joiningTime = 0.25f;
    public InterpolationType joinInterpType;

    public InterpolationType creationInterpType = InterpolationType.BackOut;

    public State CurrState
    { get { return state; } }
    
    private State state = State.Normal;
    private float timer = 0;

    private TimedVector3Interpolator
        joinPosInterpolator = new TimedVector3Interpolator(),
        creationScaleInterpolator;

    protected override void Init()
    {
        if (initialized)
        {
            return;
        }

        base.Init();

        // These replace the field-initialized interpolator, so the inspector's interpolation types
        // are used.
        joinPosInterpolator = new TimedVector3Interpolator(joinInterpType);
        creationScaleInterpolator = new TimedVector3Interpolator(creationInterpType);
    }

    public override void Reset()
    {
        base.Reset();

        state = State.Normal;
        timer = 0;

        // Only a nonzero defaultScale is restored, so an unset value never collapses the ball to
        // zero size.
        if (defaultScale.sqrMagnitude > Mathf.Epsilon)
        {
            transform.localScale = defaultScale;
        }
    }

    protected override void UpdateAlive(float dt)
    {
        switch (state)
        {
            case State.Normal:
                UpdateNormal(dt);
                break;
            case State.Joining:
                UpdateJoining(dt);
                break;
            case State.Disappearing:
                UpdateDisappearing(dt);
                break;
            case State.BeingCreated:
                UpdateBeingCreated(dt);
                break;
            default:
                DebugUtils.Assert(false, "Unknown state: " + state);
                break;
        }
    }

    protected void UpdateNormal(float dt)
    {
        // Time spent in Normal is the age CanJoin checks, so a fresh ball cannot join for 0.25
        // seconds.
        timer += dt;

        base.UpdateMovement(dt);
        base.UpdateVisuals(dt);
    }

    protected void UpdateJoining(float dt)
    {
        timer += dt;

        transform.position = joinPosInterpolator.Update(dt);

        if (timer >= joiningTime)
        {
            state = State.Disappearing;
            timer = 0;
        }
    }

    protected void UpdateDisappearing(float dt)
    {
        // This state lasts a single tick, and it resets state and timer so the instance starts in
        // Normal the next time it updates.
        Release();
        TriggerBallDestroyedEvent();
        state = State.Normal;
        timer = 0;
    }

    protected void UpdateBeingCreated(float dt)
    {
        timer += dt;

        transform.localScale = creationScaleInterpolator.Update(dt);

        // Growth also uses joiningTime, so creation and joining take equally long; afterwards the
        // ball heads left or right at random with zero vertical speed.
        if(timer >= joiningTime)
        {
            state = State.Normal;
            timer = 0;
            transform.localScale = defaultScale;
            float xDir = Random.value >= 0.5f ? 1f : -1;
            vel = new Vector2(xDir * horiztonalSpeed, 0);
        }
    }

    public static bool CanJoin(JoinableBall a, JoinableBall b)
    {
        bool canJoin = false;
        if (a.state == State.Normal && b.state == State.Normal
            && a.timer >= MinTimeAfterCreationToJoin
            && b.timer >= MinTimeAfterCreationToJoin
            && a.size == b.size
            && a.size != 0)
        {
            Vector3 aPos = a.transform.position;
            Vector3 bPos = b.transform.position;
            if (BackgroundController.OnSamePlane(aPos, bPos))
            {
                float dist = JoiningRadiusFactor * a.radius;
                float distSqr = dist * dist;
                // Comparing squared distances avoids a square root.
                canJoin = (aPos - bPos).sqrMagnitude <= distSqr;
            }
        }

        return canJoin;
    }

    public void StartJoining(JoinableBall other)
    {
        // This guard stops the mutual call below from recursing, because this ball is already
        // Joining when the other calls back.
        if (state != State.Normal)
        {
            return;
        }
        state = State.Joining;
        timer = 0;

        Vector3 pos = transform.position;
        // Both balls compute the same midpoint, so they meet there.
        joinTargetPos = 0.5f * (pos + other.transform.position);
        joinPosInterpolator.Init(pos, joinTargetPos, joiningTime);
        
        vel.y = 0;
        
        // A zero-dt visual update redraws the mesh at zero vertical speed without advancing the
        // squash timer.
        UpdateVisuals(0);

        if (other.state == State.Normal)
        {
            other.StartJoining(this);
        }
    }

    public void StartCreatingBall(JoinableBall a, JoinableBall b)
    {
        // Init runs when defaultScale is still zero, because the growth interpolator below targets
        // defaultScale.
        if(defaultScale.sqrMagnitude < Mathf.Epsilon)
        {
            Init();
        }

        // The new ball's floor and depth are set midway between those of the two joining balls.
        bounceFloor = 0.5f * (a.bounceFloor + b.bounceFloor);
        z = 0.5f * (a.z + b.z);

        Renderer rend = GetComponent<Renderer>();
        Renderer arend = a.GetComponent<Renderer>();
        if (rend != null && arend != null)
        {
            rend.sortingLayerID = arend.sortingLayerID;
        }

        state = State.BeingCreated;
        timer = 0;
        transform.localScale = new Vector3(0, 0, 0);
        creationScaleInterpolator.Init(new Vector3(0, 0, 0), defaultScale, joiningTime);
    }
}

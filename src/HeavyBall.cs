/*
 * Gives the bouncing ball its own movement step, with stronger gravity, a constant-speed climb
 * after each bounce and no narrower confirming casts. The step otherwise follows the inherited
 * one: horizontal then vertical casts, stuck counting and the bounds check. Visuals are left to
 * the inherited code.
 */
using UnityEngine;

public class HeavyBall : BouncingBall
{
    /// <summary>
    /// The ball's upward speed is held at this value while it is below bounceHeight above
    /// bounceFloor.
    /// </summary>
    public float constSpeedUntilTargetHeight = 20f;
    public float gravityMultiplier = 2f;

    protected override void UpdateMovement(float dt)
    {
        if (dt == 0)
        {
            return;
        }

        bool stuck = false;

        Vector2 pos = transform.position;
        float dist = Mathf.Abs(vel.x * dt);
        Vector2 dir = new Vector2(Mathf.Sign(vel.x), 0);
        float minZ = transform.position.z - 25f;
        float maxZ = minZ + 50f;

        Vector2 origin = pos + 0.025f * dist * dir;

        // Here the horizontal cast also covers only 97.5% of the step, so the origin offset plus
        // the cast length equal the full step.
        dist *= 0.975f;

        // Any hit counts here; there is no second, narrower cast.
        int hit = Physics2D.CircleCastNonAlloc(origin, radius, dir, hits, dist, colMask, minZ, maxZ);

        if (hit > 0)
        {
            LogicPlayer hittedPlayer = hits[0].collider.GetComponent<LogicPlayer>();
            if (hittedPlayer != null)
            {
                hittedPlayer.OnHitByBall(this);
            }

            if (hits[0].distance > Mathf.Epsilon)
            {
                float toMove = 0.9f * hits[0].distance;
                pos += toMove * dir;
                float newDist = dist - toMove;
                hit = Physics2D.CircleCastNonAlloc(pos - newDist * dir, radius, dir, hits, 0, colMask, minZ, maxZ);
                if (hit == 0)
                {
                    pos -= newDist * dir;
                }
            }
            else
            {
                pos = FindSafePosition(pos, hits, hit);
                stuck = true;
            }

            vel.x = -vel.x;
        }
        else
        {
            pos += dist * dir;
        }

        LevelManager lm = ObjectTracker.GetObject<LevelManager>();

        // Gravity is doubled by default; e.g. level gravity -10 becomes -20, which also feeds the
        // bounce speed below.
        float gravity = lm.gravity * gravityMultiplier;

        // While the ball rises below the target height, its speed is pinned to
        // constSpeedUntilTargetHeight, giving a steady climb; gravity takes over once it passes
        // that height or starts falling.
        if (pos.y < (bounceHeight + bounceFloor)
            && vel.y > 0)
        {
            vel.y = constSpeedUntilTargetHeight;
        }
        else
        {
            vel.y += gravity * dt;
        }
        dir = new Vector2(0, Mathf.Sign(vel.y));

        dist = Mathf.Abs(vel.y * dt);

        pos += dist * 0.025f * dir;
        dist *= 0.975f;

        hit = Physics2D.CircleCastNonAlloc(pos, radius, dir, hits, dist, colMask, minZ, maxZ);

        if (hit > 0)
        {
            LogicPlayer hittedPlayer = hits[0].collider.GetComponent<LogicPlayer>();
            if (hittedPlayer != null)
            {
                hittedPlayer.OnHitByBall(this);
            }

            if (hits[0].distance > Mathf.Epsilon)
            {
                float toMove = hits[0].distance;
                
                float lengthAdjust = Mathf.Max(toMove * (1f - 0.9f), MinExtraSafeDist);
                toMove -= lengthAdjust;

                pos += toMove * dir;
            }
            else
            {
                pos = FindSafePosition(pos, hits, hit);
                stuck = true;
            }

            if (vel.y < 0f)
            {
                float height = Mathf.Max(bounceHeight - (pos.y - bounceFloor), 0);
                // The launch speed computed here sets the squash timing. When it is positive, the
                // next step's check replaces it with the pinned climb speed while the ball is
                // still below the target.
                float newVelY = Mathf.Sqrt(Mathf.Abs(2 * height * gravity));
                vel.y = Mathf.Max(newVelY, minBounceSpeed);

                float speedRatio = Mathf.Clamp01(vel.y / speedForMaxScale);
                timeSinceBounce = (1f - speedRatio) * maxTimeBounceAnim;

                CheckCameraShake();

                Vector2 hitPos = hits[0].point;
                Surface surface = hits[0].collider.GetComponent<Surface>();
                CheckBounceParticles(hitPos, surface);
            }
            else
            {
                vel.y = -vel.y;
            }
        }
        else
        {
            pos += dist * dir;
        }
        
        transform.position = new Vector3(pos.x, pos.y, z);

        // The stuck rule is the inherited one: numSafePosCallsToBeStuck relocations in a row.
        ticksStuckConsecutive = stuck ? ticksStuckConsecutive + 1 : 0;
        isStuck = ticksStuckConsecutive >= numSafePosCallsToBeStuck;

        if (lm == null)
        {
            lm = ObjectTracker.GetObject<LevelManager>();
        }
        Vector2 boundsMin = lm.boundsMin;
        Vector2 boundsMax = lm.boundsMax;
        if (pos.x < boundsMin.x || pos.x > boundsMax.x || pos.y < boundsMin.y
                || pos.y > boundsMax.y)
        {
            DestroyObj();
        }
    }
}

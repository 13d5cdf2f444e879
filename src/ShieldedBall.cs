/*
 * Bouncing ball that carries a shield object and absorbs hook hits while the shield is up. A plain
 * hook only adds upward speed. An electrified hook removes the shield and then either stops there
 * or falls through to the base hit handling, depending on destroyOnlyShieldWithElectrifiedHook.
 * Init and Reset both turn the shield back on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShieldedBall : BouncingBall
{
    public GameObject shield;
    public float extraSpeedWhenHit;
    public float shieldRestorePeriod = 10.0f;
    public bool destroyOnlyShieldWithElectrifiedHook = true;
    public float maxSpeedYWhenHit = 15.0f; //the extra velocity only applies if the balls speed is below this value, otherwise the balls max speed will be clampped

    private bool shieldOn = true;

    public bool ShieldOn
    {
        get { return shieldOn; }
    }

    protected override void Init()
    {
        if (initialized)
            return;
        base.Init();
        shieldOn = true;
        if (shield != null)
            shield.SetActive(true);
    }

    public override void Reset()
    {
        base.Reset();
        shieldOn = true;
        if (shield != null)
            shield.SetActive(true);
    }

    public override bool HitHook(Hook hook)
    {
        if (!shieldOn)
            return base.HitHook(hook);

        if (hook != null && hook.electrified)
        {
            RemoveShield();
            if (!destroyOnlyShieldWithElectrifiedHook)
                return base.HitHook(hook);
        }
        else
        {
            // The cap is never lower than the current speed. With vel.y 10, extra 8 and cap 15,
            // the result is min(18, 15) = 15. With vel.y already 20, it stays 20 and is not
            // slowed.
            float maxSpeedY = Mathf.Max(vel.y, maxSpeedYWhenHit);
            vel.y = Mathf.Min(vel.y + extraSpeedWhenHit, maxSpeedY);
        }
        // base.HitHook is skipped here, so the shield absorbs the hit.
        return true;
    }

    void RemoveShield()
    {
        shieldOn = false;
        shield.SetActive(false);
    }
}

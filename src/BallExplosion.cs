/*
 * Calls Release once the first Animator layer's state finishes or loops, and Reset replays the
 * explosion state so the object can be used again.
 */
using UnityEngine;

public class BallExplosion : PooledObject
{
    Animator animator;
    float lastTime;

    public BallExplosion()
    {

    }

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void LateUpdate()
    {
        var info = animator.GetCurrentAnimatorStateInfo(0);

        var t = info.normalizedTime;
        // A value below last frame's means the state wrapped around, for example 0.95 followed by
        // 0.05.
        if (t >= 1 || t < lastTime)
        {
            this.Release();
        }

        lastTime = t;
    }

    public override void Reset()
    {
        if (animator != null)
        {
            animator.Play("YellowBallExplosion");
        }

        lastTime = 0;
    }
}

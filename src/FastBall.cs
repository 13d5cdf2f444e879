/*
 * Switches the renderer's material after each inherited update: rightMat while horizontal velocity
 * is zero or positive, leftMat otherwise, assigning only when the current material differs.
 */
using UnityEngine;

public class FastBall : BouncingBall
{
    public Material leftMat, rightMat;

    public bool GoingRight
    {
        get { return vel.x >= 0; }
    }

    protected override void DoUpdate(float dt)
    {
        base.DoUpdate(dt);
        UpdateLookingDir();
    }

    protected void UpdateLookingDir()
    {
        Material mat = meshRenderer.material;
        bool goingRight = GoingRight;

        if (goingRight && mat != rightMat)
        {
            meshRenderer.material = rightMat;
        }
        else if(!goingRight && mat != leftMat)
        {
            meshRenderer.material = leftMat;
        }
    }
}

/*
 * Moves a ball through the 2D physics world and draws it as a procedural 16-vertex mesh that
 * stretches with speed and squashes on bounces. Init adds any missing MeshFilter and MeshRenderer
 * before CreateMesh builds the grid and its precomputed squashed copy. Each UpdateMovement
 * resolves horizontal motion and then vertical motion with circle casts, reverses velocity on
 * contact and relaunches floor bounces toward a fixed height. UpdateVisuals then scales the rest
 * pose from vertical speed. While timeSinceBounce, which each bounce resets, is below
 * maxTimeBounceAnim, it also blends toward the squashed copy.
 */
#define DEBUG

using UnityEngine;

public class BouncingBall : Ball
{
    public Material ballMat;

    public bool updateBouncingVerts = false;

    protected MeshRenderer meshRenderer;
    protected MeshFilter meshFilter;
    protected Mesh mesh;
    protected Camera gameCam;

    /// <summary>
    /// A bounce sets this below maxTimeBounceAnim; at or above that limit no squash is drawn.
    /// </summary>
    protected float timeSinceBounce = 1f;

    /// <summary>
    /// Stretches of the inner vertex rows above scale 1 are multiplied by this, and shrinks below 1
    /// are divided by it.
    /// </summary>
    public float innerScaleFactor = 2f;
    public float maxTimeBounceAnim = 0.1f;
    public float bounceYScale = 0.6f;
    public float bounceMaxXScale = 1.2f;
    public float bounceMinXScale = 1f;
    public float bounceDeformationQuadFactor = 0.5f;
    public const float VisualsSafetyMarginFactor = 1.25f;
    public int numSafePosCallsToBeStuck = 3;

    protected int ticksStuckConsecutive = 0;

    /// <summary>
    /// These are the rest grid, its squashed form, and the per-frame result written to the mesh;
    /// all three share CreateMesh's 16-vertex indexing.
    /// </summary>
    protected Vector3[] defVerts, bouncingVerts, verts;
    protected Vector2[] uvs;
    protected int[] indices;

    protected override void Init()
    {
        if (initialized)
        {
            return;
        }

        base.Init();

        timeSinceBounce = maxTimeBounceAnim;

        meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
        {
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        // CreateMesh assigns to both components, so it must follow the lookups above.
        CreateMesh();
    }

    protected override void UpdateMovement(float dt)
    {
        // A zero step skips all casts and leaves the stuck counter unchanged.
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

        int hit = 0;
        if (Mathf.Abs(vel.x) > Mathf.Epsilon)
        {
            hit = Physics2D.CircleCastNonAlloc(origin, radius, dir, hits, dist, colMask, minZ, maxZ);
        }

        // This value survives only when the first cast finds nothing, and it is then false; any
        // hit is re-checked by the narrower cast, whose result replaces it.
        bool hitWithX = hit > 1;
        if (hit > 0)
        {
            float newRadius = radius - HorizMovementRadiusDec;
            hit = Physics2D.CircleCastNonAlloc(origin, newRadius, dir, hits,
                    dist, colMask, minZ, maxZ);
            hitWithX = hit > 0;
        }
        if (hitWithX)
        {
            LogicPlayer hittedPlayer = hits[0].collider.GetComponent<LogicPlayer>();
            if (hittedPlayer != null)
            {
                hittedPlayer.OnHitByBall(this);
            }

            if (hits[0].distance > Mathf.Epsilon)
            {
                // The ball advances 90% of the gap, then spends the unused part of the step in
                // reverse if a zero-length cast finds room; e.g. dist 1 and a gap of 0.5 give
                // toMove 0.45 and newDist 0.55.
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
                // A zero gap means the ball already overlaps a collider, so it is relocated and
                // the tick counts toward isStuck.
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
        float gravity = lm.gravity;

        vel.y += gravity * dt;
        dir = new Vector2(0, Mathf.Sign(vel.y));

        dist = Mathf.Abs(vel.y * dt);

        // The origin moves 2.5% ahead and the cast covers the other 97.5%, so together they span
        // the whole step.
        pos += dist * 0.025f * dir;
        dist *= 0.975f;

        hit = Physics2D.CircleCastNonAlloc(pos, radius, dir, hits, dist, colMask, minZ, maxZ);

        bool hitWithY = hit > 0;
        if (hitWithY)
        {
            const float lengthAdjust = 0.07f;
            float newRadius = radius - lengthAdjust;
            // This narrower confirming cast starts from the same point as the Y cast.
            hit = Physics2D.CircleCastNonAlloc(pos, newRadius, dir,
                hits, dist, colMask, minZ, maxZ);
            hitWithY = hit > 0;
        }
        if (hitWithY)
        {
            LogicPlayer hittedPlayer = hits[0].collider.GetComponent<LogicPlayer>();
            if (hittedPlayer != null)
            {
                hittedPlayer.OnHitByBall(this);
            }

            if (hits[0].distance > Mathf.Epsilon)
            {
                float toMove = hits[0].distance;
                
                // The ball stops short by 10% of the gap or by MinExtraSafeDist, whichever is
                // larger; a 0.5 gap moves it 0.45.
                float lengthAdjust = Mathf.Max(toMove * (1f - 0.9f), MinExtraSafeDist);
                toMove -= lengthAdjust;

                pos += toMove * dir;
            }
            else
            {
                pos = FindSafePosition(pos, hits, hit);
                stuck = true;
            }

            // Extra push away from a moving platform by one frame of its vertical travel plus
            // MinExtraSafeDist, so the ball is not caught by it next frame.
            for (int i = 0; i < hit; ++i)
            {
                MovingPlatform mp = hits[i].collider.GetComponentInChildren<MovingPlatform>();
                if (mp != null)
                {
                    // The push is upward when the ball is above the platform's pivot and downward
                    // otherwise; platform vel.y 3 at dt 0.02 adds 0.06 plus MinExtraSafeDist.
                    float sign = Mathf.Sign(pos.y - mp.transform.position.y);
                    pos.y += (Mathf.Abs(mp.Velocity.y * dt) + MinExtraSafeDist) * sign;
                }
            }

            if (vel.y < 0f)
            {
                // v = sqrt(2*h*|g|) reaches bounceHeight above bounceFloor: bounceHeight 4, floor
                // 0, pos.y 0.5 and gravity -20 give h 3.5 and about 11.8. Above the target h is 0,
                // and minBounceSpeed applies.
                float height = Mathf.Max(bounceHeight - (pos.y - bounceFloor), 0);
                float newVelY = Mathf.Sqrt(Mathf.Abs(2 * height * gravity));
                vel.y = Mathf.Max(newVelY, minBounceSpeed);

                float speedRatio = Mathf.Clamp01(vel.y / speedForMaxScale);
                // Faster bounces start deeper in the squash: speedRatio 1 gives 0 (full squash),
                // and 0.6 with maxTimeBounceAnim 0.1 gives 0.04.
                timeSinceBounce = (1f - speedRatio) * maxTimeBounceAnim;

                CheckCameraShake();

                Vector2 hitPos = hits[0].point;
                Surface surface = hits[0].collider.GetComponent<Surface>();
                CheckBounceParticles(hitPos, surface);
            }
            else
            {
                // A hit while rising only reverses vertical speed, with no particles or shake.
                vel.y = -vel.y;
            }
        }
        else
        {
            pos += dist * dir;
        }
        
        transform.position = new Vector3(pos.x, pos.y, z);

        // Any tick without a relocation resets the run, so isStuck needs numSafePosCallsToBeStuck
        // relocations in a row.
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

    protected override void UpdateVisuals(float dt)
    {
        float velY = Mathf.Abs(vel.y);

        float scaleFactor = GetScaleFactor(velY);
        float scale = Mathf.Lerp(minScale, maxScale, scaleFactor);

        // With innerScaleFactor 2, scale 1.1 becomes 1.2 and 0.9 becomes 0.95.
        float horScale = scale >= 1f ?
            1f + innerScaleFactor * (scale - 1f) : 1f + (1f / innerScaleFactor) * (scale - 1f);

        for (int i = 0; i < 4; ++i)
        {
            // Rows 1 and 2 are the inner rows at y = -1/3 and 1/3; only y is scaled.
            float vertScale = i == 1 || i == 2 ? horScale : scale;
            for (int j = 0; j < 4; ++j)
            {
                int vertIndex = i * 4 + j;
                Vector3 vert = defVerts[vertIndex];
                vert.y *= vertScale;
                verts[vertIndex] = vert;
            }
        }

        if (timeSinceBounce < maxTimeBounceAnim)
        {
            // Rebuilding the squashed copy each frame in the editor makes squash parameter changes
            // show live.
            if (Application.isEditor && updateBouncingVerts)
            {
                for (int i = 0; i < verts.Length; ++i)
                {
                    bouncingVerts[i] = CalculateBouncingVert(defVerts[i]);
                }
            }

            // A factor of 0 right after a bounce gives the fully squashed shape, and 1 gives the
            // plain scaled shape.
            float bouncingFactor = timeSinceBounce / maxTimeBounceAnim;
            
            for (int i = 0; i < verts.Length; ++i)
            {
                verts[i] = Vector3.Lerp(bouncingVerts[i], verts[i], bouncingFactor);
            }
            timeSinceBounce += dt;
        }

        mesh.vertices = verts;
    }

    protected virtual void CreateMesh()
    {
        mesh = new Mesh();
        mesh.name = "BouncingBallMesh";

        verts = new Vector3[16];
        uvs = new Vector2[16];
        indices = new int[54];

        for (int i = 0; i < 4; ++i)
        {
            // Coordinates step through -1, -1/3, 1/3 and 1; the index is 4*row + column, and UVs
            // map -1..1 onto 0..1.
            float y = -1f + 2*(i/3f);
            for (int j = 0; j < 4; ++j)
            {
                int idx = 4*i + j;
                float x = -1f + 2 * (j / 3f);
                verts[idx] = new Vector3(x, y, 0);
                uvs[idx] = new Vector2(0.5f * (x + 1f), 0.5f * (y + 1f));
            }
        }

        for (int i = 0; i < 3; ++i)
        {
            for (int j = 0; j < 3; ++j)
            {
                // There are nine cells with two triangles each, 54 indices in all; cell (0,0) uses
                // vertices 0,4,1 and 4,5,1.
                int idx = 6 * (3*i + j);
                indices[idx] = 4 * i + j;
                indices[idx + 1] = 4 * (i + 1) + j;
                indices[idx + 2] = 4 * i + j + 1;
                indices[idx + 3] = 4 * (i + 1) + j;
                indices[idx + 4] = 4 * (i + 1) + j + 1;
                indices[idx + 5] = 4 * i + j + 1;
            }
        }

        defVerts = new Vector3[verts.Length];
        bouncingVerts = new Vector3[verts.Length];

        for (int i = 0; i < verts.Length; ++i)
        {
            defVerts[i] = verts[i];
            bouncingVerts[i] = CalculateBouncingVert(defVerts[i]);
        }

        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.triangles = indices;

        meshFilter.mesh = mesh;
        meshRenderer.material = ballMat;

        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    protected virtual bool IsVisible()
    {
        if (gameCam == null)
        {
            GameManager gm = ObjectTracker.GetObject<GameManager>();
            gameCam = gm.GameCam.Cam;
        }

        Vector3 camPos = gameCam.transform.position;
        Vector3 pos = transform.position;
        float angleRad = Mathf.Deg2Rad * gameCam.fieldOfView;
        float camDepth = pos.z - camPos.z;
        // This is half the view height at the ball's depth, taken from the vertical field of view:
        // depth 10 at 60 degrees gives about 5.77, and a 16:9 aspect gives about 10.26 before
        // radius and margin are added.
        float camHeight = camDepth * Mathf.Tan(0.5f * angleRad);
        float camWidth = gameCam.aspect * camHeight;

        // add a safety margin for visuals
        camWidth += radius;
        camWidth *= VisualsSafetyMarginFactor;

        // Only horizontal distance counts, so a ball above or below the view still passes.
        float distFromCam = Mathf.Abs(pos.x - camPos.x);
        return distFromCam < camWidth;
    }

    protected float GetScaleFactor(float velY)
    {
        // The ratio is squared: half of speedForMaxScale gives 0.25.
        float scaleFactor = Mathf.Clamp01(velY / speedForMaxScale);

        scaleFactor = scaleFactor * scaleFactor;

        return scaleFactor;
    }

    protected virtual Vector3 CalculateBouncingVert(Vector3 v)
    {
        // The bottom row stays at -1 and the top drops to 2*bounceYScale - 1, while width goes
        // from bounceMaxXScale at the bottom to bounceMinXScale at the top. With the defaults, y
        // 1/3 gives bFactor about 0.56, y about -0.33 and x scale about 1.09.
        float yFactor = (v.y + 1f) * 0.5f;
        float bFactor = bounceDeformationQuadFactor * yFactor * yFactor
            + (1f - bounceDeformationQuadFactor) * yFactor;

        float newY = 2f * bounceYScale * bFactor - 1f;

        float newXScale = Mathf.Lerp(bounceMaxXScale, bounceMinXScale, bFactor);
        float newX = v.x * newXScale;

        return new Vector3(newX, newY, 0);
    }
}

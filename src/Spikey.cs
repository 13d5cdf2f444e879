/*
 * Touch-reactive object that squashes when something touches it and springs back once contact
 * stops, while its eye hops between preset poses. Init builds a small quad mesh and precomputes a
 * squashed copy of every vertex. DoUpdate runs a Normal, Pushing, Compressed, Poping cycle that
 * blends the mesh between the rest and squashed vertex sets through one shared interpolator.
 * Physics contact and character contact both go through SpikeyTouched, which resets the no-touch
 * timer and starts pushing only from Normal. The eye runs its own Idle/Moving cycle on every
 * update, independent of the squash state.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Spikey : TouchInteractiveObject 
{
    /// <summary>
    /// Count only marks the number of states; DoUpdate treats it as unknown and asserts.
    /// </summary>
    public enum State
    {
        Normal = 0,
        Pushing,
        Compressed,
        Poping,
        
        Count,
    }

    public enum EyeState
    {
        Idle = 0,
        Moving,

        Count,
    }

    //will be added in this order every time the eye changes position
    protected readonly int[] eyeIncs = new int[] { 
        13,
        17,
        19,
        29,
        37};

    public Transform eyeRoot;
    public Renderer eye;
    public Material spikeyMat;
    
    public float pushAnimDuration = 0.1f;
    public float bounceYScale = 0.7f;
    public float bounceMaxXScale = 1.25f;
    public float bounceMinXScale = 1f;
    public float bounceDeformationQuadFactor = 0.5f;
    public InterpolationType interpType = InterpolationType.BackOut;

    /// <summary>
    /// While contact lasts, OnCollisionStay2D re-touches on every physics step, so this gap counts
    /// only from the last contact.
    /// </summary>
    public float timeWithNoTouchToPop = 0.10f;
    public Vector3 eyePushOffset = new Vector3(0, -0.1f, 0);

    public float minTimeToMoveEye = 0.25f;
    public float maxTimeToMoveEye = 0.75f;
    /// <summary>
    /// Must be non-empty, since Init indexes it and UpdateEye takes a modulo by its length.
    /// </summary>
    public Transform[] eyePositions = new Transform[6];
    public float timeMovingEye = 0.10f;
    public InterpolationType eyeMovInterpType = InterpolationType.Quadratic2;

    public bool updateBouncingVerts = false;

    protected State state = State.Normal;
    protected float timeSinceLastTouch;
    protected float timer;
    protected TimedFloatInterpolator animInterpolator;
    protected EyeState eyeState = EyeState.Idle;
    protected float eyeTimer;
    protected float timeToMoveEye = 0.5f;
    protected int currentEyePosition;
    protected TimedVector3Interpolator eyePosInterpolator;
    /// <summary>
    /// Index into eyeIncs of the step in use; numEyePosChanges counts the moves made with it.
    /// </summary>
    protected int currentEyePosInc;
    protected int numEyePosChanges;
    protected Vector3 defaultEyeCenter;

    protected MeshRenderer meshRenderer;
    protected MeshFilter meshFilter;
    protected Mesh mesh;
    protected Vector3[] defVerts;
    protected Vector3[] bouncingVerts;
    protected Vector3[] verts;
    protected Vector2[] uvs;
    protected int[] indices;

    protected override void Init()
    {
        if (initialized)
            return;
        
        timer = 0;
        animInterpolator = new TimedFloatInterpolator(interpType);
        eyePosInterpolator = new TimedVector3Interpolator(eyeMovInterpType);
        eyeState = EyeState.Idle;
        eyeTimer = 0;
        // Rest position of the eye root, captured before any push; push offsets are added to it.
        defaultEyeCenter = eyeRoot.localPosition;
        timeToMoveEye = Random.Range(minTimeToMoveEye, maxTimeToMoveEye);
        // The integer Random.Range excludes its max, so this is always a valid index.
        currentEyePosition = Random.Range(0, eyePositions.Length);
        eye.transform.localPosition = eyePositions[currentEyePosition].localPosition;
        eye.transform.localRotation = eyePositions[currentEyePosition].localRotation;
        eye.transform.localScale = eyePositions[currentEyePosition].localScale;

        meshFilter = GetComponent<MeshFilter>();
        if(meshFilter == null)
            meshFilter = gameObject.AddComponent<MeshFilter>();

        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer == null)
            meshRenderer = gameObject.AddComponent<MeshRenderer>();

        CreateMesh();
    }

    protected override void DoUpdate(float dt)
    {        
        switch (state)
        {
            case State.Normal:
                UpdateNormal(dt);
                break;
            case State.Compressed:
                UpdateCompressed(dt);
                break;
            case State.Pushing:
                UpdatePushing(dt);
                break;
            case State.Poping:
                UpdatePoping(dt);
                break;
            default:
                DebugUtils.Assert(false, "Unknown state: " + state);
                break;
        }
        // The eye updates after the squash state on every frame, whatever that state is.
        UpdateEye(dt);
    }

    void OnCollisionStay2D(Collision2D col)
    {
        SpikeyTouched(col.collider.transform);
    }

    public override void CharacterTouching(CharacterController2D charController)
    {
        SpikeyTouched(charController.transform);
    }

    /// <summary>
    /// Builds a 4x4 vertex grid spanning -1..1 in x and y: 16 vertices, 9 quads, 18 triangles, 54
    /// indices.
    /// </summary>
    protected virtual void CreateMesh()
    {
        mesh = new Mesh();
        mesh.name = "BouncingBallMesh";
        int numVert = 4;
        verts = new Vector3[numVert * numVert];
        uvs = new Vector2[numVert * numVert];
        indices = new int[6 * (numVert - 1) * (numVert - 1)];

        int vInd = 0;
        Vector2 v = new Vector2(-1, -1);
        for (int i = 0; i < numVert; i++)
        {
            // Row i sits at y = -1, -1/3, 1/3, 1 for i = 0..3, so y grows with the row.
            v.y = -1 + 2 * (i / ((float)numVert - 1));
            for (int j = 0; j < numVert; j++)
            {
                vInd = numVert * i + j;
                v.x = -1 + 2 * (j / ((float)numVert - 1));
                verts[vInd] = new Vector3(v.x, v.y, 0);
                uvs[vInd] = new Vector2(0.5f * (v.x + 1), 0.5f * (v.y + 1));
            }
        }      
        for (int i = 0; i < numVert - 1; i++)
        {
            for (int j = 0; j < numVert - 1; j++)
            {
                // Each cell has six index slots; cell (i, j) starts at 6*(3i + j), e.g. cell (1,
                // 2) starts at 30.
                int iInd = 6 * ( (numVert - 1) * i + j);

                // Two triangles per cell: bottom-left, top-left, bottom-right, then top-left,
                // top-right, bottom-right.
                indices[iInd] = numVert * i + j;
                indices[iInd + 1] = numVert * (i + 1) + j;
                indices[iInd + 2] = numVert * i + j + 1;                
                indices[iInd + 3] = numVert * (i + 1) + j;
                indices[iInd + 4] = numVert * (i + 1) + j + 1;
                indices[iInd + 5] = numVert * i + j + 1;
            }
        }

        // defVerts holds the rest shape and bouncingVerts the fully squashed one; later only verts
        // is rewritten, as a blend of the two.
        defVerts = new Vector3[verts.Length];
        bouncingVerts = new Vector3[verts.Length];
        for (int i = 0; i < verts.Length; i++)
        {
            defVerts[i] = verts[i];
            bouncingVerts[i] = CalculateBouncingVert(defVerts[i]);
        }

        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.triangles = indices;

        meshFilter.mesh = mesh;

        meshRenderer.material = spikeyMat;
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }

    /// <summary>
    /// With the defaults (factor 0.5, yScale 0.7, x scales 1.25 and 1), a bottom vertex (y -1)
    /// gives vuc 0, so y stays -1 and x widens by 1.25. A top vertex (y 1) gives vuc 1, so y drops
    /// to 0.4 and x is unscaled. The base widens while the top sinks.
    /// </summary>
    protected virtual Vector3 CalculateBouncingVert(Vector3 v)
    {
        //transform coords from -1, 1 to 0, 1
        float vu = (v.y + 1) * 0.5f;
        float vuc = bounceDeformationQuadFactor * vu * vu + (1 - bounceDeformationQuadFactor) * vu;
        //transform coords from 0, 1 to -1, 1
        float y = 2 * bounceYScale * vuc - 1;
        float xScale = Mathf.Lerp(bounceMaxXScale, bounceMinXScale, vuc);
        float x = v.x * xScale;
        return new Vector3(x, y, 0);
    }

    protected void SpikeyTouched(Transform other)
    {
        Logger.LogVerbose(LogChannels.GameLogic, "Spikey " + name + " touched by " + other.name);
        // Every touch notifies a LogicPlayer on the touching object, even when the state does not
        // change.
        LogicPlayer lp = other.GetComponent<LogicPlayer>();
        if (lp != null)
        {
            lp.OnTouchedSpikey();
        }
        timeSinceLastTouch = 0;

        // A touch during Pushing, Compressed or Poping only resets the timer; a push that is
        // popping finishes returning to Normal before a later touch can start a new push.
        if (state == State.Normal)
        {
            StartPushing();
        }
    }

    protected virtual void StartPushing()
    {
        state = State.Pushing;
        timer = 0;
        // The interpolator yields the 0-to-1 blend factor, but the end of the animation is decided
        // by timer.
        animInterpolator.Init(0, 1, pushAnimDuration);
    }

    protected virtual void StartPoping()
    {
        state = State.Poping;
        timer = 0;         
        animInterpolator.Init(1, 0, pushAnimDuration);        
    }

    protected virtual void UpdateVertices(float pushingT)
    {
        for (int i = 0; i < verts.Length; i++)
        {
            // A factor of 0 gives the rest shape and 1 the squashed one; at 0.5 the top vertex
            // sits at y 0.7, halfway between 1 and 0.4.
            verts[i] = (1 - pushingT) * defVerts[i] + pushingT * bouncingVerts[i];
        }
        // Reassigning the array is what pushes the changed positions into the mesh.
        mesh.vertices = verts;
    }

    protected virtual void UpdateNormal(float dt)
    {
    }

    protected virtual void UpdateCompressed(float dt)
    {
        timeSinceLastTouch += dt;

        // With the default 0.1 s, contact must be absent for 0.1 s in a row before popping starts.
        if (timeSinceLastTouch >= timeWithNoTouchToPop)
        {
            StartPoping();
        }
    }

    protected virtual void UpdatePushing(float dt)
    {
        timer += dt;
        // On the last frame the shape and eye are snapped to exactly the squashed pose instead of
        // the interpolator's last value.
        if (timer >= pushAnimDuration)
        {
            UpdateVertices(1);
            eyeRoot.localPosition = defaultEyeCenter + eyePushOffset;
            state = State.Compressed;
            timer = 0;
        }
        else
        {
            float pushingT = animInterpolator.Update(dt);
            UpdateVertices(pushingT);
            // The eye root sinks by the same blend factor as the mesh.
            eyeRoot.localPosition = defaultEyeCenter + pushingT * eyePushOffset;
        }
    }

    protected virtual void UpdatePoping(float dt)
    {
        timer += dt;
        // Mirrors the push end: snaps to the rest shape and eye center before returning to Normal.
        if (timer >= pushAnimDuration)
        {
            UpdateVertices(0);
            eyeRoot.localPosition = defaultEyeCenter;
            state = State.Normal;
            timer = 0;
        }
        else
        {
            float pushingT = animInterpolator.Update(dt);
            UpdateVertices(pushingT);
            eyeRoot.localPosition = defaultEyeCenter + pushingT * eyePushOffset;
        }
    }

    /// <summary>
    /// Idle waits a random delay, then picks the next pose. Rotation and scale jump at once, while
    /// position moves over timeMovingEye. Moving then ends on the timer.
    /// </summary>
    protected virtual void UpdateEye(float dt)
    {
        eyeTimer += dt;
        switch (eyeState)
        {
            case EyeState.Idle:
                if (eyeTimer >= timeToMoveEye)
                {
                    // With 6 positions and increment 13, the eye moves from position 2 to (2 + 13)
                    // % 6 = 3.
                    currentEyePosition = (currentEyePosition + eyeIncs[currentEyePosInc]) % eyePositions.Length;
                    eye.transform.localRotation = eyePositions[currentEyePosition].localRotation;
                    eye.transform.localScale = eyePositions[currentEyePosition].localScale;

                    numEyePosChanges++;
                    // After one move per position with the current increment, the next increment
                    // in eyeIncs is used, wrapping around.
                    if (numEyePosChanges == eyePositions.Length)
                    {
                        numEyePosChanges = 0;
                        currentEyePosInc = (currentEyePosInc + 1) % eyeIncs.Length;
                    }

                    eyeState = EyeState.Moving;
                    eyeTimer = 0;
                    // The move starts from the eye's current position and heads to the target
                    // pose's position.
                    eyePosInterpolator.Init(eye.transform.localPosition, eyePositions[currentEyePosition].localPosition, timeMovingEye);
                    timeToMoveEye = Random.Range(minTimeToMoveEye, maxTimeToMoveEye);
                }
                break;
            case EyeState.Moving:
                eye.transform.localPosition = eyePosInterpolator.Update(dt);
                // Moving ends on the timer, leaving the eye at the interpolator's last output
                // rather than snapping it to the target.
                if (eyeTimer >= timeMovingEye)
                {
                    eyeState = EyeState.Idle;
                    eyeTimer = 0;
                }
                break;
        }        
    }
}

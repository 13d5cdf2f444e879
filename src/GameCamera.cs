/*
 * Drives a side-on game camera that follows a player inside level bounds and renders the scene as
 * two depth layers that are blurred and composited. Init must run once before Update or rendering:
 * it builds two child cameras that render the near and far depth ranges into their own textures,
 * while the main camera draws no layers itself. OnRenderImage then blurs whichever layer the
 * player is not in and blends the two layers. Each frame, Update runs the handler for the current
 * state, adds the shake offset and steps the foreground fade. FixCameraOnPos and UnfixCamera
 * switch between following and fixed positions by gliding at camSpeed, and registered points of
 * interest can shift the focus point and the field of view.
 */
#define DEBUG

using UnityEngine;
using System;
using System.Collections.Generic;

public class GameCamera : DebugRenderObj
{
    public enum CameraState
    {
        FollowPlayer,
        GoingToFixedPos,
        Fixed,
        FixedAxis,
        GoingToPlayer,
        Count
    };

    /// <summary>
    /// The integer value is passed to Graphics.Blit as the blur material's pass index, so 0 to 2
    /// select the shader's first three passes.
    /// </summary>
    public enum BlurQuality : int
    {
        Low    = 0,
        Medium = 1,
        High   = 2
    };

    public LevelManager levelMgr;
    /// <summary>
    /// Focus offsets added to the player position, blended by the player's height in the level:
    /// bottomFocusOffset applies at boundsMin.y and topFocusOffset at boundsMax.y.
    /// </summary>
    public Vector2      bottomFocusOffset   = new Vector2(0.0f, 20.0f);
    public Vector2      topFocusOffset      = new Vector2(0.0f, -20.0f);
    public float        maxPlayerLookOffset = 10.0f;
    public float        maxCamSpeed         = 100.0f;
    public float        foregroundHeight    = 60.0f;
    public float        camSpeed            = 25.0f;
    public BlurQuality  blurQuality         = BlurQuality.Medium;
    public float        blurDist            = 2.0f;

    public float              fgAlphaWhenInBg      = 0.4f;
    public float              fgAlphaChangeDuration = 1.0f;
    public float              nearClipWhenInBg     = 75.0f;
    public InterpolationType  fgAlphaInterpType;
    public Material           psVitaOpaqueMat;
    public Material           psVitaAlphaMat;

    /// <summary>
    /// Half-size of the dead zone around the last focus point; while following, the camera only
    /// moves by the amount the target leaves this box.
    /// </summary>
    public Vector2 maxMovementOffset = new Vector2(5.0f, 2.5f);

    public Shader composeShader;
    public Shader blurPlaneShader;

    private bool                 initialized = false;
    private CameraState          state       = CameraState.FollowPlayer;
    /// <summary>
    /// Goal of a fixed-position glide; in FixedAxis and Fixed it also supplies the pinned
    /// coordinate or the whole position.
    /// </summary>
    private Vector2              targetPos   = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Camera position tracked during glides, so each frame steps on from where the previous one
    /// ended rather than from the shaken transform.
    /// </summary>
    private Vector2              movementPos = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Last focus point before bounds clamping; the dead zone and speed limit measure movement from
    /// here.
    /// </summary>
    private Vector2              lastPos     = new Vector2(0.0f, 0.0f);
    private bool                 fixXAxis    = true;
    private bool                 fixYAxis    = true;
    private LogicPlayer          player;
    private Vector2              focusOffset = new Vector2(0.0f, 0.0f);
    private Camera               cam;
    private Camera               bgCamera;
    private Camera               fgOnlyCamera;
    private RenderTexture        fgOnlyRenderTarget;
    private RenderTexture        bgOnlyRenderTarget;
    private HiddenObjRenderManager hiddenObjsRenderMgr;
    private Vector2              minCamBounds;
    private Vector2              maxCamBounds;
    private Vector2              fgCamSize;
    private CameraShakeEffect    camShakeEffect;
    private Material             composeMat;
    private Material             blurPlaneMat;
    private DesaturationEffect   desaturationEffect;
    private TimedFloatInterpolator fgAlphaInterpolator;
    private TimedFloatInterpolator nearClipInterpolator;
    private List<CameraPointOfInterest> pointsOfInterest = new List<CameraPointOfInterest>();

    private float                defaultFoV  = 60.0f;
    private Vector3              shakeOffset = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// Camera depth captured in Init and reapplied on every FocusOnPosition, since only x and y are
    /// ever computed.
    /// </summary>
    private float                z           = -50.0f;
    /// <summary>
    /// Current foreground layer opacity sent to the compose shader as _FgAlpha.
    /// </summary>
    private float                fgAlpha     = 1.0f;
    private bool                 playerInFg  = true;

    private bool                 debugInfoOn = false;
    private DrawHelper           drawHelper;

    public CameraState State      { get { return state; } }
    public Vector2 Pos            { get { return new Vector2(transform.position.x, transform.position.y); } }
    public Camera Cam             { get { return cam; } }
    public Camera BackgroundCamera { get { return bgCamera; } }
    public Camera ForegroundCamera { get { return fgOnlyCamera; } }
    public float DefaultFieldOfView { get { return defaultFoV; } }
    public CameraShakeEffect CamShakeEffect { get { return camShakeEffect; } }
    public Vector3 ShakeOffset      { get { return shakeOffset; } set { shakeOffset = value; } }
    public DesaturationEffect DesaturationFX    { get { return desaturationEffect; } }

    // Use this for initialization
    void Start()
    {
        camShakeEffect          = GetComponent<CameraShakeEffect>();
        fgAlphaInterpolator     = new TimedFloatInterpolator(fgAlphaInterpType);
        // Both interpolators use the same interpolation type from the inspector.
        nearClipInterpolator    = new TimedFloatInterpolator(fgAlphaInterpType);

        desaturationEffect = GetComponent<DesaturationEffect>();

        if(desaturationEffect == null)
        {
            desaturationEffect = gameObject.AddComponent<DesaturationEffect>();
        }

        // The desaturation component starts switched off and gets its shader looked up by name
        // here.
        desaturationEffect.shader = Shader.Find("Hidden/DesaturationShader");

        desaturationEffect.enabled = false;
    }

    void Update()
    {
        float dt = Time.deltaTime;

        switch(state)
        {
            case CameraState.FollowPlayer:      UpdateCameraFollowPlayer(dt);   break;
            case CameraState.GoingToFixedPos:   UpdateGoingToFixedPos(dt);      break;
            case CameraState.GoingToPlayer:     UpdateGoingToPlayer(dt);        break;
            case CameraState.FixedAxis:         UpdateFixedAxis(dt);            break;
            case CameraState.Fixed:             UpdateFixed(dt);                break;
            default:                            DebugUtils.Assert(false, "Unknown camera state: " + state);   break;
        }

        // Each state handler above ends in FocusOnPosition, which overwrites transform.position,
        // so the offset added here lasts one frame and does not build up.
        ApplyCameraShake();
        UpdateForegroundAlpha(dt);

        if(Application.isEditor && Input.GetKeyUp(KeyCode.C))
        {
            debugInfoOn = !debugInfoOn;
        }
    }

    void OnDestroy()
    {
        // The layer targets and materials made in Init go with the camera.
        Destroy(bgOnlyRenderTarget);
        Destroy(fgOnlyRenderTarget);
        Destroy(composeMat);
        Destroy(blurPlaneMat);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Scratch texture matching the source size, depth and format; it holds the blurred layer
        // and is released after the final blit.
        RenderTexture temporaryRenderTexture = RenderTexture.GetTemporary(src.width, src.height, src.depth, src.format);

        blurPlaneMat.SetFloat("_BlurDist", blurDist);

        // The layer the player is not in gets blurred: with the player in front, the background
        // texture is blurred; with the player behind, the foreground texture is blurred and the
        // sharp background is used.
        if(!BackgroundController.IsBackground(player.transform))
        {
            Graphics.Blit(bgOnlyRenderTarget, temporaryRenderTexture, blurPlaneMat, (int)blurQuality);
            composeMat.SetTexture("_FgOnlyTex", fgOnlyRenderTarget);
            composeMat.SetTexture("_BgOnlyTex", temporaryRenderTexture);
        }
        else
        {
            Graphics.Blit(fgOnlyRenderTarget, temporaryRenderTexture, blurPlaneMat, (int)blurQuality);
            composeMat.SetTexture("_FgOnlyTex", temporaryRenderTexture);
            composeMat.SetTexture("_BgOnlyTex", bgOnlyRenderTarget);
        }

        composeMat.SetFloat("_FgAlpha", fgAlpha);

        // The temporary texture is the blit source, and the compose material also reads both
        // layers through its _FgOnlyTex and _BgOnlyTex slots.
        Graphics.Blit(temporaryRenderTexture, dest, composeMat);
        RenderTexture.ReleaseTemporary(temporaryRenderTexture);
    }

    public override void DebugRender()
    {
        if(!debugInfoOn)
        {
            return;
        }

        Vector3 playerPos = player.transform.position;
        float   playerZ   = playerPos.z;

        // Subtracting focusOffset moves the drawn box back toward the player, so it shows the dead
        // zone in player space at the player's depth.
        Vector2 pos = lastPos - focusOffset;

        DrawHelper.DrawLine(new Vector3(pos.x - maxMovementOffset.x, pos.y - maxMovementOffset.y, playerZ),
                            new Vector3(pos.x + maxMovementOffset.x, pos.y - maxMovementOffset.y, playerZ),
                            Color.white);

        DrawHelper.DrawLine(new Vector3(pos.x - maxMovementOffset.x, pos.y + maxMovementOffset.y, playerZ),
                            new Vector3(pos.x + maxMovementOffset.x, pos.y + maxMovementOffset.y, playerZ),
                            Color.white);

        DrawHelper.DrawLine(new Vector3(pos.x - maxMovementOffset.x, pos.y - maxMovementOffset.y, playerZ),
                            new Vector3(pos.x - maxMovementOffset.x, pos.y + maxMovementOffset.y, playerZ),
                            Color.white);

        DrawHelper.DrawLine(new Vector3(pos.x + maxMovementOffset.x, pos.y - maxMovementOffset.y, playerZ),
                            new Vector3(pos.x + maxMovementOffset.x, pos.y + maxMovementOffset.y, playerZ),
                            Color.white);
    }

    public void Init(GameManager gameMgr, LogicPlayer player)
    {
        // Runs only once; later calls do nothing, even with a different player.
        if(!initialized)
        {
            initialized = true;

            // Example: on a 1920x1080 screen with foregroundHeight 60, fgCamSize is about (106.7,
            // 60), so the camera centre is kept about 53.3 units in from the level's left and
            // right edges and 30 units in from its top and bottom.
            float camAspect = (float)Screen.width / (float)Screen.height;

            fgCamSize     = new Vector2(camAspect * foregroundHeight, foregroundHeight);
            minCamBounds  = levelMgr.boundsMin + 0.5f * fgCamSize;
            maxCamBounds  = levelMgr.boundsMax - 0.5f * fgCamSize;
            z             = transform.position.z;
            cam           = GetComponent<Camera>();
            defaultFoV    = cam.fieldOfView;

            // This must come before GetPlayerFocusPosition, which applies the field of view to
            // bgCamera and fgOnlyCamera, and after cam is set, since the child cameras copy from
            // it.
            CreateBackgroundCamera();

            this.player = player;

            Vector2 pos = GetPlayerFocusPosition();

            // Setting lastPos first gives the dead zone and speed limit a starting point at the
            // player.
            lastPos = pos;
            FocusOnPosition(pos);
            
            composeMat     = new Material(composeShader);
            blurPlaneMat   = new Material(blurPlaneShader);

            cam.depthTextureMode = DepthTextureMode.Depth;

            hiddenObjsRenderMgr = GetComponent<HiddenObjRenderManager>(); 

            if(hiddenObjsRenderMgr != null)
            {
                hiddenObjsRenderMgr.enabled = false;
            }
        }
    }

    public void ResetToPlayer()
    {
        // Snaps straight to the player with no glide, leaving the camera in FollowPlayer.
        state = CameraState.FollowPlayer;
        Vector2 pos = GetPlayerFocusPosition();
        FocusOnPosition(pos);
    }

    public void FocusOnPosition(Vector2 pos)
    {
        Vector2 camPos = pos;

        // Clamping keeps the view inside the level, but lastPos below keeps the unclamped point,
        // so the next frame's movement is measured from the wanted focus and not from the wall.
        camPos.x = Mathf.Clamp(camPos.x, minCamBounds.x, maxCamBounds.x);
        camPos.y = Mathf.Clamp(camPos.y, minCamBounds.y, maxCamBounds.y);

        transform.position = new Vector3(camPos.x, camPos.y, z);
        lastPos            = pos;
    }

    public void FixCameraOnPos(Vector2 pos)
    {
        FixCameraOnPos(pos, true, true);
    }

    public void FixCameraOnPos(Vector2 pos, bool fixX, bool fixY)
    {
        // With neither axis fixed the call is ignored and the state stays as it was.
        if(!fixX && !fixY)
        {
            return;
        }

        state       = CameraState.GoingToFixedPos;
        // The glide starts from the camera's current transform position.
        movementPos = Pos;
        targetPos   = pos;
        fixXAxis    = fixX;
        fixYAxis    = fixY;
    }

    public void UnfixCamera()
    {
        // From any fixed or gliding state this begins a glide back; in FollowPlayer nothing
        // changes.
        if(state != CameraState.FollowPlayer)
        {
            state       = CameraState.GoingToPlayer;
            movementPos = Pos;
        }
    }

    private void CreateBackgroundCamera()
    {
        GameObject go    = new GameObject("Background Camera");

        // Children at the local origin with identity rotation move and turn with the main camera.
        go.transform.parent           = transform;
        go.transform.localPosition    = new Vector3(0.0f, 0.0f, 0.0f);
        go.transform.localRotation    = Quaternion.identity;
        go.transform.localScale       = new Vector3(1.0f, 1.0f, 1.0f);

        bgCamera = go.AddComponent<Camera>();
        bgCamera.CopyFrom(cam);

        bgOnlyRenderTarget = new RenderTexture(Screen.width, Screen.height, 24);
        bgOnlyRenderTarget.name = "Background Cam Render Target";

        bgCamera.targetTexture = bgOnlyRenderTarget;

        // Example: with the camera at z = -50, the split lies 80 units from the camera; the
        // background camera starts its near plane there and the foreground camera ends its far
        // plane there.
        float nearClip = -transform.position.z;
        float farClip  = nearClip + 30.0f;

        // A lower depth makes Unity render these cameras before the main one, so both layer
        // textures are filled before OnRenderImage runs.
        bgCamera.depth         = cam.depth - 1;
        bgCamera.nearClipPlane = farClip;
        // A fully transparent clear colour leaves alpha 0 wherever a layer drew nothing, which the
        // compose step can use to blend the layers.
        bgCamera.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        bgCamera.clearFlags = CameraClearFlags.Color;

        go    = new GameObject("Foreground Only Cam");
        
        go.transform.parent           = transform;
        go.transform.localPosition    = new Vector3(0.0f, 0.0f, 0.0f);
        go.transform.localRotation    = Quaternion.identity;
        go.transform.localScale       = new Vector3(1.0f, 1.0f, 1.0f);
        
        fgOnlyCamera = go.AddComponent<Camera>();
        fgOnlyCamera.CopyFrom(cam);

        fgOnlyRenderTarget = new RenderTexture(Screen.width, Screen.height, 24);
        fgOnlyRenderTarget.name = "Foreground Cam Render Target";

        fgOnlyCamera.targetTexture       = fgOnlyRenderTarget;
        fgOnlyCamera.clearFlags          = CameraClearFlags.Color;
        fgOnlyCamera.backgroundColor     = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        fgOnlyCamera.depth               = cam.depth - 4;
        fgOnlyCamera.farClipPlane        = farClip;

        cam.clearFlags      = CameraClearFlags.Color;
        cam.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        // A culling mask of 0 makes the main camera draw no layers, so its image comes only from
        // the composite in OnRenderImage.
        cam.cullingMask     = 0;

        DrawHelper drawHelper = GetComponent<DrawHelper>();

        // Any DrawHelper is moved to the foreground camera by copying its material and arrow size
        // to a new component and destroying the original.
        if(drawHelper != null)
        {
            DrawHelper fgDrawHelper = fgOnlyCamera.gameObject.AddComponent<DrawHelper>();
            fgDrawHelper.debugMat         = drawHelper.debugMat;
            fgDrawHelper.defaultArrowSize = drawHelper.defaultArrowSize;

            Destroy(drawHelper);
        }
    }

    private void UpdateCameraFollowPlayer(float dt)
    {
        Vector2 gotoPos = GetPlayerFocusPosition();

        // The dead zone is applied first, then the speed cap limits how far the camera can move
        // from lastPos this frame.
        ApplyCameraMargins(ref gotoPos);
        LimitCamMovementToVelocity(dt, ref gotoPos);

        FocusOnPosition(gotoPos);
    }

    private void UpdateGoingToFixedPos(float dt)
    {
        Vector2 pos   = movementPos;
        Vector2 delta = targetPos - pos;

        // The unfixed axis gets zero movement, so it holds its starting value for the whole glide.
        if(!fixXAxis)
        {
            delta.x = 0.0f;
        }

        if(!fixYAxis)
        {
            delta.y = 0.0f;
        }

        // Example: camSpeed 25 at dt 0.02 allows 0.5 units a frame; a farther target is approached
        // along the direction to it, and a nearer one is reached exactly, which ends the glide.
        float distTravelled = dt * camSpeed;

        if(delta.sqrMagnitude > distTravelled * distTravelled)
        {
            delta = distTravelled * delta.normalized;
        }
        else
        {
            // Both axes fixed ends in Fixed; only one fixed ends in FixedAxis.
            if(fixXAxis && fixYAxis)
            {
                state = CameraState.Fixed;
            }
            else
            {
                state = CameraState.FixedAxis;
            }
        }

        pos += delta;
        movementPos = pos;
        FocusOnPosition(pos);
    }

    private void UpdateGoingToPlayer(float dt)
    {
        Vector2 pos       = movementPos;
        // The player focus is read again each frame, so the glide chases a moving target and hands
        // over to FollowPlayer once it is within one frame's step.
        Vector2 playerPos = GetPlayerFocusPosition();
        Vector2 delta     = playerPos - pos;
        
        float distTravelled = dt * camSpeed;

        if(delta.sqrMagnitude > distTravelled * distTravelled)
        {
            delta = distTravelled * delta.normalized;
        }
        else
        {
            state = CameraState.FollowPlayer;
        }

        pos += delta;
        movementPos = pos;
        FocusOnPosition(pos);
    }

    public void UpdateFixedAxis(float dt)
    {
        Vector2 playerPos = GetPlayerFocusPosition();

        // Only one axis is fixed in this state, so whichever is not x must be y; the other axis
        // follows the player under the speed cap, with no dead zone.
        if(fixXAxis)
        {
            playerPos.x = targetPos.x;
        }
        else
        {
            playerPos.y = targetPos.y;
        }

        LimitCamMovementToVelocity(dt, ref playerPos);

        FocusOnPosition(playerPos);
    }

    /// <summary>
    /// The position is reapplied every frame because ApplyCameraShake moves the transform each
    /// frame.
    /// </summary>
    public void UpdateFixed(float dt)
    {
        FocusOnPosition(targetPos);
    }

    private Vector2 GetPlayerFocusPosition()
    {
        Vector2 playerPos = new Vector2(0.0f, 0.0f);
        
        if(player != null)
        {
            playerPos = player.Pos;

            // playerT is the player's height as a fraction of the level height; Vector2.Lerp
            // clamps it to 0..1. Example: at mid-height with the default offsets, focusOffset is
            // (0, 0).
            float playerT   = (playerPos.y - levelMgr.boundsMin.y) / (levelMgr.boundsMax.y - levelMgr.boundsMin.y);
            focusOffset     = Vector2.Lerp(bottomFocusOffset, topFocusOffset, playerT);
            Vector2 lookDir = new Vector2(0.0f, 0.0f);

            if(player.CanLookAhead)
            {
                // Looking ahead shifts the focus up to maxPlayerLookOffset along the player's
                // input direction.
                lookDir         = player.Inputs.Direction * maxPlayerLookOffset;
            }

            playerPos += lookDir + focusOffset;
        }

        // Points of interest apply even with no player, starting from the origin; this call also
        // sets the field of view for all three cameras every frame.
        ApplyActivePointsOfInterest(ref playerPos);
        

        return playerPos;
    }

    private void LimitCamMovementToVelocity(float dt, ref Vector2 newPos)
    {
        // Lerp if needed
        float distTravelled    = dt * maxCamSpeed;
        // Example: maxCamSpeed 100 at dt 0.02 allows 2 units; a jump of (6, 8), length 10, is
        // scaled by 0.2 to (1.2, 1.6).
        float distTravelledSqr = distTravelled * distTravelled;

        Vector2 deltaPos  = newPos - lastPos;
        float   deltaDistSqr = deltaPos.sqrMagnitude;

        if(deltaDistSqr > distTravelledSqr)
        {
            float realTravelled = Mathf.Sqrt(deltaDistSqr);
            deltaPos           *= distTravelled / realTravelled;
            newPos              = lastPos + deltaPos;
        }
    }

    private void ApplyCameraMargins(ref Vector2 newPos)
    {
        // Each axis moves only by how far the target goes past the dead zone edge. Example: with
        // maxMovementOffset.x 5, a displacement of 8 becomes 3, -7 becomes -2, and 4 becomes 0.
        Vector2 displ = newPos - lastPos;

        if(displ.x > maxMovementOffset.x)
        {
            displ.x -= maxMovementOffset.x;
        }
        else if(displ.x < -maxMovementOffset.x)
        {
            displ.x += maxMovementOffset.x;
        }
        else
        {
            displ.x = 0.0f;
        }
        
        if(displ.y > maxMovementOffset.y)
        {
            displ.y -= maxMovementOffset.y;
        }
        else if(displ.y < -maxMovementOffset.y)
        {
            displ.y += maxMovementOffset.y;
        }
        else
        {
            displ.y = 0.0f;
        }

        newPos = lastPos + displ;
    }

    public void RegisterPointOfInterest(CameraPointOfInterest point)
    {
        // A point already in the list is not added again, so each point is applied at most once
        // per frame.
        int index = pointsOfInterest.IndexOf(point);

        if(index < 0)
        {
            pointsOfInterest.Add(point);
        }
    }

    public void UnregisterPointOfInterest(CameraPointOfInterest point)
    {
        // Removing a point that was never registered does nothing.
        pointsOfInterest.Remove(point);
    }

    public void ApplyActivePointsOfInterest(ref Vector2 newPos)
    {
        // The field of view starts from the value read in Init each frame, so it goes back to the
        // default once no point changes it.
        float fovApplied = defaultFoV;

        for(int i = 0; i < pointsOfInterest.Count; i++)
        {
            // Points apply in registration order, each seeing the position and field of view left
            // by the points before it.
            pointsOfInterest[i].Apply(ref newPos, ref fovApplied);
        }

        cam.fieldOfView              = fovApplied;
        bgCamera.fieldOfView         = fovApplied;
        fgOnlyCamera.fieldOfView     = fovApplied;
    }

    public void ApplyCameraShake()
    {
        transform.position += shakeOffset;
    }

    private void UpdateForegroundAlpha(float dt)
    {
        bool wasInFg = playerInFg;

        playerInFg = !BackgroundController.IsBackground(player.transform);

        if(wasInFg != playerInFg)
        {
            // A layer change restarts the fade from the current alpha, even if the fade was
            // midway, toward 1 in front or fgAlphaWhenInBg behind.
            float endAlpha = playerInFg ? 1.0f : fgAlphaWhenInBg;

            fgAlphaInterpolator.Init(fgAlpha, endAlpha, fgAlphaChangeDuration);
        }
        else if(fgAlphaInterpolator.Active)
        {
            fgAlpha = fgAlphaInterpolator.Update(dt);
        }
    }
}

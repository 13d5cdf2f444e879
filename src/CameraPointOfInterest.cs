using UnityEngine;

//-----------------------------------------------------------------------------

/// <summary>
/// An attractor in the level which attracts the camera towards it when the player is close to it.
/// </summary>
public class CameraPointOfInterest : MonoBehaviour {
    /// <summary>
    /// Seconds between checks that the player is still inside the collider before the point
    /// unregisters.
    /// </summary>
    public const float timeWithNoPlayerInsideToExit = 0.2f;

    //---------------------------------

    // Configure attraction (pull) by providing a max distance and attraction intensity (0 to 1)
    // The attraction is as follows:
    // Between 0 and 'maxAttractionDistX' (or '...Y'), the camera is not affected (i.e. the player is at the max intensity distance)
    // After that, the camera gradually becomes affected until it's clamped into its final movement distance
    // The clamping process is * ONLY * influenced by the deltaX or deltaY values determined by the intensity and NOT by the real player position, 
    // which can be, at times, closer to the camera (but not the other way around).
    public float maxAttractionDistX;
    public float maxAttractionIntensityX = 1.0f;
    public float noAttractionDistX = 100.0f;
    public float maxAttractionDistY;
    public float maxAttractionIntensityY = 1.0f;
    public float noAttractionDistY = 100.0f;

    // An optional change in FoV this point can cause
    public bool modifyFieldOfView;
    public float maxFoVDist;
    public float newFieldOfView = 75.0f;
    public float noFoVDist = 100.0f;

    //---------------------------------

    private GameCamera gameCam;
    private float timer = 0.0f;
    private LogicPlayer player = null;
    private Collider2D col = null;

    //---------------------------------

    public Vector2 Pos {
        get {
            return new Vector2(transform.position.x, transform.position.y);
        }
    }

    //---------------------------------
    // MonoBehaviour
    // 
    void Start()
    {
        gameCam = FindObjectOfType<GameCamera>();
        col = GetComponentInChildren<Collider2D>();
        DebugUtils.Assert(gameCam != null, "You can't have points of interest if you don't have a game camera!");
    }
   
    void Update()
    {
        if (player != null) {
            float dt = Time.deltaTime;
            timer += dt;
            if (timer >= timeWithNoPlayerInsideToExit) {
                // Checked by position and not by a trigger exit, so the point unregisters even if
                // the player leaves without an exit event.
                if (!col.OverlapPoint(player.Pos)) {
                    gameCam.UnregisterPointOfInterest(this);
                    player = null;
                }
                // Reset either way, so the next overlap check runs after another interval.
                timer = 0.0f;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draw attraction map...
        Gizmos.color = new Color(1.0f, 0.0f, 0.0f);
        Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), maxAttractionDistX, 16);

        Gizmos.color = new Color(0.5f, 0.0f, 0.0f);
        Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), noAttractionDistX, 32);

        Gizmos.color = new Color(0.0f, 1.0f, 0.0f);
        Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), maxAttractionDistY, 16);

        Gizmos.color = new Color(0.0f, 0.5f, 0.0f);
        Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), noAttractionDistY, 32);

        // Draw FoV map
        if (modifyFieldOfView) {
            Gizmos.color = new Color(0.0f, 0.0f, 1.0f);
            Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), maxFoVDist, 16);

            Gizmos.color = new Color(0.0f, 0.0f, 0.5f);
            Utils.DrawGizmosCircle(transform.position, new Vector3(0.0f, 0.0f, 1.0f), noFoVDist, 32);
        }

        // Draw area of influence with a white wire cube
        BoxCollider2D col = GetComponent<BoxCollider2D>();
        if (col != null) {
            Gizmos.color = new Color(1.0f, 1.0f, 1.0f);
            Vector3 size = new Vector3(col.size.x, col.size.y, 0.0f);
            Gizmos.DrawWireCube(transform.position, size);
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        LogicPlayer colPlayer = other.GetComponent<LogicPlayer>();
        // Only a player on the same background plane counts. Players on other planes never pull
        // the camera.
        if (colPlayer != null && BackgroundController.OnSamePlane(transform, colPlayer.transform)) {
            bool firstTime = player == null;
            player = colPlayer;
            // Resetting the timer on each stay delays the exit check while the player is still
            // touching.
            timer = 0.0f;

            if (firstTime) {
                // Registers once per entry. Later stays only refresh the player and timer.
                gameCam.RegisterPointOfInterest(this);
            }
        }
    }

    //---------------------------------

    public void Apply(ref Vector2 targetPos, ref float fov)
    {
        if (player != null) {
            Vector2 playerPos = player.Pos;
            Vector2 pointPos = Pos;
            Vector2 distVector = playerPos - pointPos;
            // Offsets are measured from this point, and the clamp keeps the target within a
            // limited distance of it.
            Vector2 correctedTarget = targetPos - pointPos;

            // 1.- Determine deltaX... based on maxAttractionDist... and noAttractionDist... + maxAttractionIntensity... - 0 = no delta, 1 = full delta
            float currDeltaX = Mathf.Abs(distVector.x);
            // 1 inside maxAttractionDistX and 0 beyond noAttractionDistX, linear between. With
            // 50/100 and the player 75 away, this gives 0.5. Equal distances divide by zero.
            float intensity = 1.0f - Mathf.Clamp01((currDeltaX - maxAttractionDistX)/(noAttractionDistX - maxAttractionDistX));
            float finalIntensity = Mathf.Clamp01(maxAttractionIntensityX*intensity);
            // The allowed offset shrinks as intensity rises. Intensity 0.5 at 75 away lets the
            // target sit at most 37.5 from this point.
            float distLengthToProcess = (1.0f - finalIntensity)*currDeltaX;
            correctedTarget.x = Mathf.Clamp(correctedTarget.x, -distLengthToProcess, distLengthToProcess);
            
            // 2.- Determine deltaY
            float currDeltaY = Mathf.Abs(distVector.y);
            intensity = 1.0f - Mathf.Clamp01((currDeltaY - maxAttractionDistY)/(noAttractionDistY - maxAttractionDistY));
            finalIntensity = Mathf.Clamp01(maxAttractionIntensityY*intensity);
            float distHeightToProcess = (1.0f - finalIntensity)*currDeltaY;
            correctedTarget.y = Mathf.Clamp(correctedTarget.y, -distHeightToProcess, distHeightToProcess);

            targetPos = pointPos + correctedTarget;

            // 3.- Finally, determine field of view (IF enabled)
            if (modifyFieldOfView) {
                // Determine distance from the player to this point (note that it's not the same as the camera position)
                float dist = Mathf.Sqrt(currDeltaX*currDeltaX + currDeltaY*currDeltaY);
                // The FoV falls off like the pull, by straight-line player distance, and blends
                // from the camera's default towards newFieldOfView.
                intensity = 1.0f - Mathf.Clamp01((dist - maxFoVDist)/(noFoVDist - maxFoVDist));
                float currFoV = gameCam.DefaultFieldOfView;
                fov = Mathf.Lerp(currFoV, newFieldOfView, intensity);
            }
        }
    }
}

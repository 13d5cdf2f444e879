/*
 * Shakes the object by a random offset whose size follows the sum of the currently active shakes.
 * Callers queue ShakeConfig entries with AddShakeInfo. Each frame, Update ages those entries and
 * drops the finished ones. Every recalcShakePosTime seconds it picks a new offset from the summed
 * intensity. The offset goes to a GameCamera on the same object when there is one; otherwise it is
 * added to the tracked base position directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraShakeEffect : MonoBehaviour {
	public float maxShakeDistance = 4.0f;
    public float recalcShakePosTime = 0.1f;
    /// <summary>
    /// Reflects the last offset recalculation, so it can lag behind the active shakes by up to
    /// recalcShakePosTime.
    /// </summary>
    public bool IsShaking {
        get {
            return shaking;
        }
    }

	//---------------------

	private Vector3 shakeOffset = new Vector3(0.0f, 0.0f, 0.0f);
	private bool shaking = false;
    private float timer = 0.0f;

    private GameCamera gameCamera;
    private Vector3 camPos;

    // Current shake
    private List<ShakeConfig> activeShakes = new List<ShakeConfig>();

    public class ShakeConfig {
        public float duration = 0.25f;
        public float fadeTime = 0.1f;
        public float intensity = 0.5f;

        /// <summary>
        /// Counts down to zero; both constructors reset it to duration so each shake starts at its
        /// full length.
        /// </summary>
        private float timer = 0.25f;

        public ShakeConfig() {
            timer = duration;
        }
        public ShakeConfig(float duration, float fadeTime, float intensity) {
            this.duration = duration;
            this.fadeTime = fadeTime;
            this.intensity = intensity;
            timer = duration;
        }

        /// <summary>
        /// Returns full intensity until the remaining time falls to fadeTime, then fades linearly:
        /// with duration 0.25, fadeTime 0.1 and intensity 0.5, after 0.2 s timer is 0.05 and the
        /// result is 0.5*0.5 = 0.25.
        /// </summary>
        public float Update(float dt) {
            timer -= dt;
            float currIntensity;
            if (timer <= 0.0f) {
                currIntensity = 0.0f;
            } else if (timer > fadeTime) {
                currIntensity = intensity;
            } else {
                float fadeFactor = timer/fadeTime;
                currIntensity = fadeFactor*intensity;
            }
            return currIntensity;
        }
    }

    //---------------------------------
    // MonoBehaviour
    // 
    void Start()
    {
        gameCamera = GetComponent<GameCamera>();
        camPos = transform.position;
    }

	void Update ()
    {
        float dt = Time.deltaTime;

        timer -= dt;

        // Check whether the game camera moved beyond the (very) small offset
        float distSq = (transform.position - shakeOffset - camPos).sqrMagnitude;
        // Subtracting the current offset recovers the unshaken position, so only movement beyond
        // about 0.03 units (squared 0.001) counts as the camera moving and resets the base
        // position.
        if (distSq > 0.001f) {
            camPos = transform.position;
        }

        float totalIntensity = 0.0f;

        // Update active shakes
        for (int i = activeShakes.Count - 1; i >= 0; --i) {
            ShakeConfig shake = activeShakes[i];
            float intensity = shake.Update(dt);
            totalIntensity += intensity;
            // A shake is dropped once it returns zero, which also drops one configured with zero
            // intensity on its first update; walking backwards keeps indices valid across
            // RemoveAt.
            if (intensity == 0.0f) {
                activeShakes.RemoveAt(i);
            }
        }

        if (timer <= 0.0f) {
            RecalculateShakeOffset(totalIntensity);
            timer = recalcShakePosTime;
        }

        // Move offset to game camera if available
        if (gameCamera != null) {
            gameCamera.ShakeOffset = shakeOffset;
        } else {
            ApplyShakeOffset();
        }
    } 

    //---------------------------------

    public void AddShakeInfo(ShakeConfig shake)
    {
        activeShakes.Add(shake);
    }

	//---------------------
    // Helpers
    // 
    private void RecalculateShakeOffset(float intensity)
    {
        // Overlapping shakes add up but are capped at 1: intensities 0.5 and 0.75 give 1 * 4 = 4
        // units, at a random direction but fixed radius.
        intensity = Mathf.Clamp01(intensity);
        float shakeDist = intensity*maxShakeDistance;
        shaking = shakeDist > 0.0f;

        if (shaking) {
            float angle = UnityEngine.Random.Range(0.0f, 2*Mathf.PI);
            shakeOffset.x = shakeDist*Mathf.Cos(angle);
            shakeOffset.y = shakeDist*Mathf.Sin(angle);
            shakeOffset.z = 0.0f;
        } else {
            shakeOffset = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    private void ApplyShakeOffset()
    {
        transform.position = camPos + shakeOffset;
    }
}

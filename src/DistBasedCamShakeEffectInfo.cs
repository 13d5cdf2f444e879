/*
 * Serializable settings for a distance-dependent shake, with squared radii so callers can compare
 * against squared distances without a square root.
 */
using UnityEngine;	

[System.Serializable]
public class DistBasedCamShakeEffectInfo {
    public float distMaxEffect = 10.0f;
    public float distNoEffect = 20.0f;
    public float maxIntensity = 1.0f;
    public float duration = 0.25f;
    public float fadeTime = 0.1f;

    public float DistMaxEffectSq {
        get {
            return distMaxEffect*distMaxEffect;
        }
    }
    public float DistNoEffectSq {
        get {
            return distNoEffect*distNoEffect;
        }
    }
};

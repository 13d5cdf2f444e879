/*
 * Surface stores per-surface particle colour and acceleration and max-speed factors;
 * SurfaceManager's callbacks are empty.
 */
using UnityEngine;

public class Surface : MonoBehaviour {
  public Color32 particlesColor = new Color32(255, 255, 255, 255);
  public float accelerationFactor = 1.0f;
  public float maxSpeedFactor = 1.0f;
}

public class SurfaceManager : MonoBehaviour {
  void Start() {
  }
  
  // Update is called once per frame
  void Update() {
  }
}

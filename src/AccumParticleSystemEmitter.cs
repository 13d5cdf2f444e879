/*
 * Emits a burst of particles at this object's position by handing the inspector settings to the
 * tracked AccumParticleSystemsManager, laid out as a full circle or as a semicircle turned by
 * shapeRotation. The colour comes from the given surface when there is one, otherwise from
 * initialColor.
 */
using UnityEngine;

public class AccumParticleSystemEmitter : MonoBehaviour {
	public enum ShapeType {
		Circle,
		SemiCircle,

		Count
	}

	#region Inspector Assigned
	public string particleSystemName;

	public ShapeType shape;
	public float shapeRotation = 0;
	public float initialSpeed = 0;

	public float radius = 1.0f;
	public int numParticles = 10;
	public float size = 1.0f;
	public float duration = 1.0f;
	public Color32 initialColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	#endregion

	public void  EmitParticles(Surface surface) {
		// A null surface falls back to initialColor; otherwise the surface's particlesColor is
		// used.
		Color32 color = (surface != null) ? surface.particlesColor : initialColor;

		AccumParticleSystemsManager accumParticleSystemsManager = ObjectTracker.GetObject<AccumParticleSystemsManager>();
		// When no manager is registered with ObjectTracker, the call emits nothing and reports
		// nothing.
		if(accumParticleSystemsManager != null) {
			switch(shape) {
			case ShapeType.Circle:
				accumParticleSystemsManager.AddParticlesInCircle(particleSystemName, transform.position,
					radius, numParticles, initialSpeed, duration, size, color);
				break;

			case ShapeType.SemiCircle:
				accumParticleSystemsManager.AddParticlesInSemiCircle(particleSystemName, shapeRotation, transform.position,
					radius, numParticles, initialSpeed, duration, size, color);
				break;

			default:
				// Count and any other value outside Circle and SemiCircle end here and emit
				// nothing.
				DebugUtils.Assert(false, "Unknown shape type: " + shape);
				break;
			}
		}
	}
}

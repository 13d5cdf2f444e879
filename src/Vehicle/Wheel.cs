using UnityEngine;

namespace Vehicle
{
/// <summary>
/// One wheel of a Car: its collider and its graphic, which sits under the collider and is placed
/// each frame at the suspension's offset, spun by the wheel's rolling and, on steering wheels,
/// turned by the steering (exaggerated from the physics angle to the car's visualWheelsTurn).
/// </summary>
public class Wheel
{
	public Car car;
	public WheelSim collider;
	public Transform wheelGraphic;
	public bool steerWheel;
	public bool driveWheel;

	bool restPoseKnown;
	Vector3 restLocalPosition;
	Quaternion restLocalRotation;
	float spinAngle;	// degrees

	public void UpdateVisuals()
	{
		KeepRestPose();

		spinAngle = (spinAngle + collider.angularVelocity * Mathf.Rad2Deg * Time.deltaTime) % 360.0f;

		float visualSteer = 0.0f;
		if (steerWheel)
		{
			float maxTurn = car.GetMaxWheelsTurningAngle();
			if (maxTurn > 0.0f)
			{
				visualSteer = collider.steerAngle / maxTurn * car.visualWheelsTurn;
			}
		}

		wheelGraphic.localPosition = restLocalPosition + new Vector3(0.0f, -collider.SuspensionDisplacement, 0.0f);
		wheelGraphic.localRotation = Quaternion.Euler(0.0f, visualSteer, 0.0f) * Quaternion.Euler(spinAngle, 0.0f, 0.0f) * restLocalRotation;
	}

	public void ResetVisuals()
	{
		KeepRestPose();

		spinAngle = 0.0f;
		wheelGraphic.localPosition = restLocalPosition;
		wheelGraphic.localRotation = restLocalRotation;
	}

	// The graphic's pose under its collider before any suspension, spin or steer is applied.
	void KeepRestPose()
	{
		if (restPoseKnown)
		{
			return;
		}
		restLocalPosition = wheelGraphic.localPosition;
		restLocalRotation = wheelGraphic.localRotation;
		restPoseKnown = true;
	}
}
} // namespace Vehicle

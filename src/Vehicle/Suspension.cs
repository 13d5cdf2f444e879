/*
 * Simulates one wheel's spring and damper. Each Update turns the ground raycast into a
 * displacement clamped between upperPos and lowerPos. When the wheel is grounded on a rigidbody
 * vehicle, it then pushes the body along the wheel's up axis at the wheel's position.
 * CalculateDisplacement must run first, because CalculateSpringForce reads the distToGround and
 * displacement values it stores.
 */
using System;
using UnityEngine;

namespace Vehicle
{
[Serializable]
public class SuspensionDesc
{
	public float upperPos;
	public float lowerPos;
	public float spring;
	public float damper;

	public SuspensionDesc ()
	{
	}

	public static SuspensionDesc DefaultSuspension {
		get {
			SuspensionDesc desc = new SuspensionDesc();
			desc.upperPos = -0.1f;
			desc.lowerPos = 0.1f;
			desc.spring = 10000.0f;
			desc.damper = 5000.0f;
			return desc;
		}
	}
}

public class Suspension
{
	WheelSim wheel;

	internal float displacement;
	internal float lastDisplacement;
	float idealDisplacement;
	internal Vector3 lastSuspensionForce = new Vector3(0.0f, 0.0f, 0.0f);
	float speed;
	float distToGround;
	float carMass = 1000.0f;

	public Suspension (WheelSim wheel)
	{
		this.wheel = wheel;
		idealDisplacement = 0.0f;
		displacement = 0.0f;
		lastDisplacement = displacement;
		// Falls back to 1000 when the wheel has no vehicle; the mass scales the damper force.
		carMass = (wheel.Vehicle != null) ? wheel.Vehicle.mass : 1000.0f;
	}

	public SuspensionDesc Desc { get { return wheel.suspensionSpring; } }

	public void Update(float dt, RaycastHit raycastInfo)
	{
		CalculateDisplacement(raycastInfo);
		if (wheel.IsGrounded && wheel.VehicleRigidBody != null) {
			lastSuspensionForce = CalculateSpringForce(raycastInfo, dt);
			wheel.VehicleRigidBody.AddForceAtPosition(lastSuspensionForce, wheel.transform.position, ForceMode.Force);
		}
		else {
			lastSuspensionForce = new Vector3(0.0f, 0.0f, 0.0f);
		}
	}

	float CalculateDisplacement(RaycastHit raycastInfo)
	{
		if (raycastInfo.collider != null) {
			// With radius 0.5, upperPos -0.1, lowerPos 0.1 and a hit 1.05 away, this gives 1.05 -
			// 1.1 = -0.05, so distToGround is 0 and the wheel sits inside its travel.
			idealDisplacement = raycastInfo.distance - (2.0f * wheel.radius - Desc.upperPos);
			distToGround = Mathf.Max(0.0f, idealDisplacement - Desc.lowerPos);
			idealDisplacement = Mathf.Clamp(idealDisplacement, Desc.upperPos, Desc.lowerPos);
		}
		else {
			idealDisplacement = Desc.lowerPos;
			distToGround = 0.0f;
		}

		if (lastDisplacement >= idealDisplacement) {
			lastDisplacement = displacement;
			displacement = idealDisplacement;
		}
		else {
			lastDisplacement = displacement;
			displacement = idealDisplacement;
		}
		return idealDisplacement;
	}

	Vector3 CalculateSpringForce(RaycastHit raycastInfo, float dt)
	{
		// calculate spring force, where positive is upwards
		float force = 0.0f;
		if (distToGround <= 0.0f) {
			// This reduces to (lowerPos - displacement) * spring; with the default values and a
			// displacement of -0.05 that is 0.15 * 10000 = 1500. When the ground is beyond full
			// extension, the spring instead pulls down in proportion to the gap.
			float currentToBottom = displacement - Desc.upperPos;
			float fullLength = Desc.lowerPos - Desc.upperPos;
			force = (fullLength - currentToBottom) * Desc.spring;
		}
		else {
			force = -distToGround * Desc.spring;
		}

		speed = (displacement - lastDisplacement) / dt;
		// Only a growing displacement (extension) is damped, and the damping is scaled by carMass;
		// dt turns the change since the last step into a speed.
		float damperForce = speed * Desc.damper * carMass;
		damperForce = Mathf.Max(damperForce, 0.0f);
		float finalForce = force - damperForce;

		// clamp force to be positive if the spring is contracting
		if (force > 0.0f) {
			finalForce = Math.Max(finalForce, 0.0f);
		}

		return finalForce * wheel.transform.up;
	}
}
} // namespace Vehicle

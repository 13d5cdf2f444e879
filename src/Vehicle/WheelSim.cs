using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Wheel collider of a Car. Each physics step it casts a ray down from the top of the wheel, lets
/// the Suspension push the car's rigidbody up, and applies the tyre forces at the contact point.
/// The forward force comes from the motor, brake and hand-brake torques: while the tyre grips, the
/// wheel rolls with the ground; when the torque asks for more than the forward curve's peak, the
/// wheel spins or locks and the force follows the curve at its slip ratio. The sideways force
/// follows the sideways curve at the slip angle. Sliding wheels lay skid marks.
/// </summary>
public class WheelSim : MonoBehaviour
{
	// The curves' values are tenths of a friction coefficient: the default forward peak of 10 holds
	// a force equal to the wheel's load.
	const float FrictionValueToCoefficient = 0.1f;
	// Slip angles and ratios use at least this speed, so they stay finite near standstill.
	const float MinSpeedForSlip = 1.0f;

	public SuspensionDesc suspensionSpring = SuspensionDesc.DefaultSuspension;
	public WheelSlipFrictionCurveDesc forwardFriction;
	public WheelSlipFrictionCurveDesc sidewaysFriction;
	public float radius = 0.5f;
	public float wheelMass = 20.0f;

	// Signed tyre forces of the last step along the wheel's forward and right directions, in N.
	public float fwdForceMagnitude;
	public float sideForceMagnitude;

	internal float angularVelocity;		// rad/s, positive rolling forwards
	internal float steerAngle;			// degrees, positive to the right
	internal float slipRatio;
	internal float slipAngle;			// radians

	Wheel wheelInfo;
	Suspension suspension;
	bool isGrounded;
	bool wheelSlipping;
	float groundFwdSpeed;
	float groundSideSpeed;
	float load;
	RaycastHit hit;
	Vector3 wheelForward;
	Vector3 wheelRight;
	int lastSkidmarkIndex = -1;
	float skidmarkTimer;

	public Wheel WheelInfo
	{
		get { return wheelInfo; }
		set { wheelInfo = value; }
	}

	public Car Vehicle					{ get { return wheelInfo != null ? wheelInfo.car : null; } }
	public Rigidbody VehicleRigidBody	{ get { return Vehicle != null ? Vehicle.rb : null; } }

	public bool IsGrounded				{ get { return isGrounded; } }
	public float GroundFwdSpeed			{ get { return groundFwdSpeed; } }
	public float GroundSideSpeed		{ get { return groundSideSpeed; } }

	public float MotorTorque { get; set; }
	public float BrakeTorque { get; set; }
	public float HandBrakeTorque { get; set; }

	internal float SuspensionDisplacement { get { return suspension != null ? suspension.displacement : 0.0f; } }

	public void SetFrictionCurves(WheelSlipFrictionCurveDesc fwd, WheelSlipFrictionCurveDesc side)
	{
		forwardFriction = fwd;
		sidewaysFriction = side;
	}

	void Start()
	{
		suspension = new Suspension(this);
	}

	void FixedUpdate()
	{
		Rigidbody body = VehicleRigidBody;
		if (body == null || suspension == null)
		{
			return;
		}

		float dt = Time.fixedDeltaTime;
		Car car = Vehicle;

		if (wheelInfo.steerWheel)
		{
			UpdateSteering(car, dt);
		}

		// The ray starts at the top of the fully compressed wheel and reaches the bottom of the
		// fully extended one, so a hit means the tyre touches the ground.
		Vector3 up = transform.up;
		float rayStart = radius - suspensionSpring.upperPos;
		float rayLength = 2.0f * radius - suspensionSpring.upperPos + suspensionSpring.lowerPos;
		isGrounded = Physics.Raycast(transform.position + rayStart * up, -up, out hit, rayLength);

		suspension.Update(dt, hit);

		float steerRad = steerAngle * Mathf.Deg2Rad;
		wheelForward = transform.TransformDirection(new Vector3(Mathf.Sin(steerRad), 0.0f, Mathf.Cos(steerRad)));
		wheelRight = transform.TransformDirection(new Vector3(Mathf.Cos(steerRad), 0.0f, -Mathf.Sin(steerRad)));

		if (isGrounded)
		{
			ApplyTyreForces(car, body, dt);
		}
		else
		{
			UpdateWheelInAir(dt);
		}

		UpdateSkidmarks(car, dt);
	}

	void UpdateSteering(Car car, float dt)
	{
		float targetAngle = car.Steer * car.GetMaxWheelsTurningAngle();
		float maxChange = car.steeringChangeSpeed * dt;
		steerAngle += Mathf.Clamp(targetAngle - steerAngle, -maxChange, maxChange);
	}

	void ApplyTyreForces(Car car, Rigidbody body, float dt)
	{
		Vector3 normal = hit.normal;
		Vector3 forward = (wheelForward - Vector3.Dot(wheelForward, normal) * normal).normalized;
		Vector3 right = Vector3.Cross(normal, forward);

		Vector3 pointVelocity = body.GetPointVelocity(hit.point);
		groundFwdSpeed = Vector3.Dot(pointVelocity, forward);
		groundSideSpeed = Vector3.Dot(pointVelocity, right);

		// The load is what the spring carries (its damping left out, so the grip does not flicker).
		load = Mathf.Max(0.0f, (suspensionSpring.lowerPos - suspension.displacement) * suspensionSpring.spring);

		// The part of the car's mass this wheel holds, used to stop the contact point within a step
		// but not push it back.
		float wheelShareMass = body.mass / car.wheels.Length;

		// Forward force the wheel asks for while rolling: the motor drive, plus the brakes, which
		// oppose the rolling (and the drive) up to their torque, like static friction.
		float driveForce = MotorTorque / radius;
		float maxBrakeForce = (BrakeTorque + HandBrakeTorque) / radius;
		float stopForce = -wheelShareMass * groundFwdSpeed / dt;
		float brakeForce = Mathf.Clamp(stopForce - driveForce, -maxBrakeForce, maxBrakeForce);
		float rollingForce = driveForce + brakeForce;

		float forwardPeak = forwardFriction.extremumValue * FrictionValueToCoefficient * load;
		bool braking = Mathf.Abs(brakeForce) > Mathf.Abs(driveForce);

		float slipSpeed = Mathf.Max(Mathf.Abs(groundFwdSpeed), MinSpeedForSlip);
		float fwdForce = 0.0f;
		if (!wheelSlipping)
		{
			if (Mathf.Abs(rollingForce) > forwardPeak && !(braking && car.isABSEnabled))
			{
				// More than the tyre holds: from now on the wheel spins (or locks), starting at the
				// peak of the curve.
				wheelSlipping = true;
				angularVelocity = (groundFwdSpeed + Mathf.Sign(rollingForce) * forwardFriction.extremumSlip * slipSpeed) / radius;
			}
			else
			{
				// Grip: the wheel rolls with the ground. The ABS keeps a braking wheel at the
				// peak of the curve instead of letting it lock.
				fwdForce = Mathf.Clamp(rollingForce, -forwardPeak, forwardPeak);
				angularVelocity = groundFwdSpeed / radius;
				slipRatio = forwardPeak > 0.0f ? forwardFriction.extremumSlip * fwdForce / forwardPeak : 0.0f;
			}
		}

		if (wheelSlipping)
		{
			// The tyre force follows the curve at the wheel's slip ratio, and the wheel's spin
			// follows the torques on it.
			slipRatio = (angularVelocity * radius - groundFwdSpeed) / slipSpeed;
			fwdForce = Mathf.Sign(slipRatio) * forwardFriction.Evaluate(slipRatio) * FrictionValueToCoefficient * load;
			SpinWheel(MotorTorque - fwdForce * radius, dt);

			// The curve is steep below its peak, so the spin is not integrated there: the wheel
			// grips again once the demand fits under the peak, and otherwise stays at the peak
			// on the side the demand pushes it.
			float newSlip = (angularVelocity * radius - groundFwdSpeed) / slipSpeed;
			float demandSign = Mathf.Sign(rollingForce);
			if (Mathf.Abs(rollingForce) <= forwardPeak)
			{
				if (Mathf.Abs(newSlip) <= forwardFriction.extremumSlip || newSlip * slipRatio < 0.0f)
				{
					wheelSlipping = false;
					angularVelocity = groundFwdSpeed / radius;
				}
			}
			else if (newSlip * demandSign < forwardFriction.extremumSlip)
			{
				angularVelocity = (groundFwdSpeed + demandSign * forwardFriction.extremumSlip * slipSpeed) / radius;
			}
		}

		// Sideways: the curve at the slip angle, against the sideways speed, never more than stops it.
		slipAngle = Mathf.Atan2(groundSideSpeed, slipSpeed);
		float sideForce = -Mathf.Sign(groundSideSpeed) * sidewaysFriction.Evaluate(slipAngle) * FrictionValueToCoefficient * load;
		float maxSideForce = wheelShareMass * Mathf.Abs(groundSideSpeed) / dt;
		sideForce = Mathf.Clamp(sideForce, -maxSideForce, maxSideForce);

		// Both forces share the tyre's grip: keep them inside the friction ellipse of the two peaks.
		float sidePeak = sidewaysFriction.extremumValue * FrictionValueToCoefficient * load;
		if (forwardPeak > 0.0f && sidePeak > 0.0f)
		{
			float fwdProp = fwdForce / forwardPeak;
			float sideProp = sideForce / sidePeak;
			float ellipse = fwdProp * fwdProp + sideProp * sideProp;
			if (ellipse > 1.0f)
			{
				float scale = 1.0f / Mathf.Sqrt(ellipse);
				fwdForce *= scale;
				sideForce *= scale;
			}
		}

		fwdForceMagnitude = fwdForce;
		sideForceMagnitude = sideForce;
		body.AddForceAtPosition(fwdForce * forward + sideForce * right, hit.point, ForceMode.Force);
	}

	// The torque speeds up the wheel's spin; then the brakes slow it, but never reverse it.
	void SpinWheel(float torque, float dt)
	{
		float inertia = 0.5f * wheelMass * radius * radius;
		angularVelocity += torque / inertia * dt;
		float maxBrakeChange = (BrakeTorque + HandBrakeTorque) / inertia * dt;
		if (Mathf.Abs(angularVelocity) <= maxBrakeChange)
		{
			angularVelocity = 0.0f;
		}
		else
		{
			angularVelocity -= Mathf.Sign(angularVelocity) * maxBrakeChange;
		}
	}

	void UpdateWheelInAir(float dt)
	{
		groundFwdSpeed = 0.0f;
		groundSideSpeed = 0.0f;
		load = 0.0f;
		slipRatio = 0.0f;
		slipAngle = 0.0f;
		fwdForceMagnitude = 0.0f;
		sideForceMagnitude = 0.0f;
		wheelSlipping = false;

		// In the air only the motor and the brakes turn the wheel.
		SpinWheel(MotorTorque, dt);
	}

	void UpdateSkidmarks(Car car, float dt)
	{
		bool sliding = isGrounded
			&& (Mathf.Abs(slipAngle) > sidewaysFriction.extremumSlip || Mathf.Abs(slipRatio) > forwardFriction.extremumSlip);
		if (!sliding || car.skidmarkManager == null)
		{
			lastSkidmarkIndex = -1;
			skidmarkTimer = 0.0f;
			return;
		}

		skidmarkTimer -= dt;
		if (skidmarkTimer > 0.0f)
		{
			return;
		}
		skidmarkTimer = car.skidmarkManager.timeBetweenNodes;

		// Darker the further the tyre slides past its grip peak.
		float sideIntensity = Mathf.Abs(slipAngle) / Mathf.Max(sidewaysFriction.asymptoteSlip, Mathf.Epsilon);
		float fwdIntensity = Mathf.Abs(slipRatio) / Mathf.Max(forwardFriction.asymptoteSlip, Mathf.Epsilon);
		float intensity = Mathf.Clamp01(Mathf.Max(sideIntensity, fwdIntensity));
		lastSkidmarkIndex = car.skidmarkManager.AddSkidMark(hit.point, hit.normal, intensity, lastSkidmarkIndex);
	}

	public void RenderWheelForces()
	{
		if (!isGrounded)
		{
			return;
		}
		float mass = VehicleRigidBody.mass;
		Vector3 point = hit.point;
		DrawHelper.DrawArrow(point, point + (1.0f / mass) * suspension.lastSuspensionForce, Color.blue);
		DrawHelper.DrawArrow(point, point + (fwdForceMagnitude / mass) * wheelForward, Color.green);
		DrawHelper.DrawArrow(point, point + (sideForceMagnitude / mass) * wheelRight, Color.red);
	}

	public void DrawWheelInfo(Vector2 screenPos)
	{
		Vector2 line = new Vector2(0.0f, -0.02f);
		DrawHelper.DrawText(name + (isGrounded ? " grounded" : " in air"), screenPos);
		DrawHelper.DrawText(string.Format("load {0:0} N  susp {1:0.000}", load, SuspensionDisplacement), screenPos + line);
		DrawHelper.DrawText(string.Format("slip ratio {0:0.00}  angle {1:0.0}", slipRatio, slipAngle * Mathf.Rad2Deg), screenPos + 2.0f * line);
		DrawHelper.DrawText(string.Format("fwd {0:0} N  side {1:0} N", fwdForceMagnitude, sideForceMagnitude), screenPos + 3.0f * line);
		DrawHelper.DrawText(string.Format("motor {0:0}  brake {1:0}  hand {2:0}", MotorTorque, BrakeTorque, HandBrakeTorque), screenPos + 4.0f * line);
		DrawHelper.DrawText(string.Format("{0:0} rpm", angularVelocity * 60.0f / (2.0f * Mathf.PI)), screenPos + 5.0f * line);
	}
}
} // namespace Vehicle

using System;
using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Engine whose torque peaks at peakTorqueRpm and falls linearly towards idle and the rev limiter,
/// where it is cut. Its rpm follows the drive wheels through the
/// gearbox (never below idle); declutched (only revving allowed, neutral, or no drive wheel on the
/// ground) it revs freely with the throttle.
/// </summary>
[Serializable]
public class Engine
{
	public float maxTorque = 300.0f;		// Nm at full throttle and peakTorqueRpm
	public float idleRpm = 1000.0f;
	public float peakTorqueRpm = 4000.0f;
	public float maxRpm = 7000.0f;			// rev limiter: no torque at or above it
	public float torqueFractionAtIdle = 0.7f;
	public float torqueFractionAtMaxRpm = 0.7f;
	public float freeRevRate = 6000.0f;		// rpm per second when declutched

	public float rpm;
	internal float brakeTorqueApplied;		// set by the car each physics step; braking cuts the drive

	Car car;
	int numDriveWheels;
	float lastTorqueOnDriveWheels;

	public void SetupEngine(Car car)
	{
		this.car = car;
		numDriveWheels = 0;
		foreach (Wheel wheel in car.wheels)
		{
			if (wheel.driveWheel)
			{
				numDriveWheels++;
			}
		}
		Reset();
	}

	public void Reset()
	{
		rpm = idleRpm;
		brakeTorqueApplied = 0.0f;
		lastTorqueOnDriveWheels = 0.0f;
	}

	// The pedal that drives the car: the brake pedal in reverse, where the throttle brakes.
	float DriveInput
	{
		get { return car.gearbox.currentGear < 0 ? car.Brake : car.Throttle; }
	}

	bool Declutched
	{
		get
		{
			if (car.AllowOnlyRevEngine || car.gearbox.currentGear == 0)
			{
				return true;
			}
			foreach (Wheel wheel in car.wheels)
			{
				if (wheel.driveWheel && wheel.collider.IsGrounded)
				{
					return false;
				}
			}
			return true;
		}
	}

	public void Update(float dt)
	{
		if (Declutched)
		{
			float targetRpm = idleRpm + DriveInput * (maxRpm - idleRpm);
			float maxChange = freeRevRate * dt;
			rpm += Mathf.Clamp(targetRpm - rpm, -maxChange, maxChange);
			return;
		}

		float wheelsAngularSpeed = 0.0f;
		foreach (Wheel wheel in car.wheels)
		{
			if (wheel.driveWheel)
			{
				wheelsAngularSpeed += Mathf.Abs(wheel.collider.angularVelocity);
			}
		}
		wheelsAngularSpeed /= Mathf.Max(numDriveWheels, 1);

		// Below idle the clutch slips and the engine keeps idling.
		float wheelsRpm = wheelsAngularSpeed * Mathf.Abs(car.gearbox.CurrentRatio) * 60.0f / (2.0f * Mathf.PI);
		rpm = Mathf.Clamp(wheelsRpm, idleRpm, maxRpm);
	}

	// Torque for each drive wheel, negative in reverse.
	public float GetTorqueOnDriveWheels()
	{
		float torque = 0.0f;
		if (!car.AllowOnlyRevEngine && brakeTorqueApplied == 0.0f && rpm < maxRpm && numDriveWheels > 0)
		{
			torque = EngineTorque(rpm) * DriveInput * car.gearbox.CurrentRatio / numDriveWheels;
		}
		lastTorqueOnDriveWheels = torque;
		return torque;
	}

	// Full-throttle torque at the given rpm.
	float EngineTorque(float atRpm)
	{
		float fraction;
		if (atRpm < peakTorqueRpm)
		{
			fraction = Mathf.Lerp(torqueFractionAtIdle, 1.0f, (atRpm - idleRpm) / (peakTorqueRpm - idleRpm));
		}
		else
		{
			fraction = Mathf.Lerp(1.0f, torqueFractionAtMaxRpm, (atRpm - peakTorqueRpm) / (maxRpm - peakTorqueRpm));
		}
		return maxTorque * fraction;
	}

	public void DebugRender()
	{
		Vector2 pos = new Vector2(0.1f, 0.95f);
		DrawHelper.DrawText(string.Format("RPM {0:0}", rpm), pos);
		DrawHelper.DrawVerticalFillingBar(pos + new Vector2(0.0f, -0.025f), pos + new Vector2(0.025f, -0.225f), rpm / maxRpm, Color.red);
		DrawHelper.DrawText(string.Format("Wheel torque {0:0}", lastTorqueOnDriveWheels), pos + new Vector2(0.05f, 0.0f));
	}
}
} // namespace Vehicle

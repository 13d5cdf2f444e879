using System;
using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Automatic gearbox: shifts up and down by engine rpm, and between first gear and reverse when the
/// car is almost stopped. Gears 1..gearRatios.Length are forward, -1 is reverse.
/// </summary>
[Serializable]
public class Gearbox
{
	public float[] gearRatios = new float[] { 3.2f, 2.1f, 1.5f, 1.15f, 0.9f };	// forward gears, first to top
	public float reverseRatio = 3.0f;
	public float finalDriveRatio = 3.5f;
	public float shiftUpRpm = 6000.0f;
	public float shiftDownRpm = 3000.0f;
	public float minTimeBetweenShifts = 0.5f;
	public float maxSpeedToChangeDirectionKmh = 5.0f;	// below this forward speed the brake selects reverse, the throttle first gear
	public float shiftFlameTime = 0.2f;					// exhaust flame shown on each shift up

	public int currentGear = 1;

	Car car;
	float timeSinceLastShift;
	float maxSpeedToChangeDirection;

	public void SetupGearbox(Car car)
	{
		this.car = car;
		maxSpeedToChangeDirection = Utils.KmhToMs(maxSpeedToChangeDirectionKmh);
		Reset();
	}

	public void Reset()
	{
		currentGear = 1;
		timeSinceLastShift = minTimeBetweenShifts;
	}

	// Ratio from engine to wheels for the current gear, final drive included; negative in reverse.
	public float CurrentRatio
	{
		get
		{
			if (currentGear > 0)
			{
				return gearRatios[currentGear - 1] * finalDriveRatio;
			}
			if (currentGear < 0)
			{
				return -reverseRatio * finalDriveRatio;
			}
			return 0.0f;
		}
	}

	public void Update(float dt)
	{
		timeSinceLastShift += dt;

		// Change direction only when almost stopped: the brake pedal then selects reverse and the
		// throttle selects first gear again.
		if (Mathf.Abs(car.relativeVelocity.z) < maxSpeedToChangeDirection)
		{
			if (currentGear >= 0 && car.Brake > 0.0f && car.Throttle == 0.0f)
			{
				ShiftTo(-1);
				return;
			}
			if (currentGear < 0 && car.Throttle > 0.0f && car.Brake == 0.0f)
			{
				ShiftTo(1);
				return;
			}
		}

		if (currentGear <= 0 || timeSinceLastShift < minTimeBetweenShifts)
		{
			return;
		}

		float rpm = car.engine.rpm;
		if (rpm >= shiftUpRpm && currentGear < gearRatios.Length)
		{
			ShiftTo(currentGear + 1);
			if (car.boostFX != null)
			{
				car.boostFX.PlayExhaustFlame(shiftFlameTime, car.boostFX.boostColor);
			}
		}
		else if (rpm <= shiftDownRpm && currentGear > 1)
		{
			ShiftTo(currentGear - 1);
		}
	}

	void ShiftTo(int gear)
	{
		currentGear = gear;
		timeSinceLastShift = 0.0f;
	}

	public string GearName
	{
		get { return currentGear < 0 ? "R" : (currentGear == 0 ? "N" : currentGear.ToString()); }
	}

	public void DebugRender(Vector2 screenPos)
	{
		DrawHelper.DrawText("Gear " + GearName, screenPos);
		DrawHelper.DrawText(string.Format("Ratio {0:0.00}", CurrentRatio), screenPos + new Vector2(0.0f, -0.025f));
	}
}
} // namespace Vehicle

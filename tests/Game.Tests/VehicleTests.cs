using System.Collections.Generic;
using UnityEngine;
using Vehicle;
using Xunit;

// Drives the game's Car (src/Vehicle) on the engine stand-in, and checks the rules it rests on.
public class VehicleTests
{
	// The example's car (examples/Vehicle) on its flat ground, at rest on its wheels (height 0.36) or
	// high above the ground; the test changes the held pedals through the phase it passes.
	static ExampleCar BuildCar(bool onGround, ScriptedCarInput.Phase[] phases)
	{
		ExampleCar car = null;
		Vector3 position = new Vector3(0.0f, onGround ? 0.36f : 100.0f, 0.0f);
		EngineHost.RegisterScene("VehicleTest", () => { car = VehicleScene.Build(position, phases); });
		EngineHost.LoadFirstScene("VehicleTest");
		return car;
	}

	static ScriptedCarInput.Phase[] Hold(float throttle, float brake)
	{
		return new ScriptedCarInput.Phase[] { new ScriptedCarInput.Phase(0.0f, throttle, brake, 0.0f) };
	}

	static void RunSeconds(float seconds)
	{
		float end = Time.time + seconds;
		while (Time.time < end)
		{
			EngineHost.Frame();
		}
	}

	static float SpeedKmh(Car car)
	{
		return car.GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
	}

	static WheelSim[] Wheels(Car car)
	{
		return car.GetComponentsInChildren<WheelSim>();
	}

	// A static box standing on the ground, its centre at x, z.
	static void Wall(float x, float z, Vector3 size)
	{
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(x, 0.5f * size.y, z);
		wall.AddComponent<BoxCollider>().size = size;
	}

	[Fact]
	public void FullThrottleSpeedsUpOnItsWheelsAndShiftsUp()
	{
		EngineHost.Reset();
		ExampleCar car = BuildCar(true, Hold(1.0f, 0.0f));

		RunSeconds(1.0f);
		float speedAfter1s = SpeedKmh(car);
		Assert.Equal(4, Wheels(car).Length);
		foreach (WheelSim wheel in Wheels(car))
		{
			Assert.True(wheel.IsGrounded);
		}
		Assert.InRange(car.transform.position.y, 0.25f, 0.45f);

		List<int> gears = new List<int> { car.gearbox.currentGear };
		float end = Time.time + 8.0f;
		while (Time.time < end)
		{
			EngineHost.Frame();
			if (car.gearbox.currentGear != gears[gears.Count - 1])
			{
				gears.Add(car.gearbox.currentGear);
			}
		}

		Assert.True(SpeedKmh(car) > speedAfter1s + 50.0f, "speed " + SpeedKmh(car) + " km/h");
		Assert.Equal(new List<int> { 1, 2, 3 }, gears);
		Assert.InRange(car.transform.position.y, 0.25f, 0.45f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void GearboxShiftsDownWhenRpmFalls()
	{
		EngineHost.Reset();
		ExampleCar car = BuildCar(true, Hold(1.0f, 0.0f));
		float end = Time.time + 15.0f;
		while (car.gearbox.currentGear < 3 && Time.time < end)
		{
			EngineHost.Frame();
		}
		Assert.Equal(3, car.gearbox.currentGear);

		// Braking: the rpm falls with the wheels, and each shift down comes once it is below the
		// gearbox's shiftDownRpm.
		car.phases[0] = new ScriptedCarInput.Phase(0.0f, 0.0f, 1.0f, 0.0f);
		List<int> gears = new List<int> { 3 };
		while (SpeedKmh(car) > 10.0f)
		{
			int gear = car.gearbox.currentGear;
			EngineHost.Frame();
			if (car.gearbox.currentGear != gear)
			{
				Assert.True(car.engine.rpm <= car.gearbox.shiftDownRpm, "shifted at " + car.engine.rpm + " rpm");
				gears.Add(car.gearbox.currentGear);
			}
		}
		Assert.Equal(new List<int> { 3, 2, 1 }, gears);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void WheelOffTheGroundGivesNoDriveForce()
	{
		EngineHost.Reset();
		ExampleCar car = BuildCar(false, Hold(1.0f, 0.0f));
		RunSeconds(0.5f);

		foreach (WheelSim wheel in Wheels(car))
		{
			Assert.False(wheel.IsGrounded);
			Assert.Equal(0.0f, wheel.fwdForceMagnitude);
			Assert.Equal(0.0f, wheel.sideForceMagnitude);
		}
		// The rear wheels are driven: the engine gives them torque, but it moves nothing.
		int driven = 0;
		foreach (WheelSim wheel in Wheels(car))
		{
			if (wheel.MotorTorque > 0.0f)
			{
				driven++;
			}
		}
		Assert.Equal(2, driven);
		Vector3 velocity = car.GetComponent<Rigidbody>().velocity;
		Assert.InRange(velocity.x, -0.001f, 0.001f);
		Assert.InRange(velocity.z, -0.001f, 0.001f);
		Assert.True(velocity.y < -1.0f);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void CarWithoutCenterOfMassTransformHitsAWallSideways()
	{
		EngineHost.Reset();
		ExampleCar car = BuildCar(true, Hold(0.0f, 0.0f));
		car.centerOfMass = null;
		Wall(-2.0f, 0.0f, new Vector3(1.0f, 2.0f, 10.0f));
		EngineHost.Frame();
		car.GetComponent<Rigidbody>().velocity = new Vector3(-10.0f, 0.0f, 0.0f);

		RunSeconds(0.5f);
		Assert.Empty(EngineHost.Exceptions);
		Assert.True(car.transform.position.x > -0.7f, "x " + car.transform.position.x);
	}

	// A car sliding at 25 m/s, 50 degrees off its heading to the given side (+1 right, -1 left),
	// no pedals or handbrake held; its sideways speed after 0.2 s.
	static float SidewaysSpeedAfterSlide(float side)
	{
		EngineHost.Reset();
		ExampleCar car = BuildCar(true, Hold(0.0f, 0.0f));
		EngineHost.Frame();
		float angle = 50.0f * Mathf.Deg2Rad;
		car.GetComponent<Rigidbody>().velocity = 25.0f * new Vector3(side * Mathf.Sin(angle), 0.0f, Mathf.Cos(angle));
		RunSeconds(0.2f);
		Assert.Empty(EngineHost.Exceptions);
		return car.transform.InverseTransformDirection(car.GetComponent<Rigidbody>().velocity).x;
	}

	[Fact]
	public void DriftToEitherSideLosesTheSameSidewaysSpeed()
	{
		float right = SidewaysSpeedAfterSlide(1.0f);
		float left = SidewaysSpeedAfterSlide(-1.0f);
		Assert.Equal(right, -left, 0.001f);
	}

	// An AI van at rest, hit behind its front wheels on the right (side +1) or left (-1) by a car of
	// three times its mass crossing at 10 m/s; its yaw rate once it spins (or after 0.5 s). The van
	// is taller than the car, as the stand-in finds contacts only at corners inside a box.
	static float SpinAfterSideHit(float side)
	{
		EngineHost.Reset();
		ExampleCar car = null;
		ExampleCar other = null;
		EngineHost.RegisterScene("VehicleTest", () =>
		{
			car = VehicleScene.Build(new Vector3(0.0f, 0.36f, 0.0f), Hold(0.0f, 0.0f));
			car.GetComponent<BoxCollider>().size = new Vector3(1.8f, 1.0f, 4.2f);
			other = VehicleScene.Build(new Vector3(side * 3.5f, 0.36f, -0.7f), Hold(0.0f, 0.0f));
			other.mass = 3600.0f;
			other.transform.rotation = Quaternion.Euler(0.0f, -side * 90.0f, 0.0f);
		});
		EngineHost.LoadFirstScene("VehicleTest");
		EngineHost.Frame();
		other.GetComponent<Rigidbody>().velocity = new Vector3(-side * 10.0f, 0.0f, 0.0f);

		Rigidbody body = car.GetComponent<Rigidbody>();
		float end = Time.time + 0.5f;
		while (Mathf.Abs(body.angularVelocity.y) < 0.5f && Time.time < end)
		{
			EngineHost.Frame();
		}
		Assert.Empty(EngineHost.Exceptions);
		return body.angularVelocity.y;
	}

	[Fact]
	public void CarHitFromEitherSideSpinsAwayFromTheHit()
	{
		Assert.True(SpinAfterSideHit(1.0f) >= 0.5f, "hit on the right");
		Assert.True(SpinAfterSideHit(-1.0f) <= -0.5f, "hit on the left");
	}
}

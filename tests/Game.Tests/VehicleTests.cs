using System.Collections.Generic;
using UnityEngine;
using Vehicle;
using Xunit;

// Drives the game's Car (src/Vehicle) on the engine stand-in, and checks the rules it rests on.
public class VehicleTests
{
	class TestInput : BaseCarInputController
	{
		public float setThrottle;
		public float setBrake;

		public TestInput(InputType type) : base(type)
		{
		}

		public override void UpdateInputs()
		{
			throttle = setThrottle;
			brake = setBrake;
		}

		public override void RegisterCallbacks(bool register)
		{
		}
	}

	class TestCar : Car
	{
		public TestInput input;

		protected override BaseCarInputController CreateInputController(InputType inputType)
		{
			input = new TestInput(inputType);
			return input;
		}
	}

	const float WheelRadius = 0.35f;

	// A rear-wheel-drive car resting on its wheels (at height 0.36) over a flat ground box, or
	// the same car with no ground under it.
	static TestCar BuildCar(bool withGround)
	{
		TestCar car = null;
		EngineHost.RegisterScene("VehicleTest", () =>
		{
			if (withGround)
			{
				GameObject ground = new GameObject("Ground");
				ground.transform.position = new Vector3(0.0f, -0.5f, 0.0f);
				ground.AddComponent<BoxCollider>().size = new Vector3(4000.0f, 1.0f, 4000.0f);
			}

			GameObject carObject = new GameObject("Car");
			carObject.transform.position = new Vector3(0.0f, 0.36f, 0.0f);
			carObject.AddComponent<Rigidbody>();
			BoxCollider body = carObject.AddComponent<BoxCollider>();
			body.center = new Vector3(0.0f, 0.55f, 0.0f);
			body.size = new Vector3(1.8f, 0.5f, 4.2f);

			car = carObject.AddComponent<TestCar>();
			car.mass = 1200.0f;
			car.suspensionDamper = 3.0f;
			car.tractionType = Car.DriveWheelsType.RearWheelsDrive;
			car.engine = new Engine();
			car.engine.maxTorque = 250.0f;

			GameObject centerOfMass = new GameObject("Center Of Mass");
			centerOfMass.transform.parent = carObject.transform;
			centerOfMass.transform.localPosition = new Vector3(0.0f, 0.2f, -0.39f);
			car.centerOfMass = centerOfMass.transform;

			car.frontWheels = new Transform[] { MakeWheel(carObject, -0.8f, 1.3f), MakeWheel(carObject, 0.8f, 1.3f) };
			car.rearWheels = new Transform[] { MakeWheel(carObject, -0.8f, -1.3f), MakeWheel(carObject, 0.8f, -1.3f) };
			car.SetupInputs(InputType.AI);
		});
		EngineHost.LoadFirstScene("VehicleTest");
		return car;
	}

	static Transform MakeWheel(GameObject car, float x, float z)
	{
		GameObject wheel = new GameObject("Wheel");
		wheel.transform.parent = car.transform;
		wheel.transform.localPosition = new Vector3(x, 0.0f, z);
		Mesh mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, new Vector3(0.25f, 2.0f * WheelRadius, 2.0f * WheelRadius));
		wheel.AddComponent<MeshFilter>().sharedMesh = mesh;
		wheel.AddComponent<MeshRenderer>();
		return wheel.transform;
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

	[Fact]
	public void FullThrottleSpeedsUpOnItsWheelsAndShiftsUp()
	{
		EngineHost.Reset();
		TestCar car = BuildCar(true);
		car.input.setThrottle = 1.0f;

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
		TestCar car = BuildCar(true);
		car.input.setThrottle = 1.0f;
		float end = Time.time + 15.0f;
		while (car.gearbox.currentGear < 3 && Time.time < end)
		{
			EngineHost.Frame();
		}
		Assert.Equal(3, car.gearbox.currentGear);

		// Braking: the rpm falls with the wheels, and each shift down comes once it is below the
		// gearbox's shiftDownRpm.
		car.input.setThrottle = 0.0f;
		car.input.setBrake = 1.0f;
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
		TestCar car = BuildCar(false);
		car.input.setThrottle = 1.0f;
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
}

using UnityEngine;
using Vehicle;

/// <summary>
/// Builds what the scene and the car prefab would hold: a flat ground box, the skid marks and
/// wheels renderer, and a rear-wheel-drive car with its body box, centre of mass, blob shadow and
/// four wheels (each with a mesh whose bounds give the wheel radius).
/// </summary>
public static class VehicleScene
{
	public const float WheelRadius = 0.35f;

	public static ExampleCar Build(Vector3 carPosition, ScriptedCarInput.Phase[] phases)
	{
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0.0f, -0.5f, 0.0f);
		BoxCollider groundBox = ground.AddComponent<BoxCollider>();
		groundBox.size = new Vector3(4000.0f, 1.0f, 4000.0f);

		GameObject skidmarks = new GameObject("Skidmarks");
		skidmarks.AddComponent<MeshFilter>();
		skidmarks.AddComponent<MeshRenderer>();
		skidmarks.AddComponent<SkidmarkManager>();

		new GameObject("Wheels Renderer").AddComponent<WheelsRenderer>();

		GameObject carObject = new GameObject("Car");
		carObject.transform.position = carPosition;
		carObject.AddComponent<Rigidbody>();
		BoxCollider body = carObject.AddComponent<BoxCollider>();
		body.center = new Vector3(0.0f, 0.55f, 0.0f);
		body.size = new Vector3(1.8f, 0.5f, 4.2f);

		ExampleCar car = carObject.AddComponent<ExampleCar>();
		car.phases = phases;
		car.mass = 1200.0f;
		car.suspensionDamper = 3.0f;
		car.tractionType = Car.DriveWheelsType.RearWheelsDrive;
		car.engine = new Engine();
		car.engine.maxTorque = 250.0f;

		GameObject centerOfMass = new GameObject("Center Of Mass");
		centerOfMass.transform.parent = carObject.transform;
		// Over the point that splits the weight 35/65 between the axles, as the springs expect.
		centerOfMass.transform.localPosition = new Vector3(0.0f, 0.2f, -0.39f);
		car.centerOfMass = centerOfMass.transform;

		car.frontWheels = new Transform[] { MakeWheel(carObject, "Wheel FL", -0.8f, 1.3f), MakeWheel(carObject, "Wheel FR", 0.8f, 1.3f) };
		car.rearWheels = new Transform[] { MakeWheel(carObject, "Wheel RL", -0.8f, -1.3f), MakeWheel(carObject, "Wheel RR", 0.8f, -1.3f) };

		GameObject shadow = new GameObject("Shadow");
		shadow.transform.parent = carObject.transform;
		shadow.AddComponent<MeshRenderer>();
		shadow.AddComponent<FakeCarShadow>();

		car.SetupInputs(InputType.AI);
		return car;
	}

	static Transform MakeWheel(GameObject car, string name, float x, float z)
	{
		GameObject wheel = new GameObject(name);
		wheel.transform.parent = car.transform;
		wheel.transform.localPosition = new Vector3(x, 0.0f, z);

		Mesh mesh = new Mesh();
		mesh.bounds = new Bounds(Vector3.zero, new Vector3(0.25f, 2.0f * WheelRadius, 2.0f * WheelRadius));
		wheel.AddComponent<MeshFilter>().sharedMesh = mesh;
		wheel.AddComponent<MeshRenderer>();
		return wheel.transform;
	}
}

using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Blob shadow under a car: each frame it is laid on the ground straight below the car, aligned
/// with the ground and the car's heading and sized to the car's footprint (a unit quad in its XZ
/// plane). With no ground below, its renderer is hidden.
/// </summary>
public class FakeCarShadow : MonoBehaviour
{
	public float maxDistanceToGround = 10.0f;
	public float heightAboveGround = 0.02f;

	Car car;
	Renderer shadowRenderer;

	public Car Car
	{
		get { return car; }
		set { car = value; }
	}

	void Start()
	{
		shadowRenderer = GetComponent<Renderer>();
	}

	void LateUpdate()
	{
		if (car == null)
		{
			return;
		}

		Vector3 down = new Vector3(0.0f, -1.0f, 0.0f);
		RaycastHit hit;
		bool overGround = Physics.Raycast(car.transform.position, down, out hit, maxDistanceToGround);
		if (shadowRenderer != null)
		{
			shadowRenderer.enabled = overGround;
		}
		if (!overGround)
		{
			return;
		}

		transform.position = hit.point + heightAboveGround * hit.normal;
		Quaternion heading = Quaternion.Euler(0.0f, car.transform.eulerAngles.y, 0.0f);
		transform.rotation = Quaternion.FromToRotation(new Vector3(0.0f, 1.0f, 0.0f), hit.normal) * heading;
		transform.localScale = new Vector3(car.carSize.x, 1.0f, car.carSize.z);
	}
}
} // namespace Vehicle

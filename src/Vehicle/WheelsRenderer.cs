using System.Collections.Generic;
using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Scene-wide holder of every car's wheels, found by the cars through the ObjectTracker.
/// </summary>
public class WheelsRenderer : MonoBehaviour
{
	List<Wheel> wheels = new List<Wheel>();

	void Awake()
	{
		ObjectTracker.RegisterObject<WheelsRenderer>(this);
	}

	void OnDestroy()
	{
		ObjectTracker.UnregisterObject<WheelsRenderer>(this);
	}

	public void RegisterWheel(Wheel wheel)
	{
		if (!wheels.Contains(wheel))
		{
			wheels.Add(wheel);
		}
	}
}
} // namespace Vehicle

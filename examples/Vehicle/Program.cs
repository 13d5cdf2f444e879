/*
 * Reads the run length and optional fixed inputs, builds the car scene through EngineHost, then
 * runs frames until the virtual clock passes the run length, printing a status row every half
 * second. The car is set only by the scene builder, so it is read after LoadFirstScene. Bad
 * arguments exit with 2; exceptions recorded by the host give 1.
 */
using System;
using System.Globalization;
using UnityEngine;
using Vehicle;

/// <summary>
/// Drives the game's car on flat ground and prints its state twice a second.
/// Usage: VehicleExample [seconds] [throttle brake steering]. With only the seconds, the car
/// follows fixed phases: full throttle (first 55%), throttle with full steering right (to 70%),
/// the brake (to 95%), then no input; with the three values it holds them the whole run.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		float seconds = 20.0f;
		if (args.Length >= 1 && !TryParse(args[0], out seconds))
		{
			return Usage();
		}

		ScriptedCarInput.Phase[] phases;
		// Two or three arguments fall through to Usage, e.g. "10 1 0".
		if (args.Length == 4)
		{
			float throttle, brake, steering;
			if (!TryParse(args[1], out throttle) || !TryParse(args[2], out brake) || !TryParse(args[3], out steering))
			{
				return Usage();
			}
			phases = new ScriptedCarInput.Phase[] { new ScriptedCarInput.Phase(0.0f, throttle, brake, steering) };
		}
		else if (args.Length <= 1)
		{
			// Phase starts scale with the run length: for 20 s, steering starts at 11 s, braking
			// at 14 s and coasting at 19 s.
			phases = new ScriptedCarInput.Phase[]
			{
				new ScriptedCarInput.Phase(0.0f, 1.0f, 0.0f, 0.0f),
				new ScriptedCarInput.Phase(0.55f * seconds, 1.0f, 0.0f, 1.0f),
				new ScriptedCarInput.Phase(0.7f * seconds, 0.0f, 1.0f, 0.0f),
				new ScriptedCarInput.Phase(0.95f * seconds, 0.0f, 0.0f, 0.0f),
			};
		}
		else
		{
			return Usage();
		}

		EngineHost.Reset();
		EngineHost.Log = line => Console.WriteLine("LOG: " + line);
		ExampleCar car = null;
		EngineHost.RegisterScene("VehicleExample", () => { car = VehicleScene.Build(new Vector3(0.0f, 0.36f, 0.0f), phases); });
		EngineHost.LoadFirstScene("VehicleExample");

		Rigidbody body = car.GetComponent<Rigidbody>();
		WheelSim[] wheels = null;
		Console.WriteLine("   time  speed km/h  gear   rpm  input (thr brk steer)  wheels down  height  heading  position");
		float nextPrint = 0.0f;
		// The 0.001 s margin lets the frame that lands on the run length run despite float
		// rounding.
		while (Time.time <= seconds + 0.001f)
		{
			EngineHost.Frame();
			// The wheels are looked up only after a frame has run, and again while none are found.
			if (wheels == null || wheels.Length == 0)
			{
				wheels = car.GetComponentsInChildren<WheelSim>();
			}
			if (Time.time + 0.0001f >= nextPrint)
			{
				// Adding fixed 0.5 s steps keeps prints on a half-second grid; the 0.0001
				// tolerance absorbs clock drift.
				nextPrint += 0.5f;
				int down = 0;
				foreach (WheelSim wheel in wheels)
				{
					if (wheel.IsGrounded)
					{
						down++;
					}
				}
				ScriptedCarInput.Phase input = car.Input.Current;
				Vector3 pos = car.transform.position;
				float heading = car.transform.eulerAngles.y;
				// Maps yaw from 0..360 to -180..180, rounded to 0.1, e.g. 350.04 gives -10.0;
				// adding 0.0f turns -0 into +0.
				heading = Mathf.Round((heading > 180.0f ? heading - 360.0f : heading) * 10.0f) * 0.1f + 0.0f;
				// Speed in m/s times 3.6 gives km/h.
				Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"{0,6:0.00}s  {1,10:0.0}  {2,4}  {3,5:0}  {4,5:0.0} {5,4:0.0} {6,5:0.0}      {7}/4       {8,5:0.00}  {9,6:0.0}   ({10:0.0}, {11:0.0})",
					Time.time, body.velocity.magnitude * 3.6f, car.gearbox.GearName, car.engine.rpm,
					input.throttle, input.brake, input.steering, down, pos.y, heading, pos.x, pos.z));
			}
		}

		foreach (Exception e in EngineHost.Exceptions)
		{
			Console.WriteLine("exception: " + e);
		}
		return EngineHost.Exceptions.Count == 0 ? 0 : 1;
	}

	static bool TryParse(string s, out float value)
	{
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
	}

	static int Usage()
	{
		Console.Error.WriteLine("usage: VehicleExample [seconds] [throttle brake steering]");
		return 2;
	}
}

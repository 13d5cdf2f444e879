// Stand-in for the Unity engine: Input (legacy input manager) with key state set by the host and per-frame edges, plus KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> requested = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>Stand-in only: presses or releases a key; the change is seen from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				requested.Add(key);
			}
			else
			{
				requested.Remove(key);
			}
		}

		/// <summary>Stand-in only: sets a raw axis value (-1..1) for GetAxisRaw.</summary>
		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = Mathf.Clamp(value, -1f, 1f);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldLastFrame.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldLastFrame.Contains(key); }

		public static bool anyKey { get { return held.Count > 0; } }

		public static float GetAxisRaw(string axisName)
		{
			float v;
			return axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		/// <summary>Called at the start of each frame: the keys set since the last frame become current.</summary>
		internal static void Latch()
		{
			heldLastFrame.Clear();
			heldLastFrame.UnionWith(held);
			held.Clear();
			held.UnionWith(requested);
		}

		internal static void ResetState()
		{
			requested.Clear();
			held.Clear();
			heldLastFrame.Clear();
			axes.Clear();
		}
	}

	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97,
		C = 99,
		D = 100,
		S = 115,
		W = 119,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F3 = 284, F4, F5,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button6 = 356, Joystick1Button7,
		Joystick2Button0 = 370, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button6 = 376, Joystick2Button7,
		Joystick3Button0 = 390, Joystick3Button1, Joystick3Button2, Joystick3Button3, Joystick3Button6 = 396, Joystick3Button7,
		Joystick4Button0 = 410, Joystick4Button1, Joystick4Button2, Joystick4Button3, Joystick4Button6 = 416, Joystick4Button7
	}
}

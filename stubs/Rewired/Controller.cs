// Stand-in for Rewired: Controller (an input device) and Joystick, whose per-action state a caller sets.
using System.Collections.Generic;

namespace Rewired
{
	public class Controller
	{
		private readonly int mId;
		private readonly ControllerType mType;

		public Controller(int id, ControllerType type)
		{
			mId = id;
			mType = type;
		}

		public int id
		{
			get { return mId; }
		}

		public ControllerType type
		{
			get { return mType; }
		}
	}

	/// <summary>
	/// A gamepad. It has no maps: the caller sets its state per action name with SetButton and
	/// SetAxis, and the players it is assigned to read that state.
	/// </summary>
	public class Joystick : Controller
	{
		private readonly Dictionary<string, bool> mButtons = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> mAxes = new Dictionary<string, float>();

		public Joystick(int id)
			: base(id, ControllerType.Joystick)
		{
		}

		/// <summary>
		/// Stand-in only: holds the button bound to actionName down or up.
		/// </summary>
		public void SetButton(string actionName, bool pressed)
		{
			mButtons[actionName] = pressed;
		}

		/// <summary>
		/// Stand-in only: sets the axis bound to actionName (-1..1).
		/// </summary>
		public void SetAxis(string actionName, float value)
		{
			mAxes[actionName] = value;
		}

		internal bool GetActionButton(string actionName)
		{
			bool pressed;
			return mButtons.TryGetValue(actionName, out pressed) && pressed;
		}

		internal float GetActionAxis(string actionName)
		{
			float value;
			return mAxes.TryGetValue(actionName, out value) ? value : 0f;
		}

		internal bool IsActionActive(string actionName)
		{
			return GetActionButton(actionName) || GetActionAxis(actionName) != 0f;
		}
	}
}

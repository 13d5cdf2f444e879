// Stand-in for Rewired: Player, reading actions from the fixed keyboard layout and its assigned joysticks.
using System.Collections.Generic;

namespace Rewired
{
	/// <summary>
	/// Every player reads the keyboard (DefaultKeyboardLayout) while it has it (hasKeyboard, on
	/// from the start) plus the joysticks assigned to it.
	/// Map enabling does not filter input: the game asks for the same action names whichever
	/// map is on.
	/// </summary>
	public class Player
	{
		private readonly bool mIsSystem;
		private readonly ControllerHelper mControllers;

		internal Player(bool isSystem)
		{
			mIsSystem = isSystem;
			mControllers = new ControllerHelper(this);
		}

		public ControllerHelper controllers
		{
			get { return mControllers; }
		}

		internal bool isSystem
		{
			get { return mIsSystem; }
		}

		/// <summary>
		/// Whether any of the player's devices holds the action's button; a level query with no
		/// per-call side effects. Unknown actions read false.
		/// </summary>
		public bool GetButton(string actionName)
		{
			if (mControllers.hasKeyboard && DefaultKeyboardLayout.GetButton(actionName))
			{
				return true;
			}
			foreach (Joystick joystick in mControllers.joystickList)
			{
				if (joystick.GetActionButton(actionName))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The contribution of largest magnitude among the keyboard and the player's joysticks;
		/// unknown actions read 0.
		/// </summary>
		public float GetAxis(string actionName)
		{
			float value = mControllers.hasKeyboard ? DefaultKeyboardLayout.GetAxis(actionName) : 0.0f;
			foreach (Joystick joystick in mControllers.joystickList)
			{
				float joystickValue = joystick.GetActionAxis(actionName);
				if (System.Math.Abs(joystickValue) > System.Math.Abs(value))
				{
					value = joystickValue;
				}
			}
			return value;
		}

		/// <summary>
		/// The devices driving the action now: the keyboard first when a key of the action is
		/// held, then each assigned joystick whose button or axis for it is active.
		/// </summary>
		public IList<InputActionSourceData> GetCurrentInputSources(string actionName)
		{
			List<InputActionSourceData> sources = new List<InputActionSourceData>();
			if (mControllers.hasKeyboard && DefaultKeyboardLayout.IsActionActive(actionName))
			{
				sources.Add(new InputActionSourceData(ReInput.controllers.keyboard));
			}
			foreach (Joystick joystick in mControllers.joystickList)
			{
				if (joystick.IsActionActive(actionName))
				{
					sources.Add(new InputActionSourceData(joystick));
				}
			}
			return sources;
		}

		public class ControllerHelper
		{
			private readonly Player mPlayer;
			private readonly List<Joystick> mJoysticks = new List<Joystick>();
			private readonly MapHelper mMaps = new MapHelper();

			internal ControllerHelper(Player player)
			{
				mPlayer = player;
			}

			public bool hasKeyboard { get; set; } = true;

			public bool hasMouse { get; set; }

			public bool excludeFromControllerAutoAssignment { get; set; }

			public MapHelper maps
			{
				get { return mMaps; }
			}

			internal List<Joystick> joystickList
			{
				get { return mJoysticks; }
			}

			/// <summary>
			/// Assigns a joystick (adding the keyboard changes nothing; hasKeyboard assigns it).
			/// removeFromOtherPlayers takes it from the other players except the system
			/// player, which shares every controller it was given.
			/// </summary>
			public void AddController(Controller controller, bool removeFromOtherPlayers)
			{
				Joystick joystick = controller as Joystick;
				if (joystick == null)
				{
					return;
				}
				if (removeFromOtherPlayers && !mPlayer.isSystem)
				{
					foreach (Player other in ReInput.players.allPlayers)
					{
						if (other != mPlayer && !other.isSystem)
						{
							other.controllers.mJoysticks.Remove(joystick);
						}
					}
				}
				if (!mJoysticks.Contains(joystick))
				{
					mJoysticks.Add(joystick);
				}
			}

			/// <summary>
			/// Assigns the connected joystick with that id; nothing when none has it.
			/// </summary>
			public void AddController<T>(int controllerId, bool removeFromOtherPlayers) where T : Controller
			{
				if (typeof(T).IsAssignableFrom(typeof(Joystick)))
				{
					AddController(ReInput.controllers.GetJoystick(controllerId), removeFromOtherPlayers);
				}
			}

			/// <summary>
			/// Unassigns every joystick, the keyboard and the mouse.
			/// </summary>
			public void ClearAllControllers()
			{
				mJoysticks.Clear();
				hasKeyboard = false;
				hasMouse = false;
			}

			/// <summary>
			/// Map loading and enabling change nothing: every player reads the same action names
			/// whichever map is on.
			/// </summary>
			public class MapHelper
			{
				public void LoadMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName, bool startEnabled)
				{
				}

				public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName)
				{
				}
			}
		}
	}
}

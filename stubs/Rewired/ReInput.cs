// Stand-in for Rewired: ReInput, the static entry point (players ready from the start, joysticks, connected event).
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		public const int SystemPlayerId = 9999999;

		private static readonly PlayerHelper mPlayers = new PlayerHelper();
		private static readonly ControllerHelper mControllers = new ControllerHelper();

		public static PlayerHelper players
		{
			get { return mPlayers; }
		}

		public static ControllerHelper controllers
		{
			get { return mControllers; }
		}

		public static event System.Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;

		/// <summary>
		/// Player 0 and the system player, the same objects on every call.
		/// </summary>
		public class PlayerHelper
		{
			private readonly Player mPlayer0 = new Player(false);
			private readonly Player mSystemPlayer = new Player(true);

			internal PlayerHelper()
			{
			}

			/// <summary>
			/// Player 0, or the system player for SystemPlayerId; null for any other id.
			/// </summary>
			public Player GetPlayer(int playerId)
			{
				if (playerId == 0)
				{
					return mPlayer0;
				}
				if (playerId == SystemPlayerId)
				{
					return mSystemPlayer;
				}
				return null;
			}

			public Player GetSystemPlayer()
			{
				return mSystemPlayer;
			}

			internal IEnumerable<Player> allPlayers
			{
				get
				{
					yield return mPlayer0;
					yield return mSystemPlayer;
				}
			}
		}

		/// <summary>
		/// The connected devices: the keyboard, always there, and the joysticks a caller connected.
		/// </summary>
		public class ControllerHelper
		{
			private readonly Controller mKeyboard = new Controller(0, ControllerType.Keyboard);
			private readonly List<Joystick> mJoysticks = new List<Joystick>();

			internal ControllerHelper()
			{
			}

			public IList<Joystick> Joysticks
			{
				get { return mJoysticks.AsReadOnly(); }
			}

			internal Controller keyboard
			{
				get { return mKeyboard; }
			}

			/// <summary>
			/// The connected joystick with that id, or null.
			/// </summary>
			public Joystick GetJoystick(int joystickId)
			{
				for (int i = 0; i < mJoysticks.Count; ++i)
				{
					if (mJoysticks[i].id == joystickId)
					{
						return mJoysticks[i];
					}
				}
				return null;
			}

			/// <summary>
			/// Stand-in only: connects a joystick (no player gets it automatically) and raises
			/// ControllerConnectedEvent for it. Connecting an id again returns the joystick already
			/// there and raises nothing.
			/// </summary>
			public Joystick ConnectJoystick(int joystickId)
			{
				Joystick joystick = GetJoystick(joystickId);
				if (joystick != null)
				{
					return joystick;
				}
				joystick = new Joystick(joystickId);
				mJoysticks.Add(joystick);
				System.Action<ControllerStatusChangedEventArgs> handlers = ControllerConnectedEvent;
				if (handlers != null)
				{
					handlers(new ControllerStatusChangedEventArgs(joystickId, ControllerType.Joystick));
				}
				return joystick;
			}
		}
	}
}

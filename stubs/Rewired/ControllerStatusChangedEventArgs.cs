// Stand-in for Rewired: ControllerStatusChangedEventArgs, the arguments of the controller connected event.
namespace Rewired
{
	public class ControllerStatusChangedEventArgs
	{
		private readonly string mName;
		private readonly int mControllerId;
		private readonly ControllerType mControllerType;

		public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
		{
			mName = name;
			mControllerId = controllerId;
			mControllerType = controllerType;
		}

		public string name
		{
			get { return mName; }
		}

		public int controllerId
		{
			get { return mControllerId; }
		}

		public ControllerType controllerType
		{
			get { return mControllerType; }
		}
	}
}

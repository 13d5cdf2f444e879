// Stand-in for Rewired: ControllerStatusChangedEventArgs, the arguments of the controller connected event.
namespace Rewired
{
	public class ControllerStatusChangedEventArgs
	{
		private readonly int mControllerId;
		private readonly ControllerType mControllerType;

		public ControllerStatusChangedEventArgs(int controllerId, ControllerType controllerType)
		{
			mControllerId = controllerId;
			mControllerType = controllerType;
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

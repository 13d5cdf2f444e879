// Stand-in for Rewired: InputActionSourceData, one device currently driving an action.
namespace Rewired
{
	public struct InputActionSourceData
	{
		private readonly Controller mController;

		public InputActionSourceData(Controller controller)
		{
			mController = controller;
		}

		public Controller controller
		{
			get { return mController; }
		}

		public ControllerType controllerType
		{
			get { return mController.type; }
		}
	}
}

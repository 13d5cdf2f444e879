// Stand-in for NGUI: UIToggle, a checkbox whose value changes run the onChange callback list a scene wires.
using System.Collections.Generic;

public class UIToggle : UIWidgetContainer
{
	/// <summary>
	/// Run after value changes; wired by the scene to a screen's handler.
	/// </summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue != value)
			{
				mValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}
}

// Stand-in for NGUI: UIButton; OnClick runs the onClick callback list a scene wires, while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
	/// <summary>
	/// Run by OnClick; wired by the scene to a screen's handler.
	/// </summary>
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool mIsEnabled = true;
	private Color mDefaultColor = Color.white;

	/// <summary>
	/// Whether the button takes clicks; false while the component itself is disabled.
	/// </summary>
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	/// <summary>
	/// The colour at rest (stored only; nothing is drawn).
	/// </summary>
	public Color defaultColor
	{
		get { return mDefaultColor; }
		set { mDefaultColor = value; }
	}

	protected virtual void OnEnable()
	{
		// NGUI refreshes the button's visual state here; there is nothing to draw.
	}

	public void OnHover(bool isOver)
	{
		// NGUI would show or drop the highlight here; there is nothing to draw.
	}

	public void OnClick()
	{
		if (isEnabled)
		{
			EventDelegate.Execute(onClick);
		}
	}
}

// Stand-in for NGUI: UIProgressBar, a 0..1 value with background and foreground widgets; changes run onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	/// <summary>
	/// Run after value changes; wired by the scene.
	/// </summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float mValue = 1f;
	private UIWidget mBG;
	private UIWidget mFG;

	/// <summary>
	/// Kept within 0..1.
	/// </summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (mValue != clamped)
			{
				mValue = clamped;
				EventDelegate.Execute(onChange);
			}
		}
	}

	/// <summary>
	/// A child "Background" widget is made on first use when none was assigned.
	/// </summary>
	public UIWidget backgroundWidget
	{
		get
		{
			if (mBG == null)
			{
				mBG = CreateChildWidget("Background");
			}
			return mBG;
		}
		set { mBG = value; }
	}

	/// <summary>
	/// A child "Foreground" widget is made on first use when none was assigned.
	/// </summary>
	public UIWidget foregroundWidget
	{
		get
		{
			if (mFG == null)
			{
				mFG = CreateChildWidget("Foreground");
			}
			return mFG;
		}
		set { mFG = value; }
	}

	private UIWidget CreateChildWidget(string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(transform, false);
		return child.AddComponent<UIWidget>();
	}
}

// Stand-in for NGUI: UILocalize, which shows the translation of its key in the UILabel on the same object.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	/// <summary>
	/// Localization key, assigned by the scene.
	/// </summary>
	public string key;

	private bool mStarted;

	/// <summary>
	/// Sets the label's text to Localization.Get(value): the game assigns the key here to refresh
	/// the translation (a value that is no key is shown as it is).
	/// </summary>
	public string value
	{
		set
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null)
			{
				label.text = Localization.Get(value);
			}
		}
	}

	private void OnEnable()
	{
		if (mStarted)
		{
			Localize();
		}
	}

	private void Start()
	{
		mStarted = true;
		Localize();
	}

	private void Localize()
	{
		if (!string.IsNullOrEmpty(key))
		{
			value = key;
		}
	}
}

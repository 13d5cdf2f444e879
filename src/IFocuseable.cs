/// <summary>
/// A UI element that shows whether it has the menu focus.
/// </summary>
public interface IFocuseable
{
	void Focus(bool focus);

	/// <summary>
	/// Like Focus, but without any transition.
	/// </summary>
	void FocusInstantly(bool focus);
}

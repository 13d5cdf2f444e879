/// <summary>
/// How a UI element fades in and out.
/// </summary>
public enum FadingType
{
	None,
	Alpha,
	Offset,
	QuadraticOffset
}

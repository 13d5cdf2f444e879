/// <summary>
/// Easing curve applied to a 0..1 parameter (see BasicInterpolation). Linear is 0, the value of a
/// field without an initializer.
/// </summary>
public enum InterpolationType
{
	Linear = 0,
	Quadratic,
	Quadratic2,
	BackOut
}

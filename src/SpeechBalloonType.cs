/// <summary>
/// Shape of a speech balloon. The inverted (mirrored in x) kinds come last: a type is inverted when
/// type >= NormalInverted.
/// </summary>
public enum SpeechBalloonType
{
	Normal = 0,
	Large = 1,
	NormalInverted = 2,
	LargeInverted = 3
}

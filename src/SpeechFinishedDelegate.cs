/// <summary>
/// Called when a speech balloon finishes.
/// </summary>
public delegate void SpeechFinishedDelegate();

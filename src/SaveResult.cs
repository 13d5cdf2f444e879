/// <summary>
/// Outcome of a save or load operation.
/// </summary>
public enum SaveResult
{
	Ok,
	ErrorFileNotFound,
	ErrorReading,
	ErrorWriting,
	ErrorSaveTimeout
}

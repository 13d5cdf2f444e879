/// <summary>
/// Severity of a Logger message, from the most detailed to the most serious.
/// </summary>
public enum LogLevel
{
	Verbose,
	Info,
	Warning,
	Error
}

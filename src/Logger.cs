/// <summary>
/// The game's log: messages carry a channel and a level and go to the engine's Debug log.
/// </summary>
public static class Logger
{
	public static void Log(string message)
	{
		// Overloads without a channel pass null, so the message is written with no prefix.
		Write(LogLevel.Info, null, message);
	}

	public static void Log(LogChannels channel, string message)
	{
		Write(LogLevel.Info, channel, message);
	}

	public static void Log(LogLevel level, LogChannels channel, string message)
	{
		Write(level, channel, message);
	}

	public static void LogVerbose(LogChannels channel, string message)
	{
		Write(LogLevel.Verbose, channel, message);
	}

	public static void LogWarning(string message)
	{
		Write(LogLevel.Warning, null, message);
	}

	public static void LogWarning(LogChannels channel, string message)
	{
		Write(LogLevel.Warning, channel, message);
	}

	public static void LogError(LogChannels channel, string message)
	{
		Write(LogLevel.Error, channel, message);
	}

	/// <summary>
	/// A channel, when given, is prefixed in brackets, e.g. "[IO] Error reading ...". Verbose and
	/// Info both go to Debug.Log, so levels below Warning look the same in the output.
	/// </summary>
	static void Write(LogLevel level, LogChannels? channel, string message)
	{
		string text = channel.HasValue ? "[" + channel.Value + "] " + message : message;
		switch (level)
		{
			case LogLevel.Warning:
				UnityEngine.Debug.LogWarning(text);
				break;
			case LogLevel.Error:
				UnityEngine.Debug.LogError(text);
				break;
			default:
				UnityEngine.Debug.Log(text);
				break;
		}
	}
}

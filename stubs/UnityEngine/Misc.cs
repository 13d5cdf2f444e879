// Stand-in for the Unity engine: TextAsset, Debug (logging through EngineHost.Log) and EventSystem.
using System;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text)
		{
			content = text ?? "";
		}

		public string text { get { return content; } }

		public override string ToString()
		{
			return content;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.Write(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			EngineHost.Write("WARNING: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogError(object message)
		{
			EngineHost.Write("ERROR: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogException(Exception exception)
		{
			EngineHost.Write("EXCEPTION: " + exception);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
	}
}

namespace UnityEngine.Assertions
{
	// Nothing of this namespace is used; a type keeps the namespace visible to `using`.
	internal static class NamespaceMarker
	{
	}
}

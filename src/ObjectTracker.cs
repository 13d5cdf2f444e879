using System;
using System.Collections.Generic;

/// <summary>
/// Registry of the game's single-instance objects (managers, controllers), keyed by the type they register as.
/// Objects register in Awake and unregister in OnDestroy; a destroyed object is never returned.
/// </summary>
public static class ObjectTracker
{
	static readonly Dictionary<Type, object> objects = new Dictionary<Type, object>();

	public static void RegisterObject<T>(T obj) where T : class
	{
		if (obj == null)
		{
			return;
		}
		objects[typeof(T)] = obj;
	}

	/// <summary>Removes the entry only when it is still this object (a newer instance may have replaced it).</summary>
	public static void UnregisterObject<T>(T obj) where T : class
	{
		object current;
		if (objects.TryGetValue(typeof(T), out current) && ReferenceEquals(current, obj))
		{
			objects.Remove(typeof(T));
		}
	}

	/// <summary>The object registered as T, or null.</summary>
	public static T GetObject<T>() where T : class
	{
		object current;
		if (objects.TryGetValue(typeof(T), out current))
		{
			UnityEngine.Object unityObj = current as UnityEngine.Object;
			if (ReferenceEquals(unityObj, null) || unityObj != null)
			{
				return (T)current;
			}
			objects.Remove(typeof(T));
		}
		return null;
	}
}

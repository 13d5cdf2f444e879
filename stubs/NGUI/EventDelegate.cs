// Stand-in for NGUI: EventDelegate, one entry of a widget's callback list (a target and method name; a clone keeps a target inside the cloned hierarchy remapped).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	/// <summary>
	/// Target and parameterless method name, resolved when executed (NGUI's inspector form).
	/// </summary>
	public MonoBehaviour target;
	public string methodName;

	/// <summary>Used by Instantiate, which deep-copies callback lists through a parameterless constructor.</summary>
	public EventDelegate()
	{
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public bool Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName))
		{
			return false;
		}
		// Private methods of base classes are included too.
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(target, null);
				return true;
			}
		}
		throw new MissingMethodException(target.GetType().Name, methodName);
	}

	/// <summary>
	/// Runs every entry of the list in order; a null list does nothing.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
			}
		}
	}
}

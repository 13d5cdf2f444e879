// Stand-in for the Unity engine: message dispatch by reflection (Awake, Update, OnTriggerEnter2D, ...), base-class private methods included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		/// <summary>The methods of that name on the class chain: the parameterless one first, then one taking a parameter.</summary>
		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found))
			{
				return found;
			}
			MethodInfo none = null;
			MethodInfo one = null;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int n = m.GetParameters().Length;
					if (n == 0 && none == null)
					{
						none = m;
					}
					else if (n == 1 && one == null)
					{
						one = m;
					}
				}
			}
			found = new MethodInfo[] { none, one };
			cache[(type, name)] = found;
			return found;
		}

		/// <summary>Calls the message on one component; a thrown exception is logged, as Unity does, and the loop goes on.</summary>
		internal static void Send(Component target, string name, object arg = null)
		{
			MethodInfo[] m = Find(target.GetType(), name);
			MethodInfo method;
			object[] args;
			if (m[1] != null && (arg == null ? !m[1].GetParameters()[0].ParameterType.IsValueType : m[1].GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
			{
				method = m[1];
				args = new object[] { arg };
			}
			else if (m[0] != null)
			{
				method = m[0];
				args = null;
			}
			else
			{
				return;
			}
			try
			{
				// Virtual overrides resolve to the most derived one through Invoke.
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.RecordException(e.InnerException ?? e);
			}
		}
	}
}

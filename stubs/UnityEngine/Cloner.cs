// Stand-in for the Unity engine: Instantiate's deep copy of a GameObject hierarchy and its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a GameObject hierarchy in two passes: CloneHierarchy builds the objects, transforms
	/// and empty components and records each original-to-copy pair in a reference-keyed map, then
	/// every component's fields are copied, with references to mapped objects redirected to their
	/// copies. Other assets get a shallow field copy.
	/// </summary>
	internal static class Cloner
	{
		static readonly HashSet<string> stubAssemblies = new HashSet<string> { "UnityEngine", "NGUI", "Rewired" };
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		const int MaxDepth = 8;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (sourceGo == null)
			{
				// Assets: a shallow copy of the fields.
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			PlayerLoop.BeginDeferral();
			GameObject clone;
			try
			{
				clone = CloneHierarchy(sourceGo, null, map);
				clone.name = sourceGo.name + "(Clone)";
				clone.transform.localPosition = sourceGo.transform.position;
				clone.transform.localRotation = sourceGo.transform.rotation;
				clone.transform.localScale = sourceGo.transform.lossyScale;
				if (position.HasValue)
				{
					clone.transform.position = position.Value;
				}
				if (rotation.HasValue)
				{
					clone.transform.rotation = rotation.Value;
				}
				foreach (KeyValuePair<object, object> pair in map)
				{
					if (pair.Key is Component && !(pair.Key is Transform))
					{
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			}
			finally
			{
				PlayerLoop.EndDeferral();
			}
			return original is GameObject ? (Object)clone : (Object)map[original];
		}

		static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name);
			map[source] = go;
			map[source.transform] = go.transform;
			go.layer = source.layer;
			bool active = source.activeSelf;
			if (!active)
			{
				go.SetActive(false);
			}
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.AttachComponent(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				CloneHierarchy(child.gameObject, go.transform, map);
			}
			return go;
		}

		internal static bool IsStub(Type t)
		{
			return stubAssemblies.Contains(t.Assembly.GetName().Name);
		}

		static FieldInfo[] Fields(Type type)
		{
			FieldInfo[] fields;
			if (fieldCache.TryGetValue(type, out fields))
			{
				return fields;
			}
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				bool stub = IsStub(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
					{
						continue;
					}
					if (!stub && !Serializable(f.FieldType))
					{
						continue;
					}
					list.Add(f);
				}
			}
			fields = list.ToArray();
			fieldCache[type] = fields;
			return fields;
		}

		/// <summary>Unity's rules for a game field: primitives, enums, strings, structs, engine objects, [Serializable] classes, and arrays or lists of those.</summary>
		static bool Serializable(Type t)
		{
			// Any struct passes here, while Unity serializes a custom struct only when it is
			// marked [Serializable], so the stub also copies struct fields that Unity would not.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			}
			// A list of lists or of arrays passes here and is copied, while Unity does not
			// serialize such nested collections.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Serializable(t.GetGenericArguments()[0]);
			}
			return IsPlainSerializable(t);
		}

		/// <summary>A [Serializable] class of the game or a stand-in (not a system type, not a delegate).</summary>
		static bool IsPlainSerializable(Type t)
		{
			return t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && !IsSystem(t);
		}

		static bool IsSystem(Type t)
		{
			string asm = t.Assembly.GetName().Name;
			return t.Assembly == typeof(object).Assembly || asm == "System" || asm.StartsWith("System.", StringComparison.Ordinal);
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(source.GetType()))
			{
				f.SetValue(target, CopyValue(f.GetValue(source), map, depth));
			}
		}

		static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			Type t = value.GetType();
			if (t.IsValueType || t == typeof(string) || value is Delegate)
			{
				return value;
			}
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null))
			{
				object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			if (depth >= MaxDepth)
			{
				return value;
			}
			if (t.IsArray)
			{
				Array src = (Array)value;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++)
				{
					dst.SetValue(CopyValue(src.GetValue(i), map, depth + 1), i);
				}
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)value;
				IList dst = (IList)Activator.CreateInstance(t);
				foreach (object item in src)
				{
					dst.Add(CopyValue(item, map, depth + 1));
				}
				return dst;
			}
			if (IsSystem(t))
			{
				// Other collections held by stand-in types: a shallow copy when the type can copy itself.
				try
				{
					return Activator.CreateInstance(t, value);
				}
				catch (Exception)
				{
					return value;
				}
			}
			if (IsPlainSerializable(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(value, copy, map, depth + 1);
				return copy;
			}
			// Other references (plain non-serializable objects held by stand-in types) stay shared.
			return value;
		}
	}
}

// Stand-in for the Unity engine: GameObject, a named, layered, activatable holder of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized]
		internal readonly List<Component> components = new List<Component>();
		[NonSerialized]
		internal string sceneName;
		[NonSerialized]
		internal bool isPrefab;
		[NonSerialized]
		internal bool prefabActive;
		[NonSerialized]
		bool active = true;
		[NonSerialized]
		Transform ownTransform;

		public GameObject(string name)
		{
			this.name = name;
			ownTransform = new Transform();
			ownTransform.gameObject = this;
			components.Add(ownTransform);
			PlayerLoop.Register(this);
		}

		public Transform transform { get { return ownTransform; } }

		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31 and logs an error for
		/// any other value.
		/// </summary>
		public int layer { get; set; }

		/// <summary>For a prefab, the flag its clones get (the prefab itself stays out of the scene).</summary>
		public bool activeSelf { get { return isPrefab ? prefabActive : active; } }

		public bool activeInHierarchy
		{
			get
			{
				if (!active || destroyed)
				{
					return false;
				}
				Transform p = ownTransform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (isPrefab)
			{
				prefabActive = value;
				if (ownTransform.parent != null)
				{
					active = value;
				}
				return;
			}
			if (active == value)
			{
				return;
			}
			active = value;
			PlayerLoop.RefreshActivation(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.requiredType != null && GetComponent(req.requiredType) == null)
				{
					AddComponent(ConcreteType(req.requiredType));
				}
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			PlayerLoop.RefreshActivation(this);
			return c;
		}

		static Type ConcreteType(Type t)
		{
			if (!t.IsAbstract)
			{
				return t;
			}
			// RequireComponent(typeof(Collider2D)) adds a box, as Unity does.
			foreach (Type candidate in t.Assembly.GetTypes())
			{
				if (!candidate.IsAbstract && t.IsAssignableFrom(candidate) && candidate.Name.StartsWith("Box", StringComparison.Ordinal))
				{
					return candidate;
				}
			}
			foreach (Type candidate in t.Assembly.GetTypes())
			{
				if (!candidate.IsAbstract && t.IsAssignableFrom(candidate))
				{
					return candidate;
				}
			}
			return t;
		}

		internal void AttachComponent(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			PlayerLoop.Register(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
			{
				if (!c.destroyed && c is T)
				{
					found.Add((T)(object)c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found, true);
			return found.Count > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found, false);
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = ownTransform; t != null; t = t.parent)
			{
				if (t.gameObject.activeInHierarchy)
				{
					T c = t.gameObject.GetComponent<T>();
					if (c != null)
					{
						return c;
					}
				}
			}
			return default(T);
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (!c.destroyed && c is T)
				{
					found.Add((T)(object)c);
					if (firstOnly)
					{
						return;
					}
				}
			}
			foreach (Transform child in go.ownTransform.children)
			{
				Collect(child.gameObject, includeInactive, found, firstOnly);
				if (firstOnly && found.Count > 0)
				{
					return;
				}
			}
		}

		/// <summary>Calls the named method (with or without the argument) on every component of this object.</summary>
		internal void SendMessageToAll(string methodName, object arg)
		{
			foreach (Component c in components.ToArray())
			{
				if (!c.destroyed)
				{
					Messages.Send(c, methodName, arg);
				}
			}
		}
	}
}

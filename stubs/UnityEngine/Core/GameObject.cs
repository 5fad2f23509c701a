// Stand-in of Unity's GameObject: name, active state, a RectTransform and a list of components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal RectTransform rectTransform;
		internal bool activeSelfValue = true;
		string goName;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			goName = name;
			rectTransform = new RectTransform();
			rectTransform.AttachTo(this);
			components.Add(rectTransform);
			Player.Register(this);
		}

		internal override string GetName()
		{
			return goName;
		}

		internal override void SetName(string value)
		{
			goName = value;
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return rectTransform; }
		}

		public bool activeSelf
		{
			get { return activeSelfValue; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = rectTransform; t != null; t = t.parentValue)
				{
					if (!t.gameObject.activeSelfValue)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
			{
				return;
			}
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			if (!wasActive && activeInHierarchy)
			{
				Player.Activated(this);
			}
			else if (wasActive && !activeInHierarchy)
			{
				Player.Deactivated(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = Player.CreateComponent(this, componentType);
			Serialization.SetDefaults(c);
			Player.Added(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			Collect(this, type, list);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return null;
			}
			Component c = GetComponent(type);
			if (c != null)
			{
				return c;
			}
			foreach (Transform child in rectTransform.children)
			{
				if (!includeInactive && !child.gameObject.activeSelfValue)
				{
					continue;
				}
				c = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, typeof(T), includeInactive, list);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(this, type, includeInactive, list);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = rectTransform; t != null; t = t.parentValue)
			{
				if (!t.gameObject.activeInHierarchy)
				{
					continue;
				}
				Component c = t.gameObject.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		static void Collect<T>(GameObject go, Type type, List<T> list)
		{
			foreach (Component c in go.components)
			{
				if (type.IsInstanceOfType(c))
				{
					list.Add((T)(object)c);
				}
			}
		}

		static void CollectInChildren<T>(GameObject go, Type type, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			Collect(go, type, list);
			foreach (Transform child in go.rectTransform.children)
			{
				CollectInChildren(child.gameObject, type, includeInactive, list);
			}
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.LiveObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options);
		}

	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

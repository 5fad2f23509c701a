// The stand-in's message calls: Unity's message methods (Awake, Update, ...) and SendMessage, found by name by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>>();

		// The methods of that name on the type and its bases, the most derived first.
		static List<MethodInfo> Find(Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			if (!cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, List<MethodInfo>>();
				cache[type] = byName;
			}
			List<MethodInfo> list;
			if (byName.TryGetValue(name, out list))
			{
				return list;
			}
			list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Flags))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
					{
						list.Add(m);
					}
				}
			}
			byName[name] = list;
			return list;
		}

		static void Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				object result = m.Invoke(b, args);
				IEnumerator routine = result as IEnumerator;
				if (routine != null)
				{
					b.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Calls a message method without arguments (Awake, Start, Update ...), if the behaviour has one.
		internal static void Call(MonoBehaviour b, string name)
		{
			foreach (MethodInfo m in Find(b.GetType(), name))
			{
				if (m.GetParameters().Length == 0)
				{
					Invoke(b, m, null);
					return;
				}
			}
		}

		// SendMessage: every MonoBehaviour of an active object with a method of that name, taking the value or nothing.
		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed)
				{
					continue;
				}
				MethodInfo noArg = null;
				MethodInfo oneArg = null;
				foreach (MethodInfo m in Find(b.GetType(), name))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0)
					{
						if (noArg == null)
						{
							noArg = m;
						}
					}
					else if (oneArg == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					{
						oneArg = m;
					}
				}
				if (hasValue && oneArg != null)
				{
					received = true;
					Invoke(b, oneArg, new[] { value });
				}
				else if (noArg != null)
				{
					received = true;
					Invoke(b, noArg, null);
				}
				else if (Find(b.GetType(), name).Count > 0)
				{
					received = true;
					Debug.LogError("Failed to call function " + name + " of class " + b.GetType().Name + ": no overload takes the value sent");
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}
	}
}

// Stand-in of Unity's UnityEvent and UnityAction: runtime listeners called in order, then the stored (persistent) ones; runtime listeners are not cloned.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	[Serializable]
	public abstract class UnityEventBase
	{
		// Runtime listeners: not serialized, so a clone starts with none.
		[NonSerialized]
		protected List<Delegate> m_Calls = new List<Delegate>();

		// The listeners a prefab (a view) stores, copied with it: called after the runtime listeners.
		[SerializeField]
		protected List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		protected void AddCall(Delegate call)
		{
			m_Calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			m_Calls.Remove(call);
		}

		public void RemoveAllListeners()
		{
			m_Calls.Clear();
		}

		// A copy, so listeners may add or remove listeners while being called.
		protected Delegate[] PrepareInvoke()
		{
			return m_Calls.ToArray();
		}

		protected void InvokePersistent(object[] args)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				call.Invoke(args);
			}
		}
	}

	// A stored listener: the public method of that name on the first component of target that has it, given the
	// event's argument, else the stored object argument's component of the parameter's type, else the stored argument, when it takes one.
	[Serializable]
	public class PersistentCall
	{
		public GameObject target;
		public string method;
		public string argument;
		public GameObject objectArgument;

		internal void Invoke(object[] args)
		{
			if (target == null)
			{
				return;
			}
			foreach (Component component in target.GetComponents<Component>())
			{
				foreach (MethodInfo info in component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
				{
					ParameterInfo[] parameters = info.GetParameters();
					if (info.Name != method || parameters.Length > 1)
					{
						continue;
					}
					if (parameters.Length == 0)
					{
						info.Invoke(component, null);
					}
					else if (args.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(args[0]))
					{
						info.Invoke(component, args);
					}
					else if (objectArgument != null && typeof(Component).IsAssignableFrom(parameters[0].ParameterType))
					{
						info.Invoke(component, new object[] { objectArgument.GetComponent(parameters[0].ParameterType) });
					}
					else
					{
						info.Invoke(component, new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) });
					}
					return;
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction)call)();
			}
			InvokePersistent(new object[0]);
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in PrepareInvoke())
			{
				((UnityAction<T0>)call)(arg0);
			}
			InvokePersistent(new object[] { arg0 });
		}
	}
}

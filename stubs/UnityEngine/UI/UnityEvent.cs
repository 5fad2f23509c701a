// Stand-in of Unity's UnityEvent and UnityAction: runtime listeners called in order; listeners are not cloned.
using System;
using System.Collections.Generic;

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
		// Runtime listeners only: not serialized, so a clone starts with none.
		[NonSerialized]
		protected List<Delegate> m_Calls = new List<Delegate>();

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
		}
	}
}

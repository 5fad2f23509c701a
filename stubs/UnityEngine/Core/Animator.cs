// Stand-in of Unity's Animator: holds its parameters; no clips. A view may give it "events" and "length": when code changes
// a parameter's value, the first event is sent to the object at once and the rest after `length` seconds, as clip events would;
// when a bool goes back to false, the clip plays reversed: the last event at once, the others after `length`, last to first.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		[SerializeField]
		List<string> events = new List<string>();
		[SerializeField]
		float length;
		readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

		public void SetBool(string name, bool value)
		{
			bool was;
			parameters.TryGetValue(name, out was);
			parameters[name] = value;
			if (was == value)
			{
				return;
			}
			Changed(!value);
		}

		public void SetTrigger(string name)
		{
			parameters[name] = true;
			Changed(false);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
		}

		internal void Disabled()
		{
			parameters.Clear();
			CancelEvents();
		}

		void CancelEvents()
		{
			Player.CancelTimers(a => a.Target is Pending && ((Pending)a.Target).animator == this);
		}

		void Changed(bool back)
		{
			if (!isActiveAndEnabled)
			{
				return;
			}
			CancelEvents();
			if (events.Count == 0)
			{
				return;
			}
			List<string> clip = new List<string>(events);
			if (back)
			{
				clip.Reverse();
			}
			if (clip.Count > 1)
			{
				Player.After(length, new Pending(this, clip.GetRange(1, clip.Count - 1)).Fire);
			}
			gameObject.SendMessage(clip[0], SendMessageOptions.DontRequireReceiver);
		}

		sealed class Pending
		{
			internal readonly Animator animator;
			internal readonly List<string> names;

			internal Pending(Animator animator, List<string> names)
			{
				this.animator = animator;
				this.names = names;
			}

			internal void Fire()
			{
				foreach (string n in names)
				{
					if (animator.isActiveAndEnabled)
					{
						animator.gameObject.SendMessage(n, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
}

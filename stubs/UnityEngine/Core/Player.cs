// The stand-in's player (not a Unity API): the live objects, the frame loop in Unity's order, and the calls the start and the tests use.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly Stopwatch clock = Stopwatch.StartNew();
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Transform> roots = new List<Transform>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<double, Action>> timers = new List<KeyValuePair<double, Action>>();
		static readonly List<KeyValuePair<double, Object>> destroys = new List<KeyValuePair<double, Object>>();
		static readonly List<Action> posted = new List<Action>();
		static GameObject templates;
		static double lastFrame = -1;
		static bool inFrame;
		static bool quitPending;

		public const double FrameSeconds = 1.0 / 60.0;

		// Raised once when Application.Quit takes effect, after OnApplicationQuit.
		public static event Action Quitting;

		public static bool IsQuitting { get; private set; }

		// Runs one frame: posted actions, Start, FixedUpdate, Update, coroutines, timers, LateUpdate, end of frame, destroys.
		public static void Frame()
		{
			if (inFrame)
			{
				return;
			}
			inFrame = true;
			try
			{
				BeginFrame();
				List<Action> actions;
				lock (posted)
				{
					actions = new List<Action>(posted);
					posted.Clear();
				}
				foreach (Action a in actions)
				{
					Guard(a);
				}
				RunStarts();
				CallAll("FixedUpdate");
				CallAll("Update");
				Coroutines.Resume(false);
				RunTimers();
				CallAll("LateUpdate");
				Coroutines.Resume(true);
				RunDestroys();
			}
			finally
			{
				inFrame = false;
			}
			if (quitPending)
			{
				DoQuit();
			}
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !IsQuitting; i++)
			{
				Frame();
			}
		}

		public static void RunFor(double seconds)
		{
			RunUntil(() => false, seconds);
		}

		// Runs frames at about 60 a second until cond is true (true) or the time is out (false).
		public static bool RunUntil(Func<bool> cond, double timeoutSeconds)
		{
			double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
			while (true)
			{
				if (cond())
				{
					return true;
				}
				if (IsQuitting || clock.Elapsed.TotalSeconds >= end)
				{
					return false;
				}
				PacedFrame();
			}
		}

		// Runs frames at about 60 a second until Application.Quit.
		public static void Run()
		{
			while (!IsQuitting)
			{
				PacedFrame();
			}
		}

		static void PacedFrame()
		{
			double start = clock.Elapsed.TotalSeconds;
			Frame();
			double rest = FrameSeconds - (clock.Elapsed.TotalSeconds - start);
			if (rest > 0)
			{
				Thread.Sleep(TimeSpan.FromSeconds(rest));
			}
		}

		// Runs the action on the main thread at the start of the next frame (for a console thread).
		public static void Post(Action action)
		{
			lock (posted)
			{
				posted.Add(action);
			}
		}

		// The key goes down at the next frame (GetKeyDown and GetKey true) and up at the one after (GetKeyUp true).
		public static void PressKey(KeyCode key)
		{
			Input.Press(key);
		}

		// For a scene the start builds: serialized defaults and placeholders for the whole tree, as for a loaded object.
		// Build the root inactive, call Loaded, then SetActive(true), so that fields are set before Awake, as in Unity.
		public static void Loaded(GameObject root)
		{
			Serialization.Load(root);
		}

		// For tests: destroys every live object (OnDestroy runs), drops pending coroutines, timers and destroys, clears Quit and key presses, reloads PlayerPrefs from its file. Loaded views stay cached.
		public static void Reset()
		{
			foreach (Transform t in roots.ToArray())
			{
				if (t.gameObject != templates)
				{
					DestroyNow(t.gameObject);
				}
			}
			Coroutines.Clear();
			timers.Clear();
			destroys.Clear();
			lock (posted)
			{
				posted.Clear();
			}
			Input.Clear();
			IsQuitting = false;
			quitPending = false;
			PlayerPrefs.Load();
		}

		static void BeginFrame()
		{
			double now = clock.Elapsed.TotalSeconds;
			double dt = lastFrame < 0 ? FrameSeconds : now - lastFrame;
			lastFrame = now;
			// Unity caps a frame's delta time at a third of a second.
			Time.deltaTime = (float)Math.Min(dt, 1.0 / 3.0);
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.BeginFrame();
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		static bool Runs(MonoBehaviour b)
		{
			return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (b.awoken && !b.started && Runs(b))
					{
						b.started = true;
						any = true;
						Messages.Call(b, "Start");
					}
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.started && Runs(b))
				{
					Messages.Call(b, message);
				}
			}
		}

		internal static void After(double seconds, Action action)
		{
			timers.Add(new KeyValuePair<double, Action>(Time.time + seconds, action));
		}

		internal static void CancelTimers(Predicate<Action> match)
		{
			timers.RemoveAll(kv => match(kv.Value));
		}

		static void RunTimers()
		{
			foreach (KeyValuePair<double, Action> kv in timers.ToArray())
			{
				if (kv.Key <= Time.time && timers.Remove(kv))
				{
					Guard(kv.Value);
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroys.Add(new KeyValuePair<double, Object>(Time.time + t, obj));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<double, Object> kv in destroys.ToArray())
			{
				if (kv.Key <= Time.time && destroys.Remove(kv))
				{
					DestroyNow(kv.Value);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component k in g.components.ToArray())
					{
						CallOnDestroy(k);
					}
				}
				if (go.transform.parentValue != null)
				{
					go.transform.parentValue.children.Remove(go.transform);
				}
				else
				{
					roots.Remove(go.transform);
				}
				foreach (GameObject g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
					foreach (Component k in g.components)
					{
						k.destroyed = true;
						MonoBehaviour b = k as MonoBehaviour;
						if (b != null)
						{
							behaviours.Remove(b);
						}
					}
				}
			}
			else if (c != null)
			{
				if (c is Transform)
				{
					return;
				}
				CallOnDestroy(c);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null)
				{
					behaviours.Remove(b);
				}
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void CallOnDestroy(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awoken && !b.destroyed)
			{
				Messages.Call(b, "OnDestroy");
			}
		}

		static void Collect(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform.children)
			{
				Collect(t.gameObject, list);
			}
		}

		internal static void Quit()
		{
			if (IsQuitting)
			{
				return;
			}
			IsQuitting = true;
			quitPending = true;
			if (!inFrame)
			{
				DoQuit();
			}
		}

		// Quit takes effect at the end of the frame: OnApplicationQuit, Quitting, PlayerPrefs saved, every object destroyed.
		static void DoQuit()
		{
			quitPending = false;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
				{
					Messages.Call(b, "OnApplicationQuit");
				}
			}
			if (Quitting != null)
			{
				Guard(Quitting);
			}
			PlayerPrefs.Save();
			foreach (Transform t in roots.ToArray())
			{
				if (t.gameObject != templates)
				{
					DestroyNow(t.gameObject);
				}
			}
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			roots.Add(go.transform);
		}

		internal static void AddRoot(GameObject go)
		{
			roots.Add(go.transform);
		}

		internal static void RemoveRoot(GameObject go)
		{
			roots.Remove(go.transform);
		}

		internal static List<Transform> RootTransforms()
		{
			return roots;
		}

		internal static GameObject[] LiveObjects()
		{
			return objects.ToArray();
		}

		// The hidden, inactive parent of the views that Resources loads: they are templates, never live.
		internal static GameObject Templates
		{
			get
			{
				if (templates == null)
				{
					templates = new GameObject("[Resources]");
					templates.activeSelfValue = false;
				}
				return templates;
			}
		}

		internal static bool IsTemplate(GameObject go)
		{
			return templates != null && go.transform.root == templates.transform;
		}

		// Active objects (or their components) of a type, in creation order.
		internal static Object[] FindLive(Type type, bool firstOnly)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c))
					{
						found.Add(c);
					}
				}
				if (firstOnly && found.Count > 0)
				{
					break;
				}
			}
			return found.ToArray();
		}

		// Any object of the scene, active or not, carrying the component type (templates excluded).
		internal static Component FindInScene(Type type)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (IsTemplate(go))
				{
					continue;
				}
				Component c = go.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				return go.transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.AttachTo(go);
			go.components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				behaviours.Add(b);
			}
			return c;
		}

		// A component was added by AddComponent: Awake now if its object is active.
		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && !b.awoken && b.gameObject.activeInHierarchy)
			{
				b.awoken = true;
				Messages.Call(b, "Awake");
			}
		}

		// An object became inactive in the hierarchy: its coroutines stop and its Animators forget their parameters, as in Unity.
		internal static void Deactivated(GameObject go)
		{
			Coroutines.StopInactive();
			foreach (Animator a in go.GetComponentsInChildren<Animator>(true))
			{
				a.Disabled();
			}
		}

		// An object became active in the hierarchy: Awake on every component of the tree not yet awoken.
		internal static void Activated(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !b.destroyed && go.activeInHierarchy)
				{
					b.awoken = true;
					Messages.Call(b, "Awake");
				}
			}
			foreach (Transform t in go.transform.children.ToArray())
			{
				if (t.gameObject.activeSelfValue)
				{
					Activated(t.gameObject);
				}
			}
		}
	}
}

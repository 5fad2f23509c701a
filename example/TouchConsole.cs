// The touch console: in place of a screen and fingers, reads commands from standard input while the frame loop runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class TouchConsole
{
	public const string Help = "pages | show PAGE | type PAGE FIELD TEXT | check PAGE BOX | tap PAGE|MainController METHOD [ARG...] | press PAGE[/ROW] BUTTON | key KEY | wait SECONDS | quit";

	// Reads lines on a thread of its own; each command runs on the main thread between frames.
	public static void Start()
	{
		var thread = new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] words = Split(line);
				if (words.Length == 0)
				{
					continue;
				}
				if (words[0] == "wait")
				{
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
					continue;
				}
				var done = new ManualResetEvent(false);
				Player.Post(() =>
				{
					try
					{
						Console.WriteLine(Run(words));
					}
					catch (Exception e)
					{
						Console.WriteLine("console: " + (e.InnerException ?? e).Message);
					}
					done.Set();
				});
				done.WaitOne();
			}
		});
		thread.IsBackground = true;
		thread.Start();
	}

	public static string Run(params string[] words)
	{
		switch (words[0])
		{
			case "pages":
				// The pages, and the connect-error indicator while it shows.
				UILoading loading = UnityEngine.Object.FindObjectOfType<UILoading>();
				return string.Join("\n", Pages().Select(p => "page " + p.name)) + (loading != null && loading.connectError.activeSelf ? "\nindicator connectError" : "");
			case "show":
				return Show(Page(words[1]));
			case "type":
				Field(Page(words[1]), words[2]).text = words.Length > 3 ? words[3] : string.Empty;
				return "typed";
			case "check":
				// A finger on the box: its click flips it and reaches the box's other click handlers.
				Toggle toggle = Box(Page(words[1]), words[2]);
				ExecuteEvents.Execute(toggle.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
				return toggle.isOn ? "checked" : "unchecked";
			case "tap":
				return Tap(words[1], words[2], words.Skip(3).ToArray());
			case "press":
				return Press(words[1], words[2]);
			case "key":
				Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				return "pressed " + words[1];
			case "quit":
				UnityEngine.Application.Quit();
				return "quit";
		}
		return Help;
	}

	// The open pages: the active children of the three UI roots.
	public static List<GameObject> Pages()
	{
		var pages = new List<GameObject>();
		foreach (Component root in new Component[] { UnityEngine.Object.FindObjectOfType<UIRoot3D>(), UnityEngine.Object.FindObjectOfType<UIRoot>(), UnityEngine.Object.FindObjectOfType<UIRootModal>() })
		{
			foreach (Transform child in root.transform)
			{
				if (child.gameObject.activeSelf)
				{
					pages.Add(child.gameObject);
				}
			}
		}
		// The scene's splitter and loading screen.
		pages.Add(UnityEngine.Object.FindObjectOfType<UISplitter>().gameObject);
		pages.Add(UnityEngine.Object.FindObjectOfType<UILoading>().gameObject);
		// The face of the cube that shows, with its items.
		Cube cube = UnityEngine.Object.FindObjectOfType<Cube>();
		if (cube != null && Cube.active)
		{
			foreach (Transform child in cube.rootInterface)
			{
				pages.Add(child.gameObject);
			}
		}
		// Jarvis's root items while they show.
		Jarvis jarvis = UnityEngine.Object.FindObjectOfType<Jarvis>();
		if (jarvis != null && jarvis.rootInterface.gameObject.activeSelf)
		{
			pages.Add(jarvis.gameObject);
		}
		return pages;
	}

	public static GameObject Page(string name)
	{
		GameObject page = Pages().LastOrDefault(p => p.name == name) ?? Pages().LastOrDefault(p => p.name.StartsWith(name));
		if (page == null)
		{
			throw new ArgumentException("no open page " + name);
		}
		return page;
	}

	// What a page shows: its texts, input fields and buttons.
	public static string Show(GameObject page)
	{
		var lines = new List<string>();
		foreach (Text text in page.GetComponentsInChildren<Text>())
		{
			if (text.text != string.Empty && text.GetComponentInParent<InputField>() == null)
			{
				lines.Add("text " + text.name + ": " + text.text);
			}
		}
		foreach (InputField field in page.GetComponentsInChildren<InputField>())
		{
			// With the field's check icons that show (a page's own input checks).
			string icons = string.Join(" ", field.GetComponentsInChildren<Image>().Select(i => i.name));
			lines.Add("field " + Name(field) + ": " + field.text + (icons.Length > 0 ? " [" + icons + "]" : ""));
		}
		foreach (Toggle toggle in page.GetComponentsInChildren<Toggle>())
		{
			lines.Add("box " + Name(toggle) + ": " + (toggle.isOn ? "on" : "off"));
		}
		foreach (Button button in page.GetComponentsInChildren<Button>())
		{
			lines.Add("button " + Name(button) + (button.interactable ? "" : " (disabled)"));
		}
		return string.Join("\n", lines);
	}

	// A control is named by the Caltevex control that holds it, else by its own object.
	static string Name(Component control)
	{
		var holder = control.GetComponentInParent<Caltevex.UIComponent>();
		return holder != null ? holder.name : control.name;
	}

	static InputField Field(GameObject page, string name)
	{
		foreach (InputField field in page.GetComponentsInChildren<InputField>())
		{
			if (Name(field) == name || field.name == name)
			{
				return field;
			}
		}
		throw new ArgumentException("no field " + name);
	}

	// A check box, named as a field is: a click on it flips it.
	static Toggle Box(GameObject page, string name)
	{
		foreach (Toggle toggle in page.GetComponentsInChildren<Toggle>())
		{
			if (Name(toggle) == name || toggle.name == name)
			{
				return toggle;
			}
		}
		throw new ArgumentException("no box " + name);
	}

	// Calls the handler a page's button would call: a public method of a component on the page, or MainController's navigation.
	// PAGE/ROW taps the row (a list item) named ROW or showing the text ROW.
	static string Tap(string target, string method, string[] args)
	{
		if (target == "MainController")
		{
			return Invoke(null, typeof(MainController), method, args);
		}
		string[] parts = target.Split(new[] { '/' }, 2);
		foreach (MonoBehaviour component in Page(parts[0]).GetComponentsInChildren<MonoBehaviour>())
		{
			if (parts.Length == 2 && !IsRow(component.transform, parts[1]))
			{
				continue;
			}
			if (component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Any(m => m.Name == method && m.GetParameters().Length == args.Length))
			{
				return Invoke(component, component.GetType(), method, args);
			}
		}
		throw new ArgumentException("no handler " + method + " on " + target);
	}

	// Presses a button as a finger would (a click: its onClick, if it is active and enabled): the page's button named as `show` lists it
	// or showing the text BUTTON; PAGE/ROW presses the one nearest to the row named ROW or showing the text ROW.
	static string Press(string target, string name)
	{
		string[] parts = target.Split(new[] { '/' }, 2);
		Transform page = Page(parts[0]).transform;
		Button button = page.GetComponentsInChildren<Button>()
			.Where(b => Name(b) == name || b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name))
			.OrderBy(b => parts.Length == 2 ? RowDistance(b.transform, page, parts[1]) : 0).FirstOrDefault();
		if (button == null || (parts.Length == 2 && RowDistance(button.transform, page, parts[1]) == int.MaxValue))
		{
			throw new ArgumentException("no button " + name + " on " + target);
		}
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
		return button.interactable ? "pressed " + name : name + " is disabled";
	}

	// How many levels up from a control its row is (an object named ROW or showing the text ROW), below the page.
	static int RowDistance(Transform control, Transform page, string row)
	{
		int up = 0;
		for (Transform t = control; t != page; t = t.parent, up++)
		{
			if (IsRow(t, row))
			{
				return up;
			}
		}
		return int.MaxValue;
	}

	// Whether the object is the row named ROW or showing the text ROW.
	static bool IsRow(Transform t, string row)
	{
		return t.name == row || t.GetComponentsInChildren<Text>().Any(x => x.text == row);
	}

	static string Invoke(object target, Type type, string method, string[] args)
	{
		BindingFlags flags = BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance);
		MethodInfo info = type.GetMethods(flags).First(m => m.Name == method && m.GetParameters().Length == args.Length);
		ParameterInfo[] parameters = info.GetParameters();
		var values = new object[args.Length];
		for (int i = 0; i < args.Length; i++)
		{
			Type p = parameters[i].ParameterType;
			values[i] = p.IsEnum ? Enum.Parse(p, args[i]) : typeof(Component).IsAssignableFrom(p) ? Control((Component)target, p, args[i]) : Convert.ChangeType(args[i], p, CultureInfo.InvariantCulture);
		}
		info.Invoke(target, values);
		return "tapped " + method;
	}

	// A control that a button passes to its handler (itself): the control of that type on the handler's screen named so or showing that text.
	static Component Control(Component handler, Type type, string name)
	{
		foreach (Component control in handler.transform.root.gameObject.GetComponentsInChildren(type, false))
		{
			Text text = control.GetComponentInChildren<Text>();
			if (control.name == name || (text != null && text.text == name))
			{
				return control;
			}
		}
		throw new ArgumentException("no " + type.Name + " " + name);
	}

	// Words split at spaces; "double quotes" keep a word with spaces.
	static string[] Split(string line)
	{
		var words = new List<string>();
		string[] parts = line.Split('"');
		for (int i = 0; i < parts.Length; i++)
		{
			if (i % 2 == 1)
			{
				words.Add(parts[i]);
			}
			else
			{
				words.AddRange(parts[i].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			}
		}
		return words.ToArray();
	}
}

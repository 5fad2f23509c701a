/*
 * The app's event bus: listeners are kept per EventName in the order they were added, and
 * SendEvent calls them at once with the argument array. A listener may add listeners and send
 * events while a dispatch runs. There is no removal: a listener whose target is a destroyed Unity
 * object is skipped and dropped.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class EventDispatcher
{
	class Listener
	{
		public Delegate handler;
		public Action<object[]> call;
	}

	// Слушатели каждого события, в порядке добавления
	static Dictionary<EventName, List<Listener>> listeners = new Dictionary<EventName, List<Listener>>();

	// Слушатель без параметров
	public static void Add(EventName name, Action listener)
	{
		AddListener(name, listener, delegate (object[] args) { listener(); });
	}

	// Слушатель получает весь массив аргументов
	public static void Add(EventName name, Action<object[]> listener)
	{
		AddListener(name, listener, listener);
	}

	// Слушатель с одним параметром bool (MarketInfoPage.ShowInfo)
	public static void Add(EventName name, Action<bool> listener)
	{
		Add<bool>(name, listener);
	}

	// Слушатель с одним типизированным параметром: первый аргумент события, а при его отсутствии
	// значение параметра по умолчанию; для object[] - весь массив аргументов
	public static void Add<T>(EventName name, Action<T> listener)
	{
		AddListener(name, listener, delegate (object[] args)
		{
			if (typeof(T) == typeof(object[]))
			{
				listener((T)(object)args);
			}
			else
			{
				listener(Argument(listener, args));
			}
		});
	}

	public static void SendEvent(EventName name, params object[] args)
	{
		if (args == null)
		{
			args = new object[0];
		}

		List<Listener> list;
		if (!listeners.TryGetValue(name, out list))
		{
			return;
		}

		// Копия списка: слушатели могут добавлять слушателей во время рассылки
		foreach (Listener listener in list.ToArray())
		{
			if (IsDestroyed(listener.handler))
			{
				list.Remove(listener);
				continue;
			}

			try
			{
				listener.call(args);
			}
			catch (Exception e)
			{
				Debug.LogError("EventDispatcher " + name + ": " + e);
			}
		}
	}

	static void AddListener(EventName name, Delegate handler, Action<object[]> call)
	{
		List<Listener> list;
		if (!listeners.TryGetValue(name, out list))
		{
			list = new List<Listener>();
			listeners[name] = list;
		}

		Listener listener = new Listener();
		listener.handler = handler;
		listener.call = call;
		list.Add(listener);
	}

	static T Argument<T>(Action<T> listener, object[] args)
	{
		if (args.Length > 0 && args[0] is T)
		{
			return (T)args[0];
		}

		ParameterInfo parameter = listener.Method.GetParameters()[0];
		if (parameter.HasDefaultValue)
		{
			return (T)parameter.DefaultValue;
		}
		return default(T);
	}

	// Уничтоженный объект Unity равен null, хотя ссылка на него жива
	static bool IsDestroyed(Delegate handler)
	{
		UnityEngine.Object target = handler.Target as UnityEngine.Object;
		return !ReferenceEquals(target, null) && target == null;
	}
}

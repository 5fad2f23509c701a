/*
 * The table and checks shared by the Messenger classes: one delegate per event name. A broadcast
 * with no listener passes by default, as AgentManager broadcasts on_load_dialog_info that nobody
 * listens to.
 */
using System;
using System.Collections.Generic;

public static class MessengerInternal
{
	public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	public static MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

	// Заводит запись события, чтобы Messenger мог прочитать её индексатором
	public static void OnListenerAdding(string eventType, Delegate listener)
	{
		if (!eventTable.ContainsKey(eventType))
		{
			eventTable.Add(eventType, null);
		}
	}

	public static void OnListenerRemoving(string eventType, Delegate listener)
	{
	}

	// Событие без слушателей удаляется из таблицы
	public static void OnListenerRemoved(string eventType)
	{
		if (eventTable.ContainsKey(eventType) && eventTable[eventType] == null)
		{
			eventTable.Remove(eventType);
		}
	}

	public static void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
		{
			throw new Exception("Broadcasting message " + eventType + " but no listener found");
		}
	}

	public static Exception CreateBroadcastSignatureException(string eventType)
	{
		return new Exception("Broadcasting message " + eventType + " but listeners have a different signature than the broadcaster");
	}
}

using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Routes events with no arguments by name through the delegate table in MessengerInternal, which
/// all the Messenger classes share. Handlers are combined into and removed from the delegate stored
/// under each name, and Broadcast calls that delegate.
/// </summary>
public static class Messenger
{
	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

	//No parameters
	public static void AddListener(string eventType, Callback handler)
	{
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The indexer read requires an entry for eventType to exist once OnListenerAdding returns.
		eventTable[eventType] = (Callback)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, Callback handler)
	{
		if (eventTable.ContainsKey(eventType))
		{
			MessengerInternal.OnListenerRemoving(eventType, handler);	
			eventTable[eventType] = (Callback)eventTable[eventType] - handler;
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType)
	{
		Broadcast(eventType, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d))
		{
			// A handler stored under this name through a Messenger class that takes arguments
			// fails this cast, which throws.
			Callback callback = d as Callback;
			if (callback != null)
			{
				callback();
			}
			else
			{
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}			
	}
}

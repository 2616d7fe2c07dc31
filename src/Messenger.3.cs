/*
 * Routes two-argument events by name through the delegate table shared with MessengerInternal and
 * the other Messenger classes. AddListener adds a handler to the delegate stored under a name, and
 * RemoveListener takes one away, calling MessengerInternal hooks around each change. Broadcast
 * invokes whatever is stored under that name.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// Messenger with 2 parameters
public static class Messenger<T, U>
{
	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;
	
	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T, U> handler)
	{
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The indexer read requires an entry for eventType to exist once OnListenerAdding returns.
		eventTable[eventType] = (_MessengerCallbacks.Callback<T, U>)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T, U> handler)
	{
		if (eventTable.ContainsKey(eventType))
		{
			MessengerInternal.OnListenerRemoving(eventType, handler);	
			eventTable[eventType] = (_MessengerCallbacks.Callback<T, U>)eventTable[eventType] - handler;
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2)
	{
		Broadcast(eventType, arg1, arg2, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		// If the name has no entry at all, the broadcast does nothing beyond the OnBroadcasting
		// call.
		if (eventTable.TryGetValue(eventType, out d))
		{
			// If the name was registered through a different arity, for example Messenger<T>, the
			// cast fails and the broadcast throws.
			_MessengerCallbacks.Callback<T, U> callback = d as _MessengerCallbacks.Callback<T, U>;
			
			if (callback != null)
			{
				callback(arg1, arg2);
			}
			else
			{
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}			
	}
}

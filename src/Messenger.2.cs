/*
 * Routes one-argument events by name through the dictionary shared with MessengerInternal, so
 * every arity of Messenger reads and writes the same table. Adding and removing listeners combine
 * or subtract delegates in that table, calling MessengerInternal hooks around each change.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// Messenger with 1 parameter
public static class Messenger<T>
{
	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T> handler)
	{
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The indexer read requires an entry for eventType to exist once OnListenerAdding returns.
		eventTable[eventType] = (_MessengerCallbacks.Callback<T>)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T> handler)
	{
		if (eventTable.ContainsKey(eventType))
		{
			MessengerInternal.OnListenerRemoving(eventType, handler);	
			eventTable[eventType] = (_MessengerCallbacks.Callback<T>)eventTable[eventType] - handler;
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}

	public static void Broadcast(string eventType, T arg1)
	{
		Broadcast(eventType, arg1, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d))
		{
			// The cast yields null when the name holds a delegate of another signature, which
			// raises the exception below.
			_MessengerCallbacks.Callback<T> callback = d as _MessengerCallbacks.Callback<T>;
			
			if (callback != null)
			{
				callback(arg1);
			}
			else
			{
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}			
	}
}

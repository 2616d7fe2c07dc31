/*
 * Routes three-argument events by name through the delegate table shared with MessengerInternal,
 * so a name registered here can clash with the same name used at another arity. Listeners are
 * combined into and subtracted from the stored delegate, with MessengerInternal hooks called
 * around each change. Broadcast invokes the stored delegate with all three values.
 */
using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// Messenger with 3 parameters
public static class Messenger<T, U, V>
{
	private static Dictionary<string, Delegate> eventTable = MessengerInternal.eventTable;

	public static void AddListener(string eventType, _MessengerCallbacks.Callback<T, U, V> handler)
	{
		MessengerInternal.OnListenerAdding(eventType, handler);
		// The indexer read requires an entry for eventType to exist once OnListenerAdding returns.
		eventTable[eventType] = (_MessengerCallbacks.Callback<T, U, V>)eventTable[eventType] + handler;
	}

	public static void RemoveListener(string eventType, _MessengerCallbacks.Callback<T, U, V> handler)
	{
		if (eventTable.ContainsKey(eventType))
		{
			MessengerInternal.OnListenerRemoving(eventType, handler);	
			// The subtraction happens only for a name that already has an entry, and
			// OnListenerRemoved runs after it.
			eventTable[eventType] = (_MessengerCallbacks.Callback<T, U, V>)eventTable[eventType] - handler;
			MessengerInternal.OnListenerRemoved(eventType);
		}
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3)
	{
		Broadcast(eventType, arg1, arg2, arg3, MessengerInternal.DEFAULT_MODE);
	}
	
	public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode)
	{
		MessengerInternal.OnBroadcasting(eventType, mode);
		Delegate d;
		if (eventTable.TryGetValue(eventType, out d))
		{
			// A stored delegate whose signature differs from Callback<T, U, V> makes the cast
			// return null and the broadcast throw.
			_MessengerCallbacks.Callback<T, U, V> callback = d as _MessengerCallbacks.Callback<T, U, V>;
			
			if (callback != null)
			{
				callback(arg1, arg2, arg3);
			}
			else
			{
				throw MessengerInternal.CreateBroadcastSignatureException(eventType);
			}
		}			
	}
}

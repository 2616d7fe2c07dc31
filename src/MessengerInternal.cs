using System;
using System.Collections.Generic;

/// <summary>
/// The checks that every Messenger variant runs around its shared table of listeners.
/// </summary>
public static class MessengerInternal
{
	/// <summary>
	/// One table for every variant, keyed by event name; an entry lives while it has listeners.
	/// </summary>
	public static readonly Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

	/// <summary>
	/// Many events are broadcast whether or not anything listens, so by default nobody has to.
	/// </summary>
	public static readonly MessengerMode DEFAULT_MODE = MessengerMode.DONT_REQUIRE_LISTENER;

	/// <summary>
	/// Makes sure the event has an entry, and refuses a listener whose signature differs from the
	/// listeners already there.
	/// </summary>
	public static void OnListenerAdding(string eventType, Delegate listenerBeingAdded)
	{
		Delegate current;
		if (!eventTable.TryGetValue(eventType, out current))
		{
			eventTable.Add(eventType, null);
		}
		else if (current != null && current.GetType() != listenerBeingAdded.GetType())
		{
			throw new ListenerException(string.Format("Listener for event {0} has signature {1}, but its listeners have {2}.",
				eventType, listenerBeingAdded.GetType().Name, current.GetType().Name));
		}
	}

	/// <summary>
	/// Refuses to remove from an event that has no listeners or whose listeners have another
	/// signature.
	/// </summary>
	public static void OnListenerRemoving(string eventType, Delegate listenerBeingRemoved)
	{
		Delegate current;
		eventTable.TryGetValue(eventType, out current);
		if (current == null)
		{
			throw new ListenerException(string.Format("Event {0} has no listeners to remove.", eventType));
		}
		if (current.GetType() != listenerBeingRemoved.GetType())
		{
			throw new ListenerException(string.Format("Listener for event {0} has signature {1}, but its listeners have {2}.",
				eventType, listenerBeingRemoved.GetType().Name, current.GetType().Name));
		}
	}

	public static void OnListenerRemoved(string eventType)
	{
		if (eventTable[eventType] == null)
		{
			eventTable.Remove(eventType);
		}
	}

	public static void OnBroadcasting(string eventType, MessengerMode mode)
	{
		if (mode == MessengerMode.REQUIRE_LISTENER && !eventTable.ContainsKey(eventType))
		{
			throw new BroadcastException(string.Format("Event {0} was broadcast, but nothing listens to it.", eventType));
		}
	}

	public static BroadcastException CreateBroadcastSignatureException(string eventType)
	{
		return new BroadcastException(string.Format("Event {0} was broadcast with a signature its listeners do not have.", eventType));
	}

	public class ListenerException : Exception
	{
		public ListenerException(string message) : base(message)
		{
		}
	}

	public class BroadcastException : Exception
	{
		public BroadcastException(string message) : base(message)
		{
		}
	}
}

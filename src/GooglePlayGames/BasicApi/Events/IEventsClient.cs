namespace GooglePlayGames.BasicApi.Events
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Contains a summary of event achievements, for use in the multiplayer
    /// flows.  To query the most up to date information, use
    /// GetPlayerEvent or FetchSelfEvents.
    /// </summary>
    public interface IEventsClient
    {
        /// <summary>
        /// Fetches all events associated with the current user.
        /// </summary>
        /// <param name="source">Whether to use a cached version of the data</param>
        /// <param name="callback">The callback to invoke when the query returns.</param>
        void FetchAllEvents(DataSource source,
                            Action<ResponseStatus, List<IEvent>> callback);

        /// <summary>
        /// Fetches a particular event for the current user.
        /// </summary>
        /// <param name="source">Whether to use a cached version of the data</param>
        /// <param name="eventId">The event ID to fetch.</param>
        /// <param name="callback">The callback to invoke when the query returns.</param>
        void FetchEvent(DataSource source, String eventId,
                                    Action<ResponseStatus, IEvent> callback);

        /// <summary>
        /// Increments the specified event.
        /// </summary>
        /// <param name="eventId">The event to increment.</param>
        /// <param name="stepsToIncrement">The number to increment by.</param>
        void IncrementEvent(String eventId, uint stepsToIncrement);
    }
}

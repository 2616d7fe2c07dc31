namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Event visibility controls what users can see this event, and whether
    /// events should be shown by default in the UI. Use
    /// IEventsClient::SetShowDefaultEvents to change the filter and visibility
    /// of events within the UI.
    /// </summary>
    public enum EventVisibility
    {
        /// <summary>
        /// Hidden events are not shown by default in the UI.  However, if another
        /// user has already earned progress towards a hidden event, the user with
        /// the hidden event will be able to see the other player in their friends
        /// list for that event.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Revealed events are always shown by default in the event UI, and are
        /// always shown in an individual friend's event list.
        /// </summary>
        Revealed = 2
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Response to IQuestClient::Accept.
    /// </summary>
    public enum QuestAcceptStatus
    {
        /// <summary>
        /// Status indicating that the quest was accepted successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Status indicating a problem with the arguments to the
        /// IQuestClient::Accept method specified a bad quest id.
        /// </summary>
        BadInput,

        /// <summary>
        /// An unexpected issue occured while attempting to claim
        /// progress for the milestone.
        /// </summary>
        InternalError,

        /// <summary>
        /// The check to validate that the player has been authenticated has failed.
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// Status indicating that the player was unable to connect to the service,
        /// and so acceptance of the quest was not attempted.
        /// </summary>
        Timeout,

        /// <summary>
        /// Status indicating that the quest can no longer be accepted because
        /// it has expired.
        /// </summary>
        QuestNoLongerAvailable,

        /// <summary>
        /// Status indicating that the quest has not yet started (it is
        /// upcoming) and so can't be accepted right now.
        /// </summary>
        QuestNotStarted
    }
}

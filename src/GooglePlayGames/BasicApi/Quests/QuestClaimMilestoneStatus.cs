namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Response to IQuestClient::ClaimMilestone.
    /// </summary>
    public enum QuestClaimMilestoneStatus
    {
        /// <summary>
        /// Status indicating that the milestone was claimed
        /// successfully.
        /// </summary>
        Success,

        /// <summary>
        /// Status indicating a problem with the arguments to the
        /// IQuestClient::ClaimMilestone method.
        /// </summary>
        BadInput,

        /// <summary>
        /// An unexpected issue occured while attempting to claim
        /// progress for the milestone.
        /// </summary>
        InternalError,

        /// <summary>
        /// The check to see that the player is authenticated with the service
        /// has failed, and so the quest was not able to be claimed.
        /// </summary>
        NotAuthorized,

        /// <summary>
        /// Status indicating that the player was unable to connect to the service,
        /// and so claiming of quests was not attempted.
        /// </summary>
        Timeout,

        /// <summary>
        /// Status indicating that the milestone was not claimed, because the
        /// status of the milestone was not readable (for instance, the quest may
        /// have been deleted).
        /// </summary>
        MilestoneAlreadyClaimed,

        /// <summary>
        /// Status indicating that the milestone was not claimed, because the
        /// status of the milestone was claimed by the server in between reads from
        /// the client.
        /// </summary>
        MilestoneClaimFailed
    }
}

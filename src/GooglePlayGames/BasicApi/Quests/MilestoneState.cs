namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Milestone state for an individual milestone.  An instance of a quest
    /// may contain several milestones, and the state of the milestone described
    /// by the MilestoneState.  
    /// </summary>
    public enum MilestoneState
    {
        /// <summary>
        /// State indicating that this milestone of the quest has not been
        /// started, and that progress is not being recorded.
        /// </summary>
        NotStarted = 1,

        /// <summary>
        /// State indication that this milestone if the quest has been
        /// started (the player has accepted the quest), but that this
        /// milestone has not been completed.  
        /// </summary>
        NotCompleted = 2,

        /// <summary>
        /// State indicating that the milestone has been completed by
        /// the player.  The milestone is completed is when the progress
        /// of the milestone has met or exceeded the milestone's target,
        /// and the milestone has not expired.  
        /// </summary>
        CompletedNotClaimed = 3,

        /// <summary>
        /// State indicating that the player has completed and claimed
        /// rewards associated with the milestone.  A milestone can
        /// be completed many times, but it is only claimed once.  In
        /// this state, no more rewards are available.
        /// </summary>
        Claimed = 4
    }
}

namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// An instance of a quest has an associated state.  The instance (a quest ID and
    /// an instance ID) can be in any of the following states, described by this
    /// QuestState enumeration.
    /// </summary>
    public enum QuestState
    {
        /// <summary>
        /// Upcoming indicates that the quest was available, but has not
        /// yet started.
        /// </summary>
        Upcoming = 1,

        /// <summary>
        /// An open quest is not accepted and is available for the player
        /// to accept.  It is not required for the player to accept a
        /// quest before completing its milestones to make progress.
        /// </summary>
        Open = 2,

        /// <summary>
        /// An accepted quest is one that has been accepted by the player.
        /// </summary>
        Accepted = 3,

        /// <summary>
        /// A completed quest is one where all milestones for the quest
        /// are complete.  After a quest has been completed by the player,
        /// the quest is no longer accepted (the player has claimed them)
        /// so no further milestones are progressed after the quest has
        /// been completed.  
        /// </summary>
        Completed = 4,

        /// <summary>
        /// An expired quest is one that has reached its end time and is no
        /// longer available.  Milestone progress for expired quests is not
        /// recorded and so can not be completed.  
        /// </summary>
        Expired = 5,

        /// <summary>
        /// A failed quest is one that has been failed by the player.  Milestone
        /// progress on failed quests is not recorded by the server and so no
        /// quests can be completed.
        /// </summary>
        Failed = 6
    }
}

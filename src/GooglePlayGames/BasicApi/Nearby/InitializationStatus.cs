namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Nearby client initialization status.
    /// </summary>
    public enum InitializationStatus
    {
        /// <summary>
        /// Initialization was successfull.
        /// </summary>
        Success,

        /// <summary>
        /// An upgrade is required on Google Play Services.
        /// </summary>
        VersionUpdateRequired,

        /// <summary>
        /// An internal error occured that prevented initialization.
        /// </summary>
        InternalError
    }
}

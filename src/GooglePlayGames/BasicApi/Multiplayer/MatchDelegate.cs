namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Match delegate.
    /// </summary>
    /// <param name="match">Match.</param>
    /// <param name="shouldAutoLaunch">If set to <c>true</c> should automatically launch the game for the user..</param>
    public delegate void MatchDelegate(TurnBasedMatch match, bool shouldAutoLaunch);
}

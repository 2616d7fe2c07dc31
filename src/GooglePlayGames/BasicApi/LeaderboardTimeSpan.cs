/*
 * Time window for leaderboard scores, daily, weekly or all time, numbered from 1.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardTimeSpan
    {
        Daily = 1,
        Weekly = 2,
        AllTime = 3
    }
}

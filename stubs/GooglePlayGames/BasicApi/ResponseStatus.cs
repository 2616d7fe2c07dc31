// Stand-in for GooglePlayGames.BasicApi.ResponseStatus (Google Play Games plug-in): named by the
// plug-in's interfaces under src/, never used.
namespace GooglePlayGames.BasicApi
{
    public enum ResponseStatus
    {
    }
}

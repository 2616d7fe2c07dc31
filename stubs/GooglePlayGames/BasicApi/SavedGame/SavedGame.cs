// Stand-in for GooglePlayGames.BasicApi.SavedGame.IConflictResolver and ISavedGameMetadata (Google
// Play Games plug-in): named by ConflictCallback under src/, never used.
namespace GooglePlayGames.BasicApi.SavedGame
{
    public interface IConflictResolver
    {
    }

    public interface ISavedGameMetadata
    {
    }
}

// Stand-in for GooglePlayGames.BasicApi.Multiplayer.Invitation and TurnBasedMatch (Google Play Games
// plug-in): named by the plug-in's delegates under src/, never used.
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

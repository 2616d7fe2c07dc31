// Stand-in for GooglePlayGames.PlayGamesPlatform (Google Play Games plug-in): does not reach Google
// Play. Activate has nothing to switch on: UnityEngine.Social already answers as the plug-in would
// (sign-in of a local player, achievement progress in memory).
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static PlayGamesPlatform Activate()
        {
            return new PlayGamesPlatform();
        }
    }
}

// Stand-in for UnityEngine.SocialPlatforms (Unity engine): the user and platform interfaces of
// Unity's social API, as the game uses them.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    /// <summary>What Social answers through; the game names it only as the base of PlayGamesPlatform.</summary>
    public interface ISocialPlatform
    {
    }
}

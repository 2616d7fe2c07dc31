// Stand-in for UnityEngine.Social (Unity engine) with Google Play Games active: a sign-in service
// that does not reach Google Play. The local user is signed out at start (id "0"); Authenticate
// signs in a local player (id "local_player", "Player") and answers true on the next frame.
// Achievement progress is kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static LocalUser _localUser = new LocalUser();

        /// <summary>Stand-in member (not Unity API): the highest progress reported per achievement id.</summary>
        public static readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        /// <summary>Stand-in member (not Unity API): how many times the achievements UI was shown.</summary>
        public static int AchievementsUIShown;

        public static ILocalUser localUser { get { return _localUser; } }

        /// <summary>Kept only for a signed-in user; the callback gets whether it was kept.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (_localUser.authenticated)
            {
                double before;
                Progress[achievementID] = Progress.TryGetValue(achievementID, out before) ? Math.Max(before, progress) : progress;
            }
            if (callback != null)
            {
                callback(_localUser.authenticated);
            }
        }

        /// <summary>No leaderboard is kept; the callback gets whether the user is signed in.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(_localUser.authenticated);
            }
        }

        public static void ShowAchievementsUI()
        {
            AchievementsUIShown++;
            Console.WriteLine("[device] Achievements UI");
        }

        /// <summary>EngineLoop.Reset: signed out, no progress.</summary>
        internal static void Reset()
        {
            _localUser = new LocalUser();
            Progress.Clear();
            AchievementsUIShown = 0;
        }

        class LocalUser : ILocalUser
        {
            public string id { get; private set; } = "0";
            public string userName { get; private set; } = string.Empty;
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                ServiceCallbacks.NextFrame(() =>
                {
                    id = "local_player";
                    userName = "Player";
                    authenticated = true;
                    if (callback != null)
                    {
                        callback(true);
                    }
                });
            }
        }
    }
}

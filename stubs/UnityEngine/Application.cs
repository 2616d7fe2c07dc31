// Stand-in for UnityEngine.Application (Unity engine), as on the Android player. OpenURL and Quit
// are recorded and printed ("[device] ...").
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        /// <summary>Stand-in member (not Unity API): the URLs opened since the last EngineLoop.Reset.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>Stand-in member (not Unity API): Quit was called since the last EngineLoop.Reset.</summary>
        public static bool QuitRequested;

        /// <summary>Set by the player (a folder of its own; tests use a temporary one).</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "unity-player");

        /// <summary>The app's shipped data folder: StreamingAssets beside Assets/Resources.</summary>
        public static string streamingAssetsPath { get { return Path.Combine(Resources.RootPath, "..", "StreamingAssets"); } }
        public static bool isPlaying { get { return true; } }
        public static bool isWebPlayer { get { return false; } }
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
            Console.WriteLine("[device] OpenURL " + url);
        }

        public static void Quit()
        {
            QuitRequested = true;
            Console.WriteLine("[device] Quit");
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }
}

// Stand-in for UnityEngine.Screen (Unity engine): a portrait phone screen.
namespace UnityEngine
{
    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed and stays the same when orientation changes, unlike Unity, which
        /// reports the device's actual screen.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
        public static float dpi { get { return 420f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }
}

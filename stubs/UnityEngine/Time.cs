// Stand-in for UnityEngine.Time (Unity engine): follows the real clock, one step per frame of
// EngineLoop; a step is at most a third of a second, as in a Unity player.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public class Time
    {
        const float MaximumDeltaTime = 1f / 3f;
        static Stopwatch _clock = Stopwatch.StartNew();
        static double _lastFrame;
        static float _time;
        static float _deltaTime;
        static float _unscaledTime;
        static float _unscaledDeltaTime;
        static float _levelLoadTime;
        static int _frameCount;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return _unscaledTime; } }
        public static float unscaledDeltaTime { get { return _unscaledDeltaTime; } }
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
        public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
        public static int frameCount { get { return _frameCount; } }
        /// <summary>
        /// Any value is kept here, negative ones included; Unity logs an error and ignores a time
        /// scale outside 0 to 100.
        /// </summary>
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Step()
        {
            double now = _clock.Elapsed.TotalSeconds;
            _unscaledDeltaTime = Math.Min((float)(now - _lastFrame), MaximumDeltaTime);
            _lastFrame = now;
            _deltaTime = _unscaledDeltaTime * timeScale;
            _unscaledTime += _unscaledDeltaTime;
            _time += _deltaTime;
            _frameCount++;
        }

        internal static void LevelLoaded()
        {
            _levelLoadTime = _time;
        }

        internal static void Reset()
        {
            _clock.Restart();
            _lastFrame = 0;
            _time = _deltaTime = _unscaledTime = _unscaledDeltaTime = _levelLoadTime = 0f;
            _frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}

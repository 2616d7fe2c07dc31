// Stand-in for UnityEngine.Input (Unity engine): no touch or mouse; a key pressed with PressKey
// is down for exactly the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        static List<KeyCode> _queued = new List<KeyCode>();
        static List<KeyCode> _down = new List<KeyCode>();

        /// <summary>Stand-in member (not Unity API): the key is down for exactly the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _queued.Add(key);
        }

        internal static void NextFrame()
        {
            _down = _queued;
            _queued = new List<KeyCode>();
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32
    }
}

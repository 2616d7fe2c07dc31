// Stand-in for Unity's immediate-mode GUI (Unity engine): GUI, GUILayout, GUILayoutOption,
// GUILayoutUtility, GUIStyle, TextAnchor and Gizmos. OnGUI runs once a frame, after LateUpdate
// (EngineLoop); nothing is drawn, but the labels of the buttons it lays out are kept for the player's
// show. Buttons are never pressed. OnDrawGizmos is never called.
namespace UnityEngine
{
    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void Space(float pixels) { }
        public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

        /// <summary>Stand-in member (not Unity API): the labels of the buttons laid out by the last OnGUI pass.</summary>
        public static readonly System.Collections.Generic.List<string> Buttons = new System.Collections.Generic.List<string>();

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            Buttons.Add(text);
            return false;
        }
    }

    public class GUILayoutUtility
    {
        public static Rect GetLastRect()
        {
            return new Rect(0f, 0f, 1f, 1f);
        }
    }

    public sealed class GUIStyle
    {
        public GUIStyle(string styleName)
        {
        }

        public TextAnchor alignment { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

// Stand-in for UnityEngine.TouchScreenKeyboard (Unity engine): the on-screen keyboard opens with
// its text and stays open (no typing reaches it here).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard { text = text, active = true };
        }

        public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }
    }
}

// Stand-in for UnityEngine.UI.Text (Unity UI): it holds its text; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }
}

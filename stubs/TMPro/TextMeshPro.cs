// Stand-in for TextMesh Pro (TMPro plug-in): TMP_Text and TextMeshProUGUI hold their text, font,
// font material and style; TMP_FontAsset is a blank font. Nothing is drawn, so no mesh is made and
// the text bounds are empty.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [Flags]
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }

    public abstract class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public TMP_FontAsset font { get; set; }
        public virtual Material fontMaterial { get; set; }
        public FontStyles fontStyle { get; set; }

        public Bounds bounds
        {
            get { return new Bounds(); }
        }

        public void ForceMeshUpdate()
        {
        }

        /// <summary>Sets the text from the characters, which end at the first '\0' if any.</summary>
        public void SetCharArray(char[] sourceText)
        {
            int length = Array.IndexOf(sourceText, '\0');
            text = new string(sourceText, 0, length < 0 ? sourceText.Length : length);
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}

// Stand-in for UnityEngine.UI.Image and RawImage (Unity UI): they hold their sprite or texture and
// fill; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float _fillAmount = 1f;

        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}

// Stand-in for the Unity asset types (Unity engine): TextAsset, and the art that is only a blank
// placeholder here: Sprite, Texture, Texture2D, RenderTexture, AudioClip, Material,
// AnimationClip, Mesh. Nothing is drawn or played.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal string _text = "";

        public string text { get { return _text; } }
    }

    public sealed class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
        }

        public void SetPixel(int x, int y, Color color)
        {
        }

        public void Apply()
        {
        }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum RenderTextureReadWrite
    {
        Default = 0
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }

        public void SetInt(string name, int value)
        {
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Mesh : Object
    {
    }
}

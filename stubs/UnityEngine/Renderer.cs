// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, ParticleSystemRenderer and
// ParticleSystem (Unity engine): they keep their values; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        /// <summary>
        /// Zero-size here; Unity's bounds enclose what is drawn.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
        public float startRotation { get; set; }

        public void Emit(int count)
        {
        }

        public void Stop()
        {
        }
    }
}

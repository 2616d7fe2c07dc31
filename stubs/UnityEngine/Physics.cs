// Stand-in for UnityEngine.Physics, Ray, RaycastHit, Collider and LayerMask (Unity engine): there
// are no colliders, so a raycast hits nothing.
namespace UnityEngine
{
    public class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return new RaycastHit[0];
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Only the built-in layer names are known here, so a layer added in the project's settings
    /// gives -1, unlike in Unity.
    /// </summary>
    public struct LayerMask
    {
        static readonly string[] Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(Layers, layerName);
        }
    }
}

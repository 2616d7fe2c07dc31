// Stand-in for UnityEngine.Camera, Canvas, CanvasGroup and Light (Unity engine). The camera maps
// world to screen by plain offset: its position is the centre of the 1080x1920 screen.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, else the first camera found.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                Camera tagged = System.Array.Find(cameras, c => c.enabled && c.gameObject.tag == "MainCamera");
                // Unlike this stub, Unity gives null when no enabled camera is tagged MainCamera.
                return tagged ?? (cameras.Length > 0 ? cameras[0] : null);
            }
        }

        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0f, 0f, pixelWidth, pixelHeight); } }

        Vector3 ScreenOrigin { get { return transform.position - new Vector3(pixelWidth / 2f, pixelHeight / 2f, 0f); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position - ScreenOrigin;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position + ScreenOrigin;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return ScreenToWorldPoint(ViewportToScreenPoint(position));
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            // The ray always points along world +z, whatever the camera's rotation or projection.
            // In Unity the ray follows the camera's orientation and, for a perspective camera,
            // passes through the point from the camera.
            return new Ray(ScreenToWorldPoint(position), new Vector3(0f, 0f, 1f));
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Light : Behaviour
    {
        public LightShadows shadows { get; set; }
    }

    public enum LightShadows
    {
        None,
        Hard,
        Soft
    }
}

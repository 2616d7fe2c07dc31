// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): it holds its content, viewport and normalized
// scroll position. Nothing is drawn or dragged, so the content does not move by itself. The
// content is a serialized reference, so a wired ScrollRect gets a placeholder content as a scene
// would give it its content; the viewport may be left empty, as in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform _content;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RectTransform viewport { get; set; }

        /// <summary>0 is left and bottom, 1 is right and top.</summary>
        public Vector2 normalizedPosition { get; set; }

        public float horizontalNormalizedPosition
        {
            get { return normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        protected virtual void LateUpdate()
        {
        }
    }
}

// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and VertexHelper (Unity UI): a graphic holds
// its colour, material and raycast flag; nothing is drawn, so no mesh is ever built.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material _defaultMaterial;

        Material _material;
        Color _color = Color.white;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        /// <summary>The material set, else the default UI material shared by every graphic.</summary>
        public virtual Material material
        {
            get
            {
                if (_material != null)
                {
                    return _material;
                }
                return _defaultMaterial ?? (_defaultMaterial = new Material { name = "Default UI Material" });
            }
            set { _material = value; }
        }

        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class VertexHelper : IDisposable
    {
        public void Clear()
        {
        }

        public void Dispose()
        {
        }
    }
}

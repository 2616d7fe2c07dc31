// Stand-in for the Unity UI layout: ILayoutElement, LayoutElement, LayoutGroup,
// HorizontalOrVerticalLayoutGroup, HorizontalLayoutGroup and LayoutRebuilder. They hold their
// values; nothing is laid out by itself, so a rebuild changes nothing. A layout group gathers its
// active rect children when its horizontal input is calculated, as Unity's does, for the groups
// that place them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public class LayoutElement : UIBehaviour
    {
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        List<RectTransform> _rectChildren = new List<RectTransform>();

        /// <summary>The active children, gathered by CalculateLayoutInputHorizontal.</summary>
        protected List<RectTransform> rectChildren
        {
            get { return _rectChildren; }
        }

        public virtual void CalculateLayoutInputHorizontal()
        {
            _rectChildren.Clear();
            foreach (Transform child in transform)
            {
                if (child.gameObject.activeInHierarchy)
                {
                    _rectChildren.Add(child as RectTransform);
                }
            }
        }

        public virtual void CalculateLayoutInputVertical()
        {
        }

        public virtual void SetLayoutHorizontal()
        {
        }

        public virtual void SetLayoutVertical()
        {
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public static class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}

/*
 * Contract for scroll-list elements with proxy and content transforms, told by
 * HandleViewportCulling whether they are visible, with a nullable previous-frame flag.
 */
using UnityEngine;

public interface IOptimizedScrollingElement
{
    bool? wasVisiblePreviousFrame { get; set; }
    RectTransform ProxyRectTransform { get; }
    RectTransform ContentRectTransform { get; }
    void HandleViewportCulling( bool isVisible );
}

/*
 * A ScrollRect that records which instances are being dragged, for IsScrollingInputActive, and
 * culls registered elements each LateUpdate in play mode. For each element it compares the
 * viewport's screen rect with the element's proxy rect. In view, the content snaps onto its proxy;
 * on leaving view, it is parked on contentContainer. The element is then told its visibility
 * through HandleViewportCulling.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;



public class ScrollRectOptimized : ScrollRect
{
    private List<IOptimizedScrollingElement> elements = new List<IOptimizedScrollingElement>();

    private GraphicRaycaster[] disabledRaycasters;

    RectTransform contentContainer;

    /// <summary>
    /// Shared by all instances; OnBeginDrag adds one entry and OnEndDrag removes one.
    /// </summary>
    private static List<ScrollRectOptimized> activeScrollRects = new List<ScrollRectOptimized>(4);
	public static bool IsScrollingInputActive()
	{
        // Stale entries are pruned during the scan. For example, [destroyed, live] removes the
        // first entry, steps i back to 0 and returns true on the live one.
        for (int i = 0; i < activeScrollRects.Count; i++)
        {
            ScrollRectOptimized scrollRect = activeScrollRects[i];
            if (scrollRect == null || !scrollRect.enabled || !scrollRect.gameObject.activeInHierarchy)
            {
                activeScrollRects.RemoveAt(i);
                --i;
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    private void ReenableRaycasters()
    {
    }

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        activeScrollRects.Add(this);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        activeScrollRects.Remove(this);
        ReenableRaycasters();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ReenableRaycasters();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ReenableRaycasters();
    }

	public void RegisterElement(IOptimizedScrollingElement element)
	{
    }

    private Rect GetWorldToScreenRect(RectTransform t, Camera c)
    {
        // Builds a rect centred on the transform's position, offset by half the rect's width and
        // height and projected with Camera.main. For example, position (10, 5) with a 4 by 2 rect
        // gives world corners (8, 4) and (12, 6).
        Vector2 min = (Vector2)Camera.main.WorldToScreenPoint(t.position - new Vector3(t.rect.width / 2f, t.rect.height / 2f));
        Vector2 max = (Vector2)Camera.main.WorldToScreenPoint(t.position + new Vector3(t.rect.width / 2f, t.rect.height / 2f));

        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }

	protected override void LateUpdate()
	{
        base.LateUpdate();

        if (!Application.isPlaying)
            return;

        if (viewport == null)
            return;

        // Transform world bounds to screen coords.
        Rect viewportScreenRect = GetWorldToScreenRect(viewport, Camera.main);

        for (int i = 0; i < elements.Count; i++)
        {
            IOptimizedScrollingElement element = elements[i];

            Rect elementScreenRect = GetWorldToScreenRect(element.ProxyRectTransform, Camera.main);

            // Any partial overlap counts as in view.
            bool inView = viewportScreenRect.Overlaps(elementScreenRect);
            if (inView)
            {
                element.ContentRectTransform.position = element.ProxyRectTransform.position;
            }
            else
            {
                // If we were in view last frame, move the content onto the container
                if (true == element.wasVisiblePreviousFrame)
                    element.ContentRectTransform.position = contentContainer.position;
            }

            // Remembering this frame's state makes the parking move happen only once, on the frame
            // an element leaves view.
            element.wasVisiblePreviousFrame = inView;

            if (contentContainer.sizeDelta != element.ProxyRectTransform.sizeDelta)
                contentContainer.sizeDelta = element.ProxyRectTransform.sizeDelta;

            element.HandleViewportCulling(inView);
        }
	}
}

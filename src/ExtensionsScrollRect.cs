using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrolls a ScrollRect so that a transform inside its content comes into view.
/// </summary>
public static class ExtensionsScrollRect
{
	/// <summary>
	/// Scrolls until the target sits at the viewport point (inViewportX, inViewportY), eased over
	/// inDuration seconds (at once for 0).
	/// </summary>
	public static void ScrollToTransform(this ScrollRect inScrollRect, Transform inTarget, float inDuration = 0f, iTween.EaseType inEaseType = iTween.EaseType.linear, float inViewportX = 0.5f, float inViewportY = 0.5f)
	{
		inScrollRect.StartCoroutine(ScrollRoutine(inScrollRect, inTarget, inDuration, inEaseType, inViewportX, inViewportY));
	}

	/// <summary>
	/// The same, run by another behaviour, for a ScrollRect that may not be active yet.
	/// </summary>
	public static void ScrollToTransformByProxy(this ScrollRect inScrollRect, MonoBehaviour inProxy, Transform inTarget)
	{
		inProxy.StartCoroutine(ScrollRoutine(inScrollRect, inTarget, 0f, iTween.EaseType.linear, 0.5f, 0.5f));
	}

	private static IEnumerator ScrollRoutine(ScrollRect inScrollRect, Transform inTarget, float inDuration, iTween.EaseType inEaseType, float inViewportX, float inViewportY)
	{
		Vector2 from = inScrollRect.normalizedPosition;
		Vector2 to = NormalizedPositionOf(inScrollRect, inTarget, inViewportX, inViewportY);
		iTween.EasingFunction ease = iTween.GetEasingFunction(inEaseType);

		for (float time = 0f; time < inDuration; time += Time.deltaTime)
		{
			float t = time / inDuration;
			inScrollRect.normalizedPosition = new Vector2(ease(from.x, to.x, t), ease(from.y, to.y, t));
			yield return null;
		}
		inScrollRect.normalizedPosition = to;
	}

	private static Vector2 NormalizedPositionOf(ScrollRect inScrollRect, Transform inTarget, float inViewportX, float inViewportY)
	{
		RectTransform content = inScrollRect.content;
		RectTransform viewport = inScrollRect.viewport != null ? inScrollRect.viewport : (RectTransform)inScrollRect.transform;
		Vector3 local = content.InverseTransformPoint(inTarget.position);
		Rect contentRect = content.rect;
		Rect viewRect = viewport.rect;

		float scrollWidth = contentRect.width - viewRect.width;
		float scrollHeight = contentRect.height - viewRect.height;
		Vector2 position = inScrollRect.normalizedPosition;
		if (scrollWidth > 0f)
		{
			position.x = Mathf.Clamp01((local.x - contentRect.xMin - viewRect.width * inViewportX) / scrollWidth);
		}
		if (scrollHeight > 0f)
		{
			position.y = Mathf.Clamp01((local.y - contentRect.yMin - viewRect.height * inViewportY) / scrollHeight);
		}
		return position;
	}
}

using UnityEngine;

/// <summary>
/// Transform helpers: clearing children and copying local placement.
/// </summary>
public static class ExtensionsTransform
{
	/// <summary>
	/// Destroys every child except the ones given (templates kept for reuse).
	/// </summary>
	public static void DestroyChildren(this Transform inTransform, params Transform[] inExcept)
	{
		foreach (Transform child in inTransform)
		{
			if (System.Array.IndexOf(inExcept, child) < 0)
			{
				Object.Destroy(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Copies the local position, rotation and scale, and, between two RectTransforms, the anchors,
	/// pivot, anchored position and size.
	/// </summary>
	public static void CopyLocals(this Transform inTransform, Transform inSource)
	{
		inTransform.localPosition = inSource.localPosition;
		inTransform.localRotation = inSource.localRotation;
		inTransform.localScale = inSource.localScale;

		RectTransform rect = inTransform as RectTransform;
		RectTransform sourceRect = inSource as RectTransform;
		if (rect != null && sourceRect != null)
		{
			rect.anchorMin = sourceRect.anchorMin;
			rect.anchorMax = sourceRect.anchorMax;
			rect.pivot = sourceRect.pivot;
			rect.anchoredPosition = sourceRect.anchoredPosition;
			rect.sizeDelta = sourceRect.sizeDelta;
		}
	}

	public static void Copy(this RectTransform inTransform, Transform inSource)
	{
		inTransform.CopyLocals(inSource);
	}

	/// <summary>
	/// True when the transform is drawn by a screen-space overlay canvas, whose coordinates are screen
	/// pixels.
	/// </summary>
	public static bool IsScreenspaceOverlay(this RectTransform inTransform)
	{
		Canvas canvas = inTransform.GetComponentInParent<Canvas>();
		return canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay;
	}
}

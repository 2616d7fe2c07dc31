/*
 * Helpers for uGUI and IMGUI. They map rect positions to viewport and world coordinates, handling
 * overlay canvases apart from camera-rendered ones. They also wire buttons, drag forwarding and
 * tooltips onto components, build rich-text markup and draw dividers. GetViewportPositionForRect
 * passes a TransformPoint result into WorldToViewportRespectingOverlay. A static corner buffer and
 * a cached texture are shared by all callers.
 */
using UnityEngine;
using static Managers;
using UnityEngine.UI;

using UnityObject = UnityEngine.Object;

public static class UtilitiesUI
{
	/// <summary>
	/// GetLocalCorners reuses this buffer on every call, so its values must be read before the next
	/// call.
	/// </summary>
	private static Vector3[] _corners = new Vector3[4];

	public static Vector2 GetNormalizedPositionOf(this ScrollRect scrollRect, RectTransform targetTransform)
	{
		Rect rect = scrollRect.content.rect;
		// Shifts the target's world position by pivot times size, converts it into the content's
		// local space, and expresses it as a fraction of the content rect, where 0,0 is the rect's
		// min corner.
		Vector2 contentToTargetDiff = Rect.PointToNormalized(rect, scrollRect.content.InverseTransformPoint(targetTransform.position - (Vector3)Vector2.Scale(targetTransform.pivot, targetTransform.sizeDelta)));

		return contentToTargetDiff;
	}

	// Expects a normalized rect position with 0,0 as bottom left and 1,1 as top right, and returns the viewport position
	public static Vector3 GetViewportPositionForRect(RectTransform transform)
	{
		return GetViewportPositionForRect(transform, new Vector2(0.5f, 0.5f));
	}

	public static Vector3 GetViewportPositionForRect(RectTransform inTransform, Vector2 inNormalizedCoordinates)
	{
		inNormalizedCoordinates.x = Mathf.Clamp01(inNormalizedCoordinates.x);
		inNormalizedCoordinates.y = Mathf.Clamp01(inNormalizedCoordinates.y);

		inTransform.GetLocalCorners(_corners);

		// Corners come as bottom-left, top-left, top-right, bottom-right. So index 3 supplies the
		// right edge and index 2 the top edge, and x runs left to right while y runs bottom to
		// top. For a 100x50 rect with a centred pivot, (1, 0) gives the local point (50, -25).
		var bottomLeft = _corners[0];
		var bottomRight = _corners[2];
		var topLeft = _corners[3];

		var relativePosition = new Vector3();
		relativePosition.x = Mathf.Lerp(bottomLeft.x, topLeft.x, inNormalizedCoordinates.x);
		relativePosition.y = Mathf.Lerp(topLeft.y, bottomRight.y, inNormalizedCoordinates.y);

		var worldPos = inTransform.TransformPoint(relativePosition);
		var viewportPos = WorldToViewportRespectingOverlay(inTransform, worldPos);

		return viewportPos;
	}

	public static Vector3 WorldToViewportRespectingOverlay(RectTransform inTransform, Vector3 inWorld)
	{
		var viewportPos = new Vector2(0.5f, 0.5f);

		// Overlay canvas positions are already in screen pixels, so the main camera only rescales
		// them to 0..1. Other canvases are projected through the UI camera.
		if (inTransform.IsScreenspaceOverlay())
		{
			viewportPos = Camera.main.ScreenToViewportPoint(inWorld);
		}
		else
		{
			viewportPos = ScreenMgr.UICamera.WorldToViewportPoint(inWorld);
		}

		return viewportPos;
	}

	public static Vector3 ViewportToWorldRespectingOverlay(RectTransform inTransform, Vector3 inViewport)
	{
		var worldPos = Vector3.zero;

		if (inTransform.IsScreenspaceOverlay())
		{
			worldPos = Camera.main.ViewportToScreenPoint(inViewport);
		}
		else
		{
			worldPos = ScreenMgr.UICamera.ViewportToWorldPoint(inViewport);
		}

		return worldPos;
	}

	public static Button MakeButton(MonoBehaviour inMonoBehaviour, UnityEngine.Events.UnityAction inAction)
	{
		var button = inMonoBehaviour.GetOrAddComponent<Button>();

		// if the button currently does not have the correct transition type, set it
		if (button.transition != Selectable.Transition.Animation)
		{
			button.transition = Selectable.Transition.Animation;
			button.animationTriggers = new AnimationTriggers
			{
				normalTrigger = "Normal",
				highlightedTrigger = "Highlighted",
				pressedTrigger = "Pressed",
				disabledTrigger = "Disabled"
			};
		}

		// Clears listeners added earlier from code, so repeated calls leave only inAction wired
		// up.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(inAction);

		return button;
	}

	public static void MakeForwardDragEvents(this MonoBehaviour inMonoBehaviour, bool invokeWhenDrag = true)
	{
		// Does nothing unless a ScrollRect is found on this object or one of its parents.
		var scrollRect = inMonoBehaviour.GetComponentInParent<ScrollRect>();
		if (scrollRect)
		{
			var forwardDrag = inMonoBehaviour.GetOrAddComponent<ForwardDragEventsToScrollRect>();
			forwardDrag.scrollRect = scrollRect;
			forwardDrag.invokeWhenDrag = invokeWhenDrag;
		}
	}

	public static void MakeTooltip(this GameObject inGameObject, ITooltipSource inTooltipSource, float inWait = 0.5f, UnityEngine.Events.UnityAction inAction = null, bool sidePos = false)
	{
		MakeTooltip(inGameObject.transform, inTooltipSource, inWait, inAction, sidePos);
	}

	public static void MakeTooltip(this Component inComponent, ITooltipSource inTooltipSource, float inWait = 0.5f, UnityEngine.Events.UnityAction inAction = null, bool sidePos = false)
	{
		// The side offset (9, -6) or the default (0, 7) is scaled by 25, giving (225, -150) or (0,
		// 175).
		Vector2 off = sidePos ? new Vector2(9.0f, -6.0f) : new Vector2(0.0f, 7.0f);

		var tooltipListener = inComponent.GetOrAddComponent<TooltipListener>();
		tooltipListener.Initialize(inTooltipSource, inWait, new WidgetTooltip.Options
		{
			titleColor = Color.white,
			descColor = Color.green,
			anchor = new Vector2(0.5f, 0.5f),
			pivot = new Vector2(0.5f, 0.0f),
			offset = off * 25.0f // fudge
		});

		// inAction runs once, right after setup.
		if (inAction != null)
		{
			inAction();
		}
	}

	public static string MarkupNativeText(string inText, Color inColor, bool inBold, bool inItalic)
	{
		// The colour tag is innermost, then bold, then italic: red, bold and italic "Hi" gives
		// <i><b><color=#ff0000>Hi</color></b></i>.
		var color = "<color=#" + UtilitiesColor.ColorToRGBHex(inColor) + ">" + inText + "</color>";

		if (inBold)
		{
			color = "<b>" + color + "</b>";
		}

		if (inItalic)
		{
			color = "<i>" + color + "</i>";
		}

		return color;
	}

	public static void DrawDivider(Color inColor, float inSize = 2, float inPadding = 4)
	{
		// An empty horizontal group yields the current layout rect, which is then narrowed to a
		// strip inSize high, starting inPadding below its top.
		GUILayout.BeginHorizontal();
		GUILayout.Space(0);
		GUILayout.EndHorizontal();

		var line = GUILayoutUtility.GetLastRect();
		line.height = inSize;
		line.y += inPadding;

		var savedColor = inColor;

		GUI.color = savedColor;
		GUI.contentColor = savedColor;

		GUILayout.BeginVertical();
		GUILayout.Space(inPadding + inSize);
		GUI.DrawTexture(line, whiteTexture);
		GUILayout.Space(inPadding);
		GUILayout.EndVertical();

		// The colours are reset to white, not to the values they had before the call.
		savedColor = Color.white;

		GUI.color = savedColor;
		GUI.contentColor = savedColor;
	}

	public static bool IsAspectCloseTo4x3()
	{
		float aspect = (float)Screen.width / (float)Screen.height;
		// Picks whichever of 4:3 (1.333) and 16:10 (1.6) is nearer: 1024x768 gives true, while
		// 1920x1080 (1.778) gives false.
		bool it = Mathf.Abs(aspect - 1.3333334f) < Mathf.Abs(aspect - 1.6f); // 4:3 vs 16:10
		return it;
	}

	private static Texture2D _whiteTexture = null;
	/// <summary>
	/// Built on first use as a 1x1 white linear texture and kept in the static field for later
	/// draws.
	/// </summary>
	private static Texture2D whiteTexture
	{
		get
		{
			if (_whiteTexture == null)
			{
				_whiteTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false, true);
				_whiteTexture.SetPixel(0, 0, Color.white);
				_whiteTexture.Apply();
			}
			return _whiteTexture;
		}
	}

	public static void ExpandHorizontalPaddingToCenterFirstAndLastNodes(this HorizontalLayoutGroup inLayoutGroup)
	{
		var widget = inLayoutGroup.GetComponentInParent<Canvas>();
		if(widget)
		{
			var clientSize = (widget.transform as RectTransform).rect;
			var padding = inLayoutGroup.padding;
			// Half the canvas width on each side lets the first and last child scroll to the
			// centre; a width of 1080 gives 540.
			padding.left = (int)clientSize.width / 2;
			padding.right = (int)clientSize.width / 2;
			inLayoutGroup.padding = padding;
		}
	}

	public static Vector2 GetAnchoredPositionForScrollRectToCenterTarget(ScrollRect inScrollRect, HorizontalLayoutGroup inLayoutGroup, RectTransform inTarget)
	{
		var contentSize = inScrollRect.content.rect.size;
		var anchoredPos = inTarget.anchoredPosition;

		// The fraction of the content width the target lies past the left padding, clamped to
		// 0..1: with width 2000, padding 500 and target x 900, the ratio is 0.2 and the returned x
		// is -400.
		float ratio = Mathf.Clamp01((anchoredPos.x - inLayoutGroup.padding.left)/contentSize.x);

		var scrollToPos = new Vector2(-ratio * contentSize.x, anchoredPos.y);
		return scrollToPos;
	}
}

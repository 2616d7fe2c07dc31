using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layout group for a carousel: the children sit side by side along the main axis from the
/// padding on, and the group moves along that axis so that the member added last is where the first
/// child sits. Members are the children the carousel owns; clearing destroys them. Subclasses pick
/// the axis (HorizontalCarouselLayoutGroup).
/// </summary>
public abstract class AbstractCarouselLayoutGroup : LayoutGroup
{
	[SerializeField] protected float spacing;

	private List<RectTransform> members = new List<RectTransform>();

	/// <summary>
	/// The member is already a child of the group.
	/// </summary>
	public void AddMember(RectTransform member)
	{
		members.Add(member);
	}

	public void ClearMembers()
	{
		foreach (RectTransform member in members)
		{
			if (member != null)
			{
				Destroy(member.gameObject);
			}
		}
		members.Clear();
	}

	/// <summary>
	/// Along the main axis the group is as long as its children, their spacing and its padding.
	/// </summary>
	protected void CalcAlongAxis(int axis, bool isVertical)
	{
		if (axis != (isVertical ? 1 : 0))
		{
			return;
		}

		float length = StartPadding(axis) + (axis == 0 ? padding.right : padding.bottom);
		foreach (RectTransform child in rectChildren)
		{
			length += Size(child, axis);
		}
		length += spacing * Mathf.Max(0, rectChildren.Count - 1);

		((RectTransform)transform).SetSizeWithCurrentAnchors((RectTransform.Axis)axis, length);
	}

	/// <summary>
	/// Children are placed down from the top left; on the cross axis each sits at the padding.
	/// </summary>
	protected void SetChildrenAlongAxis(int axis, bool isVertical)
	{
		bool isMainAxis = axis == (isVertical ? 1 : 0);
		float start = StartPadding(axis);
		float position = start;
		float lastMemberPosition = start;

		foreach (RectTransform child in rectChildren)
		{
			Place(child, axis, position);
			if (members.Contains(child))
			{
				lastMemberPosition = position;
			}
			if (isMainAxis)
			{
				position += Size(child, axis) + spacing;
			}
		}

		if (isMainAxis)
		{
			Vector3 local = transform.localPosition;
			float shift = lastMemberPosition - start;
			transform.localPosition = axis == 0 ? new Vector3(-shift, local.y, local.z) : new Vector3(local.x, shift, local.z);
		}
	}

	private float StartPadding(int axis)
	{
		return axis == 0 ? padding.left : padding.top;
	}

	private static float Size(RectTransform child, int axis)
	{
		return axis == 0 ? child.rect.width : child.rect.height;
	}

	private static void Place(RectTransform child, int axis, float position)
	{
		Vector2 anchored = child.anchoredPosition;
		if (axis == 0)
		{
			child.anchoredPosition = new Vector2(position + child.rect.width * child.pivot.x, anchored.y);
		}
		else
		{
			child.anchoredPosition = new Vector2(anchored.x, -(position + child.rect.height * (1f - child.pivot.y)));
		}
	}
}

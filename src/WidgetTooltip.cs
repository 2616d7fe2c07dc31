using TMPro;
using UnityEngine;

/// <summary>
/// The shared tooltip (ScreenManager.Tooltip): a title and a description shown at the widget that
/// asked for it, until closed.
/// </summary>
public class WidgetTooltip : MonoBehaviour
{
	public class Options
	{
		public Color titleColor = Color.white;
		public Color descColor = Color.white;
		/// <summary>
		/// The point of the target the tip is placed at, 0 to 1 across the target's rect.
		/// </summary>
		public Vector2 anchor = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// The point of the tip that sits there.
		/// </summary>
		public Vector2 pivot = new Vector2(0.5f, 0f);
		public Vector2 offset = Vector2.zero;
	}

	[SerializeField] private TextMeshProUGUI titleLabel;
	[SerializeField] private TextMeshProUGUI descLabel;

	public void LoadTip(string title, string desc, RectTransform target, Options options)
	{
		gameObject.SetActive(true);
		titleLabel.text = title;
		titleLabel.color = options.titleColor;
		descLabel.text = desc;
		descLabel.color = options.descColor;

		Vector3[] corners = new Vector3[4];
		target.GetWorldCorners(corners);
		// Corner 0 is the bottom left and corner 2 the top right.
		Vector3 anchorPoint = new Vector3(Mathf.Lerp(corners[0].x, corners[2].x, options.anchor.x), Mathf.Lerp(corners[0].y, corners[2].y, options.anchor.y), corners[0].z);

		RectTransform rect = transform as RectTransform;
		if (rect != null)
		{
			rect.pivot = options.pivot;
		}
		transform.position = anchorPoint + (Vector3)options.offset;
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}
}

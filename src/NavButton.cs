/*
 * Shows a nav button as selected or unselected by swapping its Image sprite between the shared
 * static sprites, using the home pair when homebutton is set. Locking builds a child "Shadow"
 * Image on first use, tinted half-transparent black over the button, and disables the Button
 * component while locked.
 */
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class NavButton : MonoBehaviour
{
	public static Sprite navButtonOn;
	public static Sprite navButtonOff;
	public static Sprite navButtonOnHome;
	public static Sprite navButtonOffHome;

	[SerializeField]
	private bool		homebutton;

	private Image		image;
	private Button		button;
	private Image		lockedSprite;

	void Awake()
	{
		image = GetComponent<Image>();
		button = GetComponent<Button>();
	}

	public bool IsSelected
	{
		get
		{
			// Compares only against the non-home "on" sprite, so a selected home button reads as
			// not selected.
			return (image.sprite == NavButton.navButtonOn );
		}
	}

	public void SetSelected(bool isSelected)
	{
		if (!homebutton)
		{
			image.sprite = (isSelected) ? navButtonOn : navButtonOff;
		}
		else
		{
			image.sprite = (isSelected) ? navButtonOnHome : navButtonOffHome;
		}

		// Keeps the shadow's sprite matching the button's, so the dark overlay follows the
		// selected or unselected shape.
		if (lockedSprite)
		{
			lockedSprite.sprite = image.sprite;
		}
	}

	public void SetLocked(bool isLocked)
	{
		// The overlay is built on the first call only, and later calls just toggle it; anchors 0
		// to 1 with a zero sizeDelta make it fill the button's rect.
		if (lockedSprite == null)
		{
			GameObject shadow = new GameObject(gameObject.name + " Shadow");
			RectTransform rectTransform = shadow.AddComponent<RectTransform>();
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.SetParent(transform);
			rectTransform.Identity();
			rectTransform.sizeDelta = Vector3.zero;

			lockedSprite = shadow.AddComponent<Image>();
			lockedSprite.material = image.material;
			lockedSprite.sprite = image.sprite;
			lockedSprite.color = Color.black.WithAlpha(0.5f);
		}

		lockedSprite.enabled = isLocked;
		button.enabled = !isLocked;
	}
}

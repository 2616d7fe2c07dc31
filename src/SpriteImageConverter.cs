using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns a sprite model into UI, so that it can be shown in a canvas (the new hero of RewardsPopup):
/// each SpriteRenderer below gives way to an Image of the same sprite and colour.
/// </summary>
public class SpriteImageConverter : MonoBehaviour
{
	public void SpriteToImage()
	{
		foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
		{
			Image image = spriteRenderer.GetOrAddComponent<Image>();
			image.sprite = spriteRenderer.sprite;
			image.color = spriteRenderer.color;
			Destroy(spriteRenderer);
		}
	}
}

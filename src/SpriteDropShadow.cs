/*
 * Adds a translucent black copy of the object's sprite, offset by distance, as a drop shadow, for
 * either a SpriteRenderer or a UI Image. OnEnable builds the shadow once. Refresh later copies the
 * current sprite onto it again, so it needs OnEnable to have built the shadow first.
 */
using UnityEngine;
using UnityEngine.UI;
using CalveLor;

public class SpriteDropShadow : MonoBehaviour {
	[SerializeField]
	private Color color = new Vector4(0f, 0f, 0f, 0.5f);

	[SerializeField]
	private Vector3 distance = new Vector3(-13f, -13f, 0.001f);

	private GameObject sprite;
	private GameObject dropshadow;
	private Image dropShadowImage;
	private SpriteRenderer dropShadowSpriteRenderer;

	private void OnEnable() {
		// The null check keeps re-enabling from stacking another shadow.
		if (dropshadow == null) {
			sprite = gameObject;
			dropshadow = new GameObject("DropShadow");
			dropshadow.transform.SetParent(gameObject.transform);
			dropshadow.transform.Identity();

			if (sprite.GetComponent<SpriteRenderer>() != null) {
				dropShadowSpriteRenderer = dropshadow.AddComponent<SpriteRenderer>();
				dropShadowSpriteRenderer.sprite = sprite.GetComponent<SpriteRenderer>().sprite;
				Color col = new Vector4(0f, 0f, 0f, 0.5f);
				dropshadow.GetComponent<SpriteRenderer>().color = col;
				dropshadow.transform.localPosition = distance;
				// The shadow copies the sprite's sorting layer so both draw in the same layer.
				dropshadow.GetComponent<SpriteRenderer>().sortingLayerID = sprite.GetComponent<SpriteRenderer>().sortingLayerID;
			} else if (sprite.GetComponent<Image>() != null) {
				RectTransform t = dropshadow.GetOrAddComponent<RectTransform>();
				// For UI, the shadow moves to be the sprite's sibling, takes its transform and
				// then becomes its parent, so the Image draws after, and on top of, its shadow.
				t.SetParent(sprite.transform.parent);
				t.Copy(sprite.transform);
				t.localPosition += distance;
				sprite.transform.SetParent(t);
				dropShadowImage = dropshadow.AddComponent<Image>();
				dropShadowImage.sprite = sprite.GetComponent<Image>().sprite;
				Color col = new Vector4(0f, 0f, 0f, 0.5f);
				dropShadowImage.color = col;
				// With raycasts off, the shadow cannot catch clicks meant for the sprite.
				dropShadowImage.raycastTarget = false;
			}
		}
	}

	public void Refresh() {
		if (GetComponentInChildren<Transform>().gameObject != null) {
			sprite = GetComponentInChildren<Transform>().gameObject;
			if (sprite.GetComponent<SpriteRenderer>() != null) {
				dropShadowSpriteRenderer = dropshadow.GetOrAddComponent<SpriteRenderer>();
				dropShadowSpriteRenderer.sprite = sprite.GetComponent<SpriteRenderer>().sprite;
				Color col = new Vector4(0f, 0f, 0f, 0.5f);
				dropShadowSpriteRenderer.color = col;
			} else if (sprite.GetComponent<Image>() != null) {
				dropShadowImage = dropshadow.GetOrAddComponent<Image>();
				dropShadowImage.sprite = sprite.GetComponent<Image>().sprite;
				Color col = new Vector4(0f, 0f, 0f, 0.5f);
				dropShadowImage.color = col;
			}
		}
	}
}

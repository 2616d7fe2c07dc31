using DorvaDex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI icon whose sprite comes from an asset bundle.
/// </summary>
[RequireComponent(typeof(Image))]
public class IconSprite : MonoBehaviour
{
	public void Load(string name, int bundleID)
	{
		Image image = GetComponent<Image>();
		SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(name, bundleID, sprite => image.sprite = sprite);
	}
}

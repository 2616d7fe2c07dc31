using DorvaDex;
using UnityEngine;
using CalveLor;

/// <summary>
/// Shows a unit model from an asset bundle (a hero, a chest, a tutorial speaker) as its only child,
/// drawn in the sorting layer it is given.
/// </summary>
public class UnitSprite : MonoBehaviour
{
	private string sortingLayerName;
	private int sortingOrder;

	/// <summary>
	/// The model replaces the one shown once it has loaded.
	/// </summary>
	public void Load(string name, int bundleID)
	{
		SynapseBehaviourSingleton<AssetManager>.Instance.LoadUnitModel(name, 0, model =>
		{
			transform.DestroyChildren();
			model.transform.SetParent(transform);
			model.transform.Identity();
			ApplyLayer();
		}, bundleID);
	}

	public void SetLayer(string sortingLayerName, int sortingOrder = 0)
	{
		this.sortingLayerName = sortingLayerName;
		this.sortingOrder = sortingOrder;
		ApplyLayer();
	}

	private void ApplyLayer()
	{
		if (sortingLayerName == null)
		{
			return;
		}

		foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingLayerName = sortingLayerName;
			renderer.sortingOrder = sortingOrder;
		}
	}
}

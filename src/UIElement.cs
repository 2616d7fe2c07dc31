using UnityEngine;

/// <summary>
/// Base for UI pieces that the ObjectPool can spawn and recycle.
/// </summary>
public abstract class UIElement : MonoBehaviour
{
	public bool IsParentedTo(Transform inParent)
	{
		return transform.parent == inParent;
	}

	public virtual void OnSpawned()
	{
	}

	public virtual void OnRecycled()
	{
	}
}

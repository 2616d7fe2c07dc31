using UnityEngine;

/// <summary>
/// Component lookup and cloning helpers.
/// </summary>
public static class ExtensionsComponent
{
	public static T GetOrAddComponent<T>(this GameObject inGameObject) where T : Component
	{
		T component = inGameObject.GetComponent<T>();
		return component != null ? component : inGameObject.AddComponent<T>();
	}

	public static T GetOrAddComponent<T>(this Component inComponent) where T : Component
	{
		return inComponent.gameObject.GetOrAddComponent<T>();
	}

	/// <summary>
	/// Clones a template under the given parent.
	/// </summary>
	public static T Instantiate<T>(this T inTemplate, Transform inParent) where T : Object
	{
		return Object.Instantiate(inTemplate, inParent);
	}
}

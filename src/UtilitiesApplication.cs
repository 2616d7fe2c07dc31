/*
 * Sets the active state of each non-null root object of the scene; their children follow through
 * the hierarchy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class UtilitiesApplication
{
	public static void ToggleGameObjectsActive(this Scene inScene, bool inState)
	{
		GameObject[] rootGameObjects = inScene.GetRootGameObjects();
		if (rootGameObjects != null)
		{
			foreach (GameObject rootGameObject in rootGameObjects)
			{
				if (rootGameObject != null)
				{
					rootGameObject.SetActive(inState);
				}
			}
		}
	}
}

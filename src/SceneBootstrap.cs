using UnityEngine;

public class SceneBootstrap : MonoBehaviour
{
	// Index into list of scenes that are listed in the BuildSettings, General tab.
	[SerializeField]
	private int defaultSceneIndex;

	public static string SceneToLoad { get { return null; } }

	[SerializeField]
	private bool loadThisScene = true;
}

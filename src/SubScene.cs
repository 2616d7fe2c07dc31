/*
 * Loads the named scene through the asset-bundle manager, then moves its root objects under this
 * object, and finally deactivates this object. Under a parent Canvas, a root that is itself a
 * Canvas gives up only its children.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using CalveLor;

public class SubScene : MonoBehaviour {

	/* SERIALIZED */
	
	[SerializeField] private string sceneName;




	/* PROPERTIES */
	
	public bool IsLoaded { get { return SceneManager.GetSceneByName(sceneName).isLoaded; } }




	/* PRIVATE METHODS */

	IEnumerator Start(){
		yield return DorvaDex.AbstractManagers.AssetBundles.LoadScene(sceneName, 2, true);
		Canvas parentCanvas = GetComponentInParent<Canvas>();
		foreach (var root in SceneManager.GetSceneByName(sceneName).GetRootGameObjects()) {
			if (parentCanvas == null || root.GetComponent<Canvas>() == null) {
				root.transform.SetParent(transform);
				root.transform.Identity();
			} else {
				// Walking from the last child down keeps the remaining indices valid as children
				// leave, and SetAsFirstSibling on each one restores their original order.
				for (int i = root.transform.childCount; i > 0; --i) {
					var child = root.transform.GetChild(i - 1);
					child.SetParent(transform);
					child.SetAsFirstSibling();
				}
			}
		}
		gameObject.SetActive(false);
	}

}

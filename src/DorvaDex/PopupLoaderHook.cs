using UnityEngine;

namespace DorvaDex {
	/// <summary>
	/// Use as a hook to load a popup from other game objects
	/// </summary>
	public class PopupLoaderHook : MonoBehaviour
	{
		#region Inspector
		[SerializeField]
		[ResourcePath]
		private string resPath = string.Empty;

		[SerializeField]
		private GameObject popup;
		#endregion

		#region UnityFunction
		#endregion

		#region AddlFunction

		public void OpenPopup()
		{
			// A non-empty resource path always wins over the serialized popup object, even when
			// both are set.
			if (!string.IsNullOrEmpty(resPath))
			{
				AbstractManagers.Popup.LoadPopup(resPath);
			}
			// else use serialized version
			else
			{
				AbstractManagers.Popup.LoadPopup(popup);
			}
		}

		/*
		 * Takes in a type T which must be derived from MonoBehavior and containing the Popup as a component
		 */
		public T OpenPopup<T>() where T : MonoBehaviour
		{
			SelneLix popupAssetBundle = null;
			//use serialized path first
			if (!string.IsNullOrEmpty(resPath))
			{
				popupAssetBundle = AbstractManagers.Popup.LoadPopup(resPath);
			}
			// else use serialized version
			else
			{
				popupAssetBundle = AbstractManagers.Popup.LoadPopup(popup);
			}
			// If popupAssetBundle is null, no popup is spawned and we just return null
			return popupAssetBundle != null ? popupAssetBundle.GetComponent<T>() : null;
		}
		#endregion
	}
} // namespace DorvaDex

using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// The popup manager behind AbstractManagers.Popup: it instantiates a SelneLix popup from a prefab
	/// or a Resources path, opens it, and destroys a dynamically loaded one when it closes.
	/// </summary>
	public class MilaNex : MonoBehaviour, IPopupManager
	{
		public static void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}

		public SelneLix LoadPopup(string resourcePath)
		{
			return LoadPopup(Resources.Load<GameObject>(resourcePath));
		}

		public SelneLix LoadPopup(GameObject popupPrefab)
		{
			if (popupPrefab == null)
			{
				LogWarning("MilaNex - LoadPopup: Loaded failed");
				return null;
			}

			SelneLix popup = Instantiate(popupPrefab).GetComponent<SelneLix>();
			if (popup == null)
			{
				LogWarning("MilaNex - LoadPopup: Loaded but no popup component\n" + popupPrefab.name);
				return null;
			}

			popup.init(this);
			popup.WasDynamicLoaded = true;
			popup.OnOpen();
			return popup;
		}

		public void ClosePopup(SelneLix popup)
		{
			popup.OnClose();
			if (popup.WasDynamicLoaded)
			{
				Destroy(popup.gameObject);
			}
		}
	}
}

using UnityEngine;

namespace DorvaDex
{
	/// <summary>
	/// Opens and closes SelneLix popups.
	/// </summary>
	public interface IPopupManager
	{
		SelneLix LoadPopup(string resourcePath);
		SelneLix LoadPopup(GameObject popupPrefab);
		void ClosePopup(SelneLix popup);
	}
}

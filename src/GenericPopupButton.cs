/*
 * On tap, loads the popup from the assigned template and opens it as a GenericPopup.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GenericPopupButton : MonoBehaviour
{

	[SerializeField]
	ResourcePopup popupTemplate;

	public void OnTap(){
		var popup = popupTemplate.LoadAndOpenPopup<GenericPopup>();


	}
}

/*
 * Keeps a label in step with the player's gem count by polling it each frame. On a change it
 * tweens the shown number from the old count to the new one over 0.5 s through ChangeCount,
 * punches the icon and restarts the effects object.
 */
using TMPro;
using UnityEngine;

public class GemsLabel : MonoBehaviour
{
	[SerializeField]
	private 	TextMeshProUGUI		label;
	[SerializeField]
	private 	GameObject			icon;
	[SerializeField]
	private 	GameObject			effects;
	private 	double				oldGems;

	private void Start()
	{
		oldGems = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS);
		label.text = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS).ToString();
	}

	private void Update()
	{	
		if (oldGems != Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS))
		{
            iTween.ValueTo(gameObject, iTween.Hash("from", oldGems, "to", Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS), "time", 0.5f, "easetype", iTween.EaseType.linear, "onupdate", "ChangeCount", "onupdatetarget", gameObject));

			if (icon != null){
				
				iTween.PunchScale(icon.gameObject, new Vector3(1, 1, 1), 0.5f);
			}

			oldGems = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS);
			
			// Turning it off and then on restarts the effects even if they are still active.
			effects.SetActive(false);
			effects.SetActive(true);
		}
	}
	
	public void ChangeCount(double count)
	{
        //iTween is being lazy and returning a double

        label.text = Mathf.Floor((float)count).ToString();

        
    }

    public void OpenStoreToGems()
    {
        Managers.Analytics.KAPI_SetNavOrigin(name);
        StorePopup.StaticOpenToSection(3);
    }
}

/*
 * Shows an item amount as tier-scaled text plus a tier sprite. With isPlayerTotal set, Start
 * selects item 1 and Update polls the player's count each frame, minus the HUD's floatingCoins and
 * clamped at 0, then either tweens to it or sets it at once. Otherwise callers pick the item with
 * SetItem and show amounts with SetValue.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using DorvaDex;
using UnityEngine.UI;

public class GoldLabel : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI goldLabel;

	[SerializeField]
	private Image goldIcon;

	[SerializeField]
	private bool isPlayerTotal;

	[SerializeField]
	private bool isAnimated;

	private double prevNumber;
	
	private int itemID;

	[SerializeField]
	private bool displayAsCost = true;
	
	private void Start()
	{
		if (isPlayerTotal)
		{
			prevNumber = Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD);
			SetItem(1);
			SetValue(prevNumber, string.Empty);
		}
	}

	private void Update()
	{
        if (!isPlayerTotal)
        {
            return;
        }
		// Coins still counted in the HUD's floatingCoins are held back from the display until
		// FinishedAnimating removes them.
		var number = Managers.Item.GetNumUserItem(itemID) - SynapseBehaviourSingleton<MainHUDController>.Instance.floatingCoins;
		if (number < 0)
		{
			number = 0;
		}
		if (isAnimated)
		{
			if (number != prevNumber)
			{
				var hashtable = new Hashtable();
				hashtable.Add("from", prevNumber);
				hashtable.Add("to", number);
				hashtable.Add("time", 0.5f);
				hashtable.Add("onupdate", "SetValue");
				iTween.ValueTo(this.gameObject, hashtable);
				prevNumber = number;
			}
		}
		else
		{
			prevNumber = number;
			SetValue(number, string.Empty);
		}

	}

	public void PunchIcon(){
		
		iTween.PunchScale(goldIcon.gameObject, new Vector3(.3f,.3f,.3f), 0.5f);
    }

	public void SetValue(double value, string suffix = "")
	{

		// 'Free!' is only shown for cost labels, never for the player total.
		if (!isPlayerTotal && displayAsCost && Managers.Item.IsItemCostFree(itemID, value))
		{
			goldIcon.gameObject.SetActive(false);
			goldLabel.text = "Free!";
		}
		else
		{
			var itemData = Managers.Item.GetItemData(itemID);
			var tier = Managers.Item.GetItemTier(value, itemData.NumTiers);
			value = Managers.Item.ConvertItemTierValue(value, tier);

			// The amount is first converted into units of its tier; the flag passed to the
			// formatter is set for any tier above 0 or a converted value over 1000.
			goldLabel.text = AppUtil.FormatLargeNumberAsString(value, tier > 0 || value > 1000, 1) + suffix;
			Managers.Item.AssignItemTierSprite(itemID, tier, x =>
			{
				goldIcon.sprite = x;
				goldIcon.gameObject.SetActive(true);
			});
			
			Managers.Item.DisplayCurrencyTutorial(itemID, tier);
		}
	}

	public void SetItem(int itemID)
	{
		this.itemID = itemID;
	}

    public void OnTap() {
        Managers.Analytics.KAPI_SetNavOrigin(name);
        StorePopup.StaticOpenToSection(1);
    }
}

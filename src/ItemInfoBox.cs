/*
 * Displays one reward's icon and amount. Populate loads the item's image asynchronously; for item
 * 1 it converts the amount into its tier's units and requests the tier sprite. DoubleUP then
 * tweens the shown number to twice rewardNumber over 1 s, with TextCountUp reformatting the label
 * on each step.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfoBox : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI label;

	[SerializeField]
	private Image icon;
	
	private double rewardNumber;
	private ServiceItemData itemData;


	public void Populate(ServiceRewardItemData reward)
	{
		itemData = Managers.Item.GetItemData(reward.ID);
		
		DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, itemData.ImageAsset.assetBundleID, s =>
		{			
			icon.sprite = s;
		});

		rewardNumber = reward.Number;
		if (itemData.ID == 1)
		{
			var rewardTier = Managers.Item.GetItemTier(rewardNumber, itemData.NumTiers);
			rewardNumber = Managers.Item.ConvertItemTierValue(rewardNumber, rewardTier);

            // The text goes in through SetCharArray from the no-alloc formatter instead of
            // building a string.
            label.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(rewardNumber, rewardTier > 0, 1));

			Managers.Item.AssignItemTierSprite(itemData.ID, rewardTier, s =>
			{				
				icon.sprite = s;
			});
		}
		else
		{
            label.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(rewardNumber, false, 1));
		}
	}

	public void DoubleUP()
	{
		// Starts from rewardNumber as Populate left it, which for item 1 is already the
		// tier-converted amount.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", rewardNumber, "to", rewardNumber * 2, "time", 1f, "easetype", iTween.EaseType.linear, "onupdate", "TextCountUp", "onupdatetarget", gameObject));
	}

	public void TextCountUp(float f)
	{
		if (itemData.ID == 1)
		{
			int tier = Managers.Item.GetItemTier(f, itemData.NumTiers);
			rewardNumber = Managers.Item.ConvertItemTierValue(f, tier);

            label.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(f, tier > 0, 1));
		}
		else
		{
            label.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(f, false, 1));
		}
	}
}

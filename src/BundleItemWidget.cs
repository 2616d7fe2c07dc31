using UnityEngine;

/// <summary>
/// One entry of a store bundle's contents (BundlePopup): an item with its count, or a hero's
/// fragments.
/// </summary>
public class BundleItemWidget : MonoBehaviour
{
	[SerializeField] private ItemWidget itemWidget;
	[SerializeField] private FragmentWidget fragmentWidget;

	public void Populate(ServiceRewardItemData rewardItem)
	{
		bool isItem = rewardItem.Type == ServiceRewardItemData.ERewardType.Item;
		itemWidget.gameObject.SetActive(isItem);
		fragmentWidget.gameObject.SetActive(!isItem);

		if (isItem)
		{
			itemWidget.Populate(rewardItem.ID, rewardItem.Number);
		}
		else
		{
			fragmentWidget.Populate(rewardItem.ID, rewardItem.Number);
		}
	}
}

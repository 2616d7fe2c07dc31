/*
 * Renders one ranking tier: a label for its rank range, a highlighted background when the player's
 * current rank falls inside that range, and one widget per reward item or hero fragment. Widgets
 * cloned on a previous call are destroyed before new ones are created, and the early-return check
 * skips this work when the reward contents are the same.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class EventRankingRewardTemplate : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI nameLabel;
	[SerializeField] private ItemWidget itemTemplate;
	[SerializeField] private FragmentWidget heroTemplate;
	[SerializeField] private Image bg;
	[SerializeField] private Sprite bgOn;
	[SerializeField] private Sprite bgOff;
	[SerializeField] private ScrollRect rewardsScrollRect;
	
	ServiceEventRankingRewardData data;
	private readonly List<GameObject> spawnedWidgets = new List<GameObject>();
	
	public void Populate(ServiceEventRankingRewardData data)
	{
		// If the reward data matches the previous data, the method returns early. This prevents
		// widgets from being destroyed and cloned again needlessly.
		if (this.data != null 
		    &&data.heroID == this.data.heroID 
		    && data.heroAmount == this.data.heroAmount
		    && data.itemID == this.data.itemID
		    && data.itemAmount == this.data.itemAmount)
			return;
		
		this.data = data;
		
		// A rankMax of 0 leaves the label text unchanged. Equal bounds give "Rank 3", and
		// different bounds give "Rank 1 to 3".
		if(data.rankMax!=0)
		{
			if (data.rankMax == data.rankMin)
			{
				nameLabel.text = "Rank " + data.rankMax.ToString();
			}
			else
			{
				nameLabel.text = "Rank " + data.rankMin.ToString() + " to " + data.rankMax.ToString();
			}
		}
		
		// The bounds are inclusive. The rank comes from the first entry stored by EventManager's
		// rankings callback.
		if(Managers.Events.currentPlayerRank[0].rank >= data.rankMin && Managers.Events.currentPlayerRank[0].rank <= data.rankMax)
			bg.sprite = bgOn;
		else
			bg.sprite = bgOff;
		
		Transform trans = itemTemplate.transform.parent;
		foreach (GameObject old in spawnedWidgets)
			if (old != null) Destroy(old);
		spawnedWidgets.Clear();
		foreach (ServiceRankingRewardItemData item in data.RewardItems)
		{
			// Entries with ID 0, and types other than Item or Fragment, produce no widget.
			if (item.Type == ServiceRankingRewardItemData.ERewardType.Item && item.ID != 0)
			{
				ItemWidget newItem = Instantiate<ItemWidget> (itemTemplate);
				newItem.gameObject.SetActive(true);
				newItem.transform.SetParent (trans);
				spawnedWidgets.Add(newItem.gameObject);
				newItem.Populate(item.ID, item.Number);
				newItem.MakeTooltip(Managers.Item.GetItemData(item.ID));
			}
			else if (item.Type == ServiceRankingRewardItemData.ERewardType.Fragment && item.ID != 0)
			{
				FragmentWidget newItem = Instantiate<FragmentWidget>(heroTemplate);
				newItem.gameObject.SetActive(true);
				newItem.transform.SetParent(trans);
				spawnedWidgets.Add(newItem.gameObject);
				newItem.Populate(item.ID, item.Number);
				newItem.MakeTooltip(Managers.Hero.GetHero(item.ID));
			}
		}
		
		
		// Scrolling is turned on only for more than four reward entries. Entries that were skipped
		// above still count toward that total.
		rewardsScrollRect.enabled = data.RewardItems.Count > 4;
		
		itemTemplate.gameObject.SetActive(false);
		heroTemplate.gameObject.SetActive(false);
	}
}

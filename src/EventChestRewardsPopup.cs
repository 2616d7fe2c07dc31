/*
 * Lists the rewards of the active event. Each time the popup is enabled it destroys the previous
 * entries, then clones one entry per reward from one of two hidden templates: an item box or a
 * hero card. Both lists hold the clones so the next call can remove them. The hint line names the
 * currency item that the player spends.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CalveLor;

public class EventChestRewardsPopup : GenericPopup
{
	public static string ResourcePath
	{
		get { return "Popups/EventChestRewardsPopup"; }
	}
		
	[SerializeField] private EventRewardBox rewardTemplate;
	[SerializeField] private HeroDetails heroTemplate;
	[SerializeField] private TextMeshProUGUI tip;
	
	private ServiceEventData data;
	private List<EventRewardBox> listItems = new List<EventRewardBox>();
	private List<HeroDetails> listHeroes = new List<HeroDetails>();
	
	/// <summary>
	/// The popup is rebuilt on each enable, so it always reflects the event that is active at that
	/// moment.
	/// </summary>
	protected override void OnEnable()
	{
		Populate();
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
	}
	
	public void Populate()
	{
		ServiceEventData myData = Managers.Events.ActiveEvent;
		// With no active event the previous entries and the hint text are left as they were.
		if(myData == null) return;
		
		tip.text = "Spend " + Managers.Item.GetItemData(myData.rewardItem).Name + "s for amazing event rewards!";
		Transform trans = rewardTemplate.transform.parent;
		foreach (EventRewardBox oldItem in listItems)
			Destroy(oldItem.gameObject);
		foreach (HeroDetails oldHero in listHeroes)
			Destroy(oldHero.gameObject);
		listItems.Clear();
		listHeroes.Clear();
		
		foreach (ServiceEventRewardData rewardData in myData.rewards)
		{
			// A reward with a nonzero itemID becomes an item box even when unitID is also set. A
			// reward with both IDs at zero shows nothing.
			if (rewardData.itemID != 0)
			{
				// Entries are instantiated on every call; earlier copies are destroyed above.
				EventRewardBox newItem = Instantiate<EventRewardBox>(rewardTemplate);
				newItem.gameObject.SetActive(true);
				newItem.transform.SetParent(trans);
				newItem.transform.Identity();
				newItem.Populate(rewardData);
				listItems.Add(newItem);
			}
			else if (rewardData.unitID != 0)
			{
				HeroDetails newItem = Instantiate<HeroDetails>(heroTemplate);
				newItem.gameObject.SetActive(true);
				newItem.transform.SetParent(trans);
				newItem.transform.Identity();
				newItem.SetData(Managers.Hero.GetHero(rewardData.unitID));
				listHeroes.Add(newItem);
			}
		}
		// Templates are hidden after cloning; the clones are activated explicitly when created.
		heroTemplate.gameObject.SetActive(false);
		rewardTemplate.gameObject.SetActive(false);
	}
}

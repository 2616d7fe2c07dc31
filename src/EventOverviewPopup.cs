/*
 * Shows the current event in three pages: chest opening, player rankings and ranking rewards.
 * ToggleCategory chooses the page and rebuilds it through Populate. Update shows the countdown and
 * claims the rewards automatically once tracking ends. The rewarded flag blocks repeated claims or
 * opens until a callback or the REWARD_DATA_DISPLAYED message clears it. Lists of rank rows,
 * reward rows and coin pips are pooled: they are hidden and reused rather than destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using CalveLor;

public class EventOverviewPopup : GenericPopup {
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private Image[] buttons;
	[SerializeField] private GameObject[] pages;
	[SerializeField] private Sprite spriteOn;
	[SerializeField] private Sprite spriteOff;
	[SerializeField] private Image banner;

	[SerializeField] private TextMeshProUGUI eventDescription;
	[SerializeField] private Image eventCoin;
	[SerializeField] private TextMeshProUGUI eventCoinTotal;
	[SerializeField] private Image pipTemplate;
	[SerializeField] private Sprite pipFilled;
	[SerializeField] private Sprite pipEmpty;
	[SerializeField] private Image buyButton;
	[SerializeField] private Sprite buttonOn;
	[SerializeField] private Sprite buttonOff;
	[SerializeField] private Image buy1Button;
	[SerializeField] private Image buyAllButton;
	[SerializeField] private TextMeshProUGUI buyAllLabel;
	[SerializeField] private GameObject chest;

	[SerializeField] private EventRankingRewardTemplate rewardTemplate;
	[SerializeField] private RankListItem rankTemplate;
	[SerializeField] private TextMeshProUGUI playerName;
	[SerializeField] private TextMeshProUGUI playerRank;
	[SerializeField] private TextMeshProUGUI eventTime;

	private int category;
	private int _eventID;
	private ServiceEventData data;
	private bool rewarded;
	private GameObject chestInstance;
	private List<EventRankingRewardTemplate> listItems = new List<EventRankingRewardTemplate>();
	private List<RankListItem> rankingList = new List<RankListItem>();
	private List<Image> pips = new List<Image>();	

	public static string ResourcePath {
		get {return "Popups/EventOverviewPopup";}
	}

	protected override void OnEnable () {
		// The ID is fixed when the popup is enabled. If no event is current it is -1, GetEventByID
		// finds nothing and Populate leaves the popup as it was.
		_eventID = Managers.Events.CurrentEventID;
		Populate();
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
		Messenger.AddListener("REWARD_DATA_DISPLAYED", ResetReward);
	}

	protected override void OnDisable ()
	{
		Messenger.RemoveListener("REWARD_DATA_DISPLAYED", ResetReward);
	}

	void Update()
	{
		if (data != null && eventTime != null)
		{
			if (data.IsEventTracking)
			{
				eventTime.text = FormatUtils.TimeConcise(data.TrackingTimeRemaining);
			}
			else if (data.IsEventActive)
			{
				eventTime.text = "Claim Rewards";
				// A claim is sent only once while rewarded stays true. The claim callback clears
				// the flag and refreshes the popup.
				if (!rewarded && !data.IsEventTracking && data.IsEventActive && !data.rewardClaimed && data.Level>1)
				{
					rewarded = true;
					Managers.Events.ClaimRewards(data.id, response => {
						rewarded = false;
						Populate();
					});
				}
			}
			else {
				eventTime.text = "Event Ended";
			}
		}
	}

	public void Populate()
	{
		data = Managers.Events.GetEventByID (_eventID); 
		if (data == null)
			return; 

		// This request fills the ranking fields when its response arrives. Page 1 below reads
		// whatever those fields hold at this moment.
		Managers.Events.GetEventRankings(data.id);
		title.text = data.name; 
		ServiceItemData itemData = Managers.Item.GetItemData(data.rewardItem); 
		// When the reward item's sprite loads it replaces pipFilled, and the pips are redrawn with
		// it.
		DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<Sprite>(itemData.ImageAsset.assetName, itemData.ImageAsset.assetBundleID, g => {
			pipFilled = g;
			FillPips();
		});

		for (int i = 0; i < pages.Length; i++)
			pages[i].SetActive (i == category); 

		switch (category)
		{
		case 0:
			{
				eventDescription.text = data.description;
				double coinTotal = Managers.Item.GetNumUserItem(data.rewardItem);
				eventCoinTotal.SetCharArray (AppUtil.FormatLargeNumberNoAlloc (coinTotal));
				// Each call replaces the chest instance under the chest object; the earlier instance
				// is removed.
				DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>(data.chestImageAssets.assetName, data.chestImageAssets.assetBundleID, g => {
					if (g != null)
					{
						if (chestInstance != null)
							Destroy(chestInstance);
						chestInstance = Instantiate<GameObject>(g);
						chestInstance.transform.SetParent (chest.transform);
						chestInstance.transform.Identity ();
						chest.gameObject.SetActive (true);
					}
				});
				FillPips();
				
				buyButton.sprite = buttonOn;
				// For example, with rewardCost 10: 15 coins show only the single buy button. 25
				// coins show the Open 1 and Open all buttons, and the label reads "Open x2".
				int cost2 = 2 * data.rewardCost;
				buyButton.gameObject.SetActive(coinTotal < cost2);
				buy1Button.gameObject.SetActive(coinTotal >= cost2);
				
				buyAllButton.gameObject.SetActive(coinTotal >= cost2);
				buyAllLabel.text = string.Format("Open x{0}", Mathf.FloorToInt((float)coinTotal/data.rewardCost));
			}
			break;

		case 1:
			{
				playerName.color = Color.yellow;
				playerRank.color = Color.yellow;
				playerName.text = Managers.Events.currentPlayerRank[0].rank + ". "+ Managers.Player.UserData.Name;
				playerRank.text = "Lv "+Managers.Events.currentPlayerRank[0].level;

				// The template is shown during cloning so the clones are active. Reused rows are
				// reactivated one by one. Rows beyond the ranking count stay hidden.
				rankTemplate.gameObject.SetActive(true);
				Transform trans = rankTemplate.transform.parent;
				foreach (var item in rankingList)
				{
					item.gameObject.SetActive(false);
				}

				int count = Managers.Events.rankings.Count;
				for (int i = 0; i < count; i++)
				{
					RankListItem item;
					if (i >= rankingList.Count)
					{
						item = Instantiate<RankListItem>(rankTemplate);
						item.transform.SetParent(trans);
						rankingList.Add(item);
					}
					else
					{
						item = rankingList[i];
						item.gameObject.SetActive(true);
					}

					item.Populate(Managers.Events.rankings[i]);
				}

				rankTemplate.gameObject.SetActive(false);
			}
			break;

		case 2:
			{
				rewardTemplate.gameObject.SetActive(false);
				Transform trans = rewardTemplate.transform.parent;
				// Every pooled row is shown first. Rows beyond the reward count are hidden again
				// after the loop.
				foreach (var item in listItems)
				{
					item.gameObject.SetActive(true);
				}

				int count = data.rankingRewards.Count;
				int j = 0;
				for (; j < count; j++)
				{
					EventRankingRewardTemplate item;
					if (j >= listItems.Count)
					{
						item = Instantiate<EventRankingRewardTemplate>(rewardTemplate);
						item.gameObject.SetActive(true);
						item.transform.SetParent(trans);
						item.transform.Identity();
						listItems.Add(item);
					}
					else
					{
						item = listItems[j];
						item.gameObject.SetActive(true);
					}
					
					item.Populate(data.rankingRewards[j]);
				}
				for (; j < listItems.Count; j++)
				{
					listItems[j].gameObject.SetActive(false);
				}
				rewardTemplate.gameObject.SetActive(false);
			}
			break;
		}

		
		for (int i = 0; i < buttons.Length; i++)
			buttons[i].sprite = i == category ? spriteOn : spriteOff;

		DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(data.bannerImageAssets.assetName, data.bannerImageAssets.assetBundleID, s => {
			if (s != null)
			{
				banner.sprite = s;
				banner.enabled = true;
				banner.preserveAspect = true;
			}
			else
			{
				banner.enabled = false;
			}
		});
	}

	/// <summary>
	/// Draws one pip per coin of rewardCost and fills the first pips up to the coins held. For
	/// example, rewardCost 5 with 3 coins shows 3 filled and 2 empty. Extra pooled pips stay
	/// hidden. The template parents each clone without keeping world position.
	/// </summary>
	void FillPips()
	{
		eventCoin.sprite = pipFilled;
		double coinTotal = Managers.Item.GetNumUserItem(data.rewardItem);
		pipTemplate.gameObject.SetActive(true);
		foreach (var item in pips)
		{
			item.gameObject.SetActive(false);
		}
		for (int i = 0; i < data.rewardCost; i++) {
			Image img;
			if (i >= pips.Count)
			{
				img = Instantiate<Image>(pipTemplate);
				img.transform.SetParent (pipTemplate.transform.parent, false);
				pips.Add(img);
			}
			else
			{
				img = pips[i];
				img.gameObject.SetActive(true);
			}
			img.sprite = pipEmpty;
		}
		for (int i = 0; i < coinTotal && i<pips.Count; i++)
			pips[i].sprite = pipFilled;

		pipTemplate.gameObject.SetActive (false);
	}

	public void ToggleCategory(int id)
	{
		category = id; 
		Populate(); 
	}

	private void ResetReward()
	{
		rewarded = false;
	}

	public void OnTapOpen()
	{
		OnOpen(false);
	}

	public void OnTapOpenAll()
	{
		OnOpen(true);
	}	

	void OnOpen(bool all = false)
	{
		if (data == null || rewarded)
			return;
		
		double amt = Managers.Item.GetNumUserItem(data.rewardItem);
		int count = 1;

		// The message shows the shortfall, for example "You need 4 more!" with 6 coins and a cost
		// of 10.
		if (amt < data.rewardCost)
		{
			Managers.ScreenMgr.Say(string.Format("You need {0} more!", data.rewardCost - amt));
		}
		else
		{
			rewarded = true;
			if (all)
			{
				// Opens as many as can be afforded: 25 coins at a cost of 10 gives 2.
				count = Mathf.FloorToInt((float)amt / data.rewardCost);
			}
			Managers.Events.PullEventItem(data.id, count, response => {
				Populate(); 
			});
			Managers.Audio.PlaySound("SFX/hero_reward");
			// The local count drops before the server replies, so the Populate right after already
			// shows the spend. The rewarded flag stays set until the REWARD_DATA_DISPLAYED message
			// clears it.
			Managers.Item.RemoveUserItem(data.rewardItem, count*data.rewardCost); // force local num to update
			Populate(); 
		}
	}
	
	public void OnTapChestInfo()
	{
		var popup = ResourcePopup.StaticLoadAndOpenPopup<EventChestRewardsPopup>();
	}
}

/*
 * Shows the popup for building upgrade 10. It lists the repair costs while the boat is below its
 * max level, shows the held and claimable counts of item 3, and offers the reset entry once the
 * boat has any level. Refresh rebuilds the view and reloads the shared data field. It runs on
 * enable (except in the dashboard build), from Initialize, on each ITEM_DATA_UPDATED broadcast and
 * after each repair tap, while Update redraws the level bar every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;
using CalveLor;

public class BoatPopup : GenericPopup
{
	private const string kConfirmMessage = "Set sail for new shores leaving behind all the items, sand dollars, and generators you've built for a new island and a chest of booty ({0} Doubloons).";
	[SerializeField]
	private TextMeshProUGUI           descriptionLabel;
	[SerializeField]
	private GameObject                resetCurrencySlot;
	[SerializeField]
	private GameObject                newResetCurrencySlot;
	[SerializeField]
	private TextMeshProUGUI           resetCurrencyAmount;
	[SerializeField]
	private TextMeshProUGUI           newResetCurrencyAmount;
	[SerializeField]
	private TextMeshProUGUI           bonusAmount;
	[SerializeField]
	private ItemWidget				  itemCostTemplate;
	[SerializeField]
	private Image					  levelProgress;
	[SerializeField]
	private TextMeshProUGUI           levelLabel;
	[SerializeField]
	private TextMeshProUGUI           levelLockLabel;
	[SerializeField]
	private GameObject                levelLockProgressGroup;
	[SerializeField]
	private GameObject                levelLockRepairButton;
	[SerializeField]
	private GameObject                levelLockPanel;
	[SerializeField]
	private GameObject                repairPanel;
	[SerializeField]
	private GameObject                resetPanel;
	[SerializeField]
	private GameObject                resetDescPanel;
	[SerializeField]
	private Image                     button;
	[SerializeField]
	private Button                    buttonObject;
	[SerializeField]
	private Sprite                    canBuy;
	[SerializeField]
	private Sprite                    cantBuy;
	
	private Action                    closeAction;
	/// <summary>
	/// Loaded by each Refresh; the repair handlers read it, so it is null until Refresh has run
	/// once.
	/// </summary>
	private ServiceBuildingUpgradeData data;
	/// <summary>
	/// Pool of clones of itemCostTemplate; UpdateItems grows it to the cost count and hides the
	/// surplus rather than destroying it.
	/// </summary>
	private List<ItemWidget> itemCostIcons = new List<ItemWidget>();
	
	public static string ResourcePath { get { return "Popups/BoatPopup"; } }
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		Messenger.AddListener("ITEM_DATA_UPDATED", Refresh);

		// The dashboard build stops here: no HUD hiding, no indicator closing and no Refresh.
		if(Managers.App.IsDashboardVersion)
		{
			return;
		}
		
		if (MainHUDController.Instance != null)
		{
			MainHUDController.Instance.ShowHUDElements(MainHUDController.EElement.Village, false);
		}
		
		GeneratorIndicatorPopup growIndicator = GameObject.FindObjectOfType<GeneratorIndicatorPopup>();
		if (growIndicator != null)
		{
			Managers.Canvas.ImmediatelyClosePopup(growIndicator);
		}
		
		Refresh();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		Messenger.RemoveListener("ITEM_DATA_UPDATED", Refresh);
	}
	
	public void Update()
	{
		if (levelProgress)
		{
			// Whole levels plus the fraction toward the next, divided by the boat's level
			// requirement: level 4 with 50 of 100 XP and a requirement of 10 gives 0.45; the clamp
			// keeps the bar full past the requirement.
			float progress = ((Managers.Player.Level + (float)Managers.Progression.XP / (float)Managers.Progression.NextLevelXP) / (float)Managers.BuildingUpgrade.BoatPlayerLevelReq);
			
			levelProgress.fillAmount = Mathf.Clamp01(progress);
		}
	}
	
	
	
	public void Initialize()
	{
		UtilitiesUI.MakeTooltip(resetCurrencySlot, Managers.Item.GetItemData(3));
		UtilitiesUI.MakeTooltip(newResetCurrencySlot, Managers.Item.GetItemData(3));

		Refresh();
	}
	
	public void Refresh()
	{
		UpdateResetCurrency();
		
		data = Managers.BuildingUpgrade.GetBuildingUpgrade(10);
		bool hasChest = data.Level > 0;
		
		// Refresh always hides the level-lock panel; the repair panel shows while Level is below
		// MaxLevel, e.g. only at level 0 when MaxLevel is 1.
		levelLockPanel.SetActive(false);
		repairPanel.SetActive(data.Level < data.MaxLevel);
		
		if (data.Level < data.MaxLevel)
		{
			UpdateItems();
		}
		
		resetPanel.SetActive(hasChest);
	}
	
	public void UpdateResetCurrency()
	{
		double coins = Managers.Item.GetNumUserItem(3);
		resetCurrencyAmount.text = AppUtil.FormatLargeNumberAsString(coins, false);
		// The bonus line reuses the held count as a percentage, so 25 held reads "+25% Boost"
		// after AppUtil formatting.
		bonusAmount.text = "+" + AppUtil.FormatLargeNumberAsString(coins, false) + "% Boost";
		newResetCurrencyAmount.text = AppUtil.FormatLargeNumberAsString(Managers.Progression.GetNewResetCurrencyAmount(), false);
	}
	
	public void OnTapRepairNoCost()
	{
		// Raises the level without spending any cost; ResetBoatController listens for the
		// BUILDING_DATA_UPDATED broadcast to swap the boat art.
		data.Level++;
		
		Messenger.Broadcast("BUILDING_DATA_UPDATED");
		Managers.Stats.IncrementSessionStatistic("buildings_upgraded", 1);
		
		Managers.Audio.PlaySound("SFX/build_boat");
		
		Managers.GameServices.recordBoatRepaired();
		Managers.Save.MarkDirty();
		
		Refresh();
	}
	
	public void OnTapRepair()
	{
		List<ServiceItemCost> missingItems = new List<ServiceItemCost>();
		// On a failed purchase there is no sound or save, but Refresh still runs so costs and
		// button state are redrawn.
		if (Managers.BuildingUpgrade.TryPurchaseUpgrade(data, ref missingItems))
		{
			Managers.Audio.PlaySound("SFX/build_boat");
			
			Managers.GameServices.recordBoatRepaired();
			Managers.Save.MarkDirty();
		}
		
		Refresh();
	}
	
	public void OnTapReset()
	{
		// Opens ResetPopup only when a reset would award more than zero; otherwise NoCoinsPopup is
		// shown.
		if (Managers.Progression.GetNewResetCurrencyAmount() > 0)
		{
			ResetPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ResetPopup>();
			popup.Initialize("", null);
		}
		else
		{
			NoCoinsPopup noCoinsPopup = ResourcePopup.StaticLoadAndOpenPopup<NoCoinsPopup>();
		}
	}
	
	void OnConfirmReset()
	{
		Managers.Audio.PlaySound("SFX/sail_away_sfx");
		Managers.Audio.PlayMusic("sail_away_music");

		// Captured before TriggerReset runs; ResetBoatController.LandBoat later shows the coin
		// chest only when this value is above zero.
		Managers.Progression.claimedResetCoins = Managers.Progression.GetNewResetCurrencyAmount();
		Managers.Player.TriggerReset();
		Managers.Canvas.OnHomePressed();
		OnClickExit();
		Managers.World.StartReset.Invoke();
	}

	void UpdateItems()
	{
		ServiceBuildingUpgradeData boatUpgrade = Managers.BuildingUpgrade.GetBuildingUpgrade(10);
		int i = 0;
		for (; i < boatUpgrade.Cost.Count; i++)
		{
			var cost = boatUpgrade.Cost[i];


			if (i >= itemCostIcons.Count)
			{
				ItemWidget itemIcon = (ItemWidget) Instantiate(itemCostTemplate);
				itemIcon.transform.SetParent(itemCostTemplate.transform.parent);
				itemIcon.transform.Identity();
				itemCostIcons.Add(itemIcon);
				UtilitiesUI.MakeTooltip(itemIcon, Managers.Item.GetItemData(cost.itemID));
			}
			
			
			
			// Needed because the template is hidden after the first pass, so later clones start
			// inactive.
			itemCostIcons[i].gameObject.SetActive(true);
				float current = cost.itemCount;
				itemCostIcons[i].Populate(cost.itemID, current);
		}
		
		// Hides leftover pooled widgets; with 3 costs and 5 widgets, entries 3 and 4 are hidden.
		for (; i < itemCostIcons.Count; i++)
		{
			itemCostIcons[i].gameObject.SetActive(false);
		}
		
		itemCostTemplate.gameObject.SetActive(false);
		
		List<ServiceItemCost> missingItems = new List<ServiceItemCost>();
		Action helpAction = null;
		if (Managers.BuildingUpgrade.CanPurchaseUpgrade(boatUpgrade, ref missingItems, out helpAction))
		{
			button.sprite    = canBuy;
			buttonObject.enabled = true;
		}
		else
		{
			button.sprite    = cantBuy;
			buttonObject.enabled = false;
		}
	}
	
	public override void OnClickExit()
	{
		base.OnClickExit();
		
		if (closeAction != null)
		{
			closeAction();
		}
	}
	
	public void OnTapMoreInfo()
	{
		Managers.Tutorial.ManuallyTriggerTutorial("boat_details");
	}
}

/*
 * Holds the server's list of active events and answers queries about them: the current event,
 * lookups by ID, location or generator item, and production and speed multipliers. Each API
 * response replaces the list, and the file's popups read the ranking fields that the rankings
 * callback fills. Upgrades bought with gems are queued in one JSON object and sent together in a
 * single call, either when SaveUpgradePurchases runs or when the application quits. Save data and
 * level-up requests write the event XP, worker placements and upgrade levels.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using System;
using System.Collections.Generic;

public class EventManager : GameManager
{
	public static int VILLAGE_GENERATORS_EVENT_ID = 0;
	
	public ServiceEventData ActiveEvent
	{
		// Returns the first event whose ID is not the village one, whether or not it is running at
		// the moment.
		get { return activeEvents != null ? activeEvents.Find(e => e.id != VILLAGE_GENERATORS_EVENT_ID) : null; }
	}
	
	public int CurrentEventID
	{
		get 
		{
			int id = -1;
			if (activeEvents != null)
			{
				long time = DorvaDex.AbstractManagers.GameTime.seconds;
				foreach (ServiceEventData data in activeEvents)
				{
					// The start is exclusive and the end inclusive. With startTime 100 and
					// eventDuration 50, times 101 to 150 match. If several events match, the last
					// one in the list wins.
					if (data.id != VILLAGE_GENERATORS_EVENT_ID && data.startTime < time && data.startTime+data.eventDuration>=time)
					{
						id = data.id;
					}
				}
			}
			return id;
		}
	}

	[NonSerialized]
	private List<ServiceEventData> activeEvents;
	
	public List<ServiceEventRankingData> rankings;
	public List<ServiceEventCurrentPlayerRankingData> currentPlayerRank;

	public EventManager()
	{
		activeEvents = new List<ServiceEventData>();
	}
	
	public override void Startup ()
	{
		_status = TManagerStatus.Started;
	}
	
	public override void Shutdown ()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	public override void OnAPIResponse(JSONObject json)
	{
		List<ServiceEventData> events = new List<ServiceEventData>();
		if (json.FieldValue("active_events", ref events))
		{
			
			// The whole list is replaced. Each event is then registered as the XP manager for its
			// generator item.
			activeEvents = events;
			foreach (ServiceEventData eventData in activeEvents)
			{
				Managers.Item.AddXPManager(eventData.generatorItem, eventData);
			}
			Messenger.Broadcast("EVENT_DATA_UPDATED");
		}
		
		List<int> resetEvents = new List<int>();
		// This block runs after any new active_events list is installed, so reset IDs are looked
		// up in that new list. Unknown IDs are skipped. A matching event loses every generator
		// item the user holds.
		if (json.FieldValue("reset_events", ref resetEvents))
		{
			for (int i = 0; i < resetEvents.Count; i++)
			{
				ServiceEventData eventData = GetEventByID(resetEvents[i]);
				if (eventData == null)
					continue;
				
				Managers.Item.RemoveUserItem(eventData.generatorItem, Managers.Item.GetNumUserItem(eventData.generatorItem));
			}
		}
	}
	
	public override void AppendSaveData(JSONObject saveData)
	{
		JSONObject eventsSave = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject eventSave = null;
		
		foreach (ServiceEventData eventData in activeEvents)
		{
			eventSave = new JSONObject(JSONObject.Type.OBJECT);
			eventSave.AddField("event_id", eventData.id);
			eventSave.AddField("xp", eventData.XP);
			
			JSONObject heroData = new JSONObject(JSONObject.Type.OBJECT);
			
			foreach (ServiceEventWorkerPlacementData placementData in eventData.workerAssignments.Values)
			{
				JSONObject heroObj = new JSONObject(JSONObject.Type.OBJECT);
				heroObj.AddField("hero_id", placementData.heroID);
				heroObj.AddField("generator_id", placementData.generatorID);
				heroObj.AddField("slot_id", placementData.slotID);
				heroData.Add(heroObj);
			}
			
			eventSave.AddField("hero_data", heroData);
			
			JSONObject upgradeData = new JSONObject(JSONObject.Type.OBJECT);
			
			foreach (ServiceEventUpgradeData upgradeItems in eventData.upgrades)
			{
				// Upgrades at level 0 are left out of the save.
				if (upgradeItems.level > 0)
				{
					JSONObject upObj = new JSONObject(JSONObject.Type.OBJECT);
					upObj.AddField("upgrade_id", upgradeItems.id);
					upObj.AddField("level", upgradeItems.level);
					upgradeData.Add(upObj);
				}
			}
			
			eventSave.AddField("upgrade_data", upgradeData);
			
			// Events are keyed by their ID as a string.
			eventsSave.AddField(eventData.id.ToString(), eventSave);
		}
		
		saveData.AddField("event_data", eventsSave);
	}
	
	public ServiceEventData GetEventByID(int id)
	{
		return activeEvents.Find(e => e.id == id);
	}
	
	public ServiceEventData GetEventByLocation(ServiceWorldLocationData location)
	{
		for (int i = 0; i < activeEvents.Count; i++)
		{
			if (activeEvents[i].location == location)
				return activeEvents[i];
		}
		
		return null;
	}
	
	public IXPManager GetXPManager(int itemID)
	{
		for (int i = 0; i < activeEvents.Count; i++)
		{
			if (activeEvents[i].generatorItem == itemID)
				return activeEvents[i];
		}
		
		return null;
	}
	
	public void LevelUp(int eventID, int newLevel, APICallback callback = null)
	{
		// The save string is read before MarkAsSaved runs, so the request carries the current
		// state.
		StartCoroutine(Service.EventLevelUp(Managers.Save.GetSaveDataString(), eventID, newLevel, callback));
		
		Managers.Save.MarkAsSaved();
	}
	
	//----------------------RANKING----------------------//
	public void GetEventRankings(int eventID)
	{
		StartCoroutine(Service.GetEventRankings(eventID, OnEventRankings));
	}
	
	private void OnEventRankings(APIResponse response)
	{
		Debug.Log("EventRankings: " + response.Response.Result);

		var dataJson = response.jsonData;
		// These fields are filled only by this callback. Both popups index currentPlayerRank[0],
		// so they rely on a response having been received.
		dataJson.FieldValue("event_rankings", ref rankings);
		dataJson.FieldValue("event_player_rank", ref currentPlayerRank);
	}
	
	public double GetWorkerProductionBonus(int generatorID)
	{
		foreach (ServiceEventData ev in activeEvents)
		{
			double bonus = ev.GetWorkerProductionBoost(generatorID);
			// The first event that gives a boost above 1.0 decides the result. Boosts from several
			// events are not combined. With no boost the result is the neutral 1.0.
			if (bonus > 1.0) { return bonus; }
		}
		return 1.0;
	}
	
	public double GetGeneratorOutputBonusFromUpgrades(int generatorID)
	{
		double bonus = 1;
		
		for (int i = 0; i < activeEvents.Count; i++)
		{
			for (int j = 0; j < activeEvents[i].upgrades.Count; j++)
			{
				ServiceEventUpgradeData upgrade = activeEvents[i].upgrades[j];
				
				if (upgrade.level > 0 && upgrade.boostID == generatorID && upgrade.amount > 0.0) 
				{ 
					// Matching upgrades from all events multiply together. For example, 1.5 and
					// 2.0 give 3.0.
					bonus *= upgrade.LeveledAmount; 
				}
			}
		}
		
		return bonus;
	}
	
	public double GetGeneratorSpeedBonusFromUpgrades(int generatorID)
	{
		double bonus = 1;
		
		for (int i = 0; i < activeEvents.Count; i++)
		{
			for (int j = 0; j < activeEvents[i].upgrades.Count; j++)
			{
				ServiceEventUpgradeData upgrade = activeEvents[i].upgrades[j];
				
				if (upgrade.level > 0 && upgrade.boostID == generatorID && upgrade.speed > 0.0) 
				{ 
					bonus *= upgrade.LeveledSpeed; 
				}
			}
		}
		
		return bonus;
	}
	
	public double GetUpgradeGemCost(double softCost, int eventID = 0)
	{
		double baseCost = 0.0;
		double baseCostExp = 0.05;
		
		if (eventID == VILLAGE_GENERATORS_EVENT_ID)
		{
			baseCost = Managers.App.GetConfigFloat("village_upgrade_base_hc_cost", 0f);
			baseCostExp = Managers.App.GetConfigFloat("village_upgrade_base_hc_growth", 0.05f);
		}
		else
		{
			ServiceEventData data = Managers.Events.GetEventByID(eventID);
			baseCost = data.upgradeBaseGems;
			baseCostExp = data.upgradeBaseExponent;
		}
		
		double gemCost = baseCost * Math.Pow(softCost, baseCostExp);
		
		// ensure cost is always a multiple of 5
		gemCost = 5.0 * Math.Ceiling(gemCost / 5.0);
		
		return gemCost;
	}
	
	// record an upgrade purchase that we can cache and bulk send
	private JSONObject upgradePurchaseData = null;
	
	public void PurchasedHCUpgrade(int upgradeID, int level, int cost)
	{
		if (upgradePurchaseData == null)
			upgradePurchaseData = new JSONObject(JSONObject.Type.OBJECT);
		
		JSONObject purchase = new JSONObject(JSONObject.Type.OBJECT);
		purchase.AddField("upgrade_id", upgradeID);
		purchase.AddField("level", level);
		purchase.AddField("hc", cost);
		upgradePurchaseData.Add(purchase);
	}
	
	public void SaveUpgradePurchases()
	{
		if (upgradePurchaseData != null && upgradePurchaseData.numChildren > 0)
		{
			string jsonString = upgradePurchaseData.ToString();
			// The queued JSON is UTF-8 encoded and sent as Base64. Clearing it afterwards starts a
			// new batch, and an empty or absent batch sends nothing.
			byte[] textBytes = System.Text.Encoding.UTF8.GetBytes(jsonString);
			StartCoroutine(Service.BoughtHCUpgrades(System.Convert.ToBase64String(textBytes), null));
			
			upgradePurchaseData = null;
		}
	}
	
	void OnApplicationQuit()
	{
		SaveUpgradePurchases();
	}
	
	public void PullEventItem(int eventID, int number = 1, APICallback callback = null)
	{
		StartCoroutine(Service.OpenEventItem(eventID, number, callback));
	}
	
	public void ClaimRewards(int eventID, APICallback callback = null)
	{
		StartCoroutine(Service.ClaimEventRewards(eventID, callback));
	}
}

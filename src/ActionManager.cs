/*
 * Keeps the list of service actions from the API response and a per-location index of it, and
 * writes actions that gained levels into save data. Answers queries about locations, locks, item
 * drops and workers. It also runs survivor auto-assignment on the main thread. Data messages or
 * enabling the setting raise a flag, and the next Update consumes it. The pass then greedily
 * places the most productive unlocked heroes into open action slots, favouring actions that drop
 * items still needed for owned generator upgrades.
 */
using System;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using System.Collections.Generic;
using System.Linq;

public class ActionManager : GameManager {

	private List<ServiceActionData> actions;
	private Dictionary<int, List<ServiceActionData>> locationActionMap;

	#region Service Properties

	private static int? defaultWorkerSlotCount;
	public static int DefaultWorkerSlotCount {
		get {
			// Read from config once, with 4 as the fallback, and cached for later reads.
			defaultWorkerSlotCount = defaultWorkerSlotCount ?? Managers.App.GetConfigInt("worker_slot_count", 4);
			return defaultWorkerSlotCount.Value;
		}
	}

	#endregion

	#region GameManager API

	public override void Startup() {
		
		_status = TManagerStatus.Started;

		// Any building, generator or hero data change may request an auto-assign pass; Shutdown
		// must remove these same three listeners.
		Messenger.AddListener("BUILDING_DATA_UPDATED", CheckAutoAssign);
		Messenger.AddListener("GENERATOR_DATA_UPDATED", CheckAutoAssign);
		Messenger.AddListener("HERO_DATA_UPDATED", CheckAutoAssign);
	}

	public override void Shutdown() {

		_status = TManagerStatus.Shutdown;

		Messenger.RemoveListener("BUILDING_DATA_UPDATED", CheckAutoAssign);
		Messenger.RemoveListener("GENERATOR_DATA_UPDATED", CheckAutoAssign);
		Messenger.RemoveListener("HERO_DATA_UPDATED", CheckAutoAssign);
	}

	public override void OnAPIResponse(JSONObject json) {

		// Only a response carrying action_data replaces the list and rebuilds the index. The
		// location methods below depend on locationActionMap, which exists only after that.
		if (json.FieldValue("action_data", ref actions)) {
			// lets construct a dictionary for looking up actions by location without any looping
			locationActionMap = new Dictionary<int, List<ServiceActionData>>();
			for (int i = 0; i < actions.Count; i++) {
				List<ServiceActionData> locationActions;
				if (!locationActionMap.TryGetValue(actions[i].locationID, out locationActions)) {
					locationActions = new List<ServiceActionData>();
					// Lists keep response order, so the first action of each location sits at
					// index 0, which the lock methods treat as the location's lock entry.
					locationActionMap.Add(actions[i].locationID, locationActions);
				}
				locationActions.Add(actions[i]);
			}
		}
	}

	public override void AppendSaveData(DorvaDex.Data.JSONObject saveData) {

		if (actions == null) {
			return;
		}
		
		DorvaDex.Data.JSONObject actionsObj = new DorvaDex.Data.JSONObject(DorvaDex.Data.JSONObject.Type.OBJECT);
		for (int i = 0; i < actions.Count; i++) {
			// Only actions that gained levels this session are written, keyed by ID as text with
			// the total Level; for example, base level 1 plus 2 gained saves "12": 3 for action
			// 12.
			if (actions[i].LevelsGained == 0) {
				continue;
			}
			actionsObj.AddField(actions[i].ID.ToString(), actions[i].Level);
		}

		// The key is omitted entirely when no action gained a level.
		if (actionsObj.numChildren > 0) {
			saveData.AddField("action_data", actionsObj);
		}
	}

	#endregion

	public ServiceActionData GetActionByID(int actionID) {
		// Linear scan; returns null when no action has that ID.
		for (int i = 0; i < actions.Count; i++) {
			if (actions[i].ID == actionID) {
				return actions[i];
			}
		}
		return null;
	}
	
	public List<ServiceActionData> GetActions() {
		return actions;
	}

	public List<ServiceActionData> GetActionsForLocation(int locationID) {

		// Unknown locations get a fresh empty list; known ones return the stored list itself, so
		// changes to it affect the index.
		if (!locationActionMap.ContainsKey(locationID)) {
			return new List<ServiceActionData>();
		}

		try {
			return locationActionMap[locationID];
		}
		catch (KeyNotFoundException) {
			return new List<ServiceActionData>();
		}
	}

	public bool IsLocationLocked(int locationID) {
		// Unknown locations count as unlocked; otherwise a level 0 first action means locked.
		return locationActionMap.ContainsKey(locationID) ? locationActionMap[locationID][0].Level == 0 : false;
	}

	// Set the "lock" action level 1 (which is a placeholder to unlock the location)
	public void UnlockLocation(int locationID) {
		// Raises the lock entry's level from 0 to 1, which unlocks the location and makes
		// AppendSaveData persist it. The dictionary indexer throws for an unknown location.
		locationActionMap[locationID][0].LevelsGained++;
	}

	public double GetLocationCost(int locationID) {
		return locationActionMap[locationID][0].unlockCost;
	}

	public List<ServiceActionData> GetActionsThatDropItems(List<ServiceItemCost> items) {
		List<ServiceActionData> validActions = new List<ServiceActionData>();
		for (int i = 0; i < actions.Count; i++) {
			for (int j = 0; j < items.Count; j++) {
				// The break adds each action at most once even if it drops several of the listed
				// items.
				if (actions[i].DropsItem(items[j].itemID)) {
					validActions.Add(actions[i]);
					break;
				}
			}
		}
		return validActions;
	}

	public List<ServiceHeroData> GetWorkersForAction(ServiceActionData action) {
		List<ServiceHeroData> workers = new List<ServiceHeroData>();
		List<ServiceHeroData> heroes = Managers.Hero.GetAllHeroes();
		for(int i=0; i<heroes.Count; i++) {
			if(heroes[i].WorkerActionID == action.ID) {
				workers.Add(heroes[i]);
			}
		}
		return workers;
	}

	public void RemoveWorker(int actionID, int slotIndex) {
		for(int i=0; i<Managers.Hero.GetAllHeroes().Count; i++) {
			ServiceHeroData hero = Managers.Hero.GetAllHeroes()[i];
			// Only the action ID is cleared; the hero's slot index is left as it was.
			if(hero.WorkerActionID == actionID && hero.WorkerActionSlot == slotIndex)
				hero.WorkerActionID = 0;
		}
	}

	public double GetItemRateOfChange(int itemID) {
		double sleepRate = 0;
		for(int i=0; i<actions.Count; i++) {
			List<ServiceHeroData> workers = GetWorkersForAction(actions[i]);
			foreach(ServiceHeroData hero in workers) {
				// Each worker adds the action's estimated rate times its boosted multiplier, e.g.
				// 0.5 with multipliers 1 and 1.5 gives 1.25.
				sleepRate += actions[i].GetEstimatedItemRateOfChange(itemID) * hero.BoostedProdMultiplier;
			}
		}
		return sleepRate;
	}

	public bool IsLockedByUpgrade(ServiceActionData action) {
		if(action.requiredUpgradeID == 0) {
			return false;
		}
		ServiceGeneratorUpgradeData gu = Managers.GeneratorUpgrade.GetGeneratorUpgrade(action.requiredUpgradeID);
		// An upgrade that is missing or still at level 0 keeps the action locked.
		return gu == null || gu.Level == 0;
	}

	void Update() {
		List<ServiceHeroData> heroes = Managers.Hero.GetAllHeroes();
		for(int i=0; i<heroes.Count; i++) {
			heroes[i].CheckForWorkerProduction(0f);
		}
		
		if (_forceAutoAssign) {
			// The flag is cleared before the pass, so one pass runs per frame however many
			// requests arrived.
			_forceAutoAssign = false;
			AutoAssignSurviors();
		}
	}

	public bool IsAutoAssignAllowed {
		get { return PlayerPrefs.GetInt("cc_auto_assign_survivors", 0) == 1; }
		set {
			// Enabling also queues a pass on the next Update; the setting is stored as 1 or 0.
			if (value) _forceAutoAssign = true;
			PlayerPrefs.SetInt("cc_auto_assign_survivors", value ? 1 : 0);
		}
	}
	
	public void CheckAutoAssign() {
		if (IsAutoAssignAllowed) {
			_forceAutoAssign = true;	// use this flag to make sure auto-assign happens on the main thread
		}
	}
	
	private bool _forceAutoAssign = false;
	private Coroutine _autoAssign;
	
	private void AutoAssignSurviors() {
		List<ServiceHeroData> assignedHeroes = new List<ServiceHeroData>();
		List<ServiceHeroData> availableHeroes = new List<ServiceHeroData>(Managers.Hero.GetUnlockedHeroes());
		// Sorted by descending ProdMultiplier, so index 0 is always the strongest hero not yet
		// placed.
		availableHeroes.Sort((x, y) => y.ProdMultiplier.CompareTo(x.ProdMultiplier));
		List<ServiceGeneratorUpgradeData> upgradeDatas = new List<ServiceGeneratorUpgradeData>(Managers.GeneratorUpgrade.GetAllUpgrades());
		List<ServiceActionData> availableActions = new List<ServiceActionData>(Managers.Action.actions);
		List<ServiceActionData> filledActions = new List<ServiceActionData>();
		List<ServiceActionData> sortedActions = null;
		Dictionary<ServiceActionData, double> actionRatingLookup = new Dictionary<ServiceActionData, double>();
		Dictionary<ServiceActionData, double> actionProductionLookup = new Dictionary<ServiceActionData, double>();
		Dictionary<int, double> itemNeedLookup = new Dictionary<int, double>();
		upgradeDatas.RemoveAll(gen => gen.Level <= 0);
		// Drops actions whose required item the player lacks, whose location is unknown, locked or
		// needs a higher player level, or whose required upgrade is not owned.
		availableActions.RemoveAll(action => action.requireItem > 0 && Managers.Item.GetNumUserItem(action.requireItem) == 0 || Managers.World.GetLocationByID(action.locationID) == null || Managers.Player.Level < Managers.World.GetLocationByID(action.locationID).requiredPlayerLevel || IsLocationLocked(action.locationID) || IsLockedByUpgrade(action));
		availableActions.ForEach(action => {
			actionRatingLookup.Add(action, double.MaxValue);
			actionProductionLookup.Add(action, 0);
		});
		foreach(ServiceGeneratorUpgradeData gen in upgradeDatas) {
			List<ServiceItemCost> costs = gen.GetCurrentCost();
			foreach(ServiceItemCost item in costs) {
				// Need per item is summed over owned upgrades, each rounded up; costs of 15 and
				// 7.2 for the same item give 15 + 8 = 23.
				double cost = System.Math.Ceiling(item.itemCount * Managers.GeneratorUpgrade.GetCostForLevel(gen.Level));
				if(itemNeedLookup.ContainsKey(item.itemID)) {
					itemNeedLookup[item.itemID] += cost;
				} else {
					itemNeedLookup[item.itemID] = cost;
				}
			}
		}
		while(availableHeroes != null && availableHeroes.Count > 0) {
			availableActions.ForEach(action => {
				// Production is recomputed each round: the sum of reward-0 rate times multiplier
				// over heroes placed in this pass, or the bare rate if none. Every action
				// therefore needs at least one reward.
				List<ServiceHeroData> workers = new List<ServiceHeroData>(assignedHeroes.FindAll(hero => hero.WorkerActionID == action.ID));
				if(workers != null && workers.Count > 0) {
					actionProductionLookup[action] = 0;
					workers.ForEach(hero => actionProductionLookup[action] += action.GetEstimatedItemRateOfChange(action.rewards[0].itemID) * hero.ProdMultiplier);
				} else {
					actionProductionLookup[action] = action.GetEstimatedItemRateOfChange(action.rewards[0].itemID);
				}
				actionRatingLookup[action] = 0;
			});
			foreach(int itemID in itemNeedLookup.Keys) {
				double itemStillNeeded = itemNeedLookup[itemID] - Managers.Item.GetNumUserItem(itemID);
				foreach(ServiceActionData action in availableActions) {
					if(action.DropsItem(itemID)) {
						if(Managers.Item.GetNumUserItem(itemID) < itemNeedLookup[itemID]) {
							// A short item gets a negative rating, deficit over production: have
							// 40, need 100, production 2 gives -30, production 6 gives -10. A
							// satisfied item rates at its production. When an action drops several
							// needed items, the last one visited sets its rating.
							actionRatingLookup[action] = (Managers.Item.GetNumUserItem(itemID) - itemNeedLookup[itemID]) / actionProductionLookup[action];
						} else {
							actionRatingLookup[action] = actionProductionLookup[action];
						}
					}
				}
			}
			
			sortedActions = new List<ServiceActionData>(availableActions);
			// Actions whose slots are all taken by heroes placed in this pass are not candidates.
			sortedActions.RemoveAll(action => assignedHeroes.FindAll(hero => hero.WorkerActionID == action.ID).Count >= action.slotCount);
			if(sortedActions.Count > 0) {
				// Rated actions sort before unrated ones, lowest rating first, so the largest
				// deficit per unit of production wins. Unrated ones follow in ascending
				// production.
				sortedActions.Sort((x, y) => {
					if(actionRatingLookup[x] != 0 && actionRatingLookup[y] != 0) {
						return actionRatingLookup[x].CompareTo(actionRatingLookup[y]);
					}
					if(actionRatingLookup[x] != 0) {
						return -1;
					}
					if(actionRatingLookup[y] != 0) {
						return 1;
					}
					return actionProductionLookup[x].CompareTo(actionProductionLookup[y]);
				});
				
				List<int> ratings = new List<int>();
				sortedActions.ForEach(a => ratings.Add((int)System.Math.Ceiling(actionRatingLookup[a])));
				// Actions that already refused a hero are skipped. When all remaining candidates
				// have refused, Find returns null and the loop ends.
				ServiceActionData action = sortedActions.Find(match => !filledActions.Contains(match));
				ServiceHeroData hero = availableHeroes[0];
				if(action == null) {
					break;
				} else {
					if(AssignHeroToAction(hero, action, assignedHeroes)) {
						availableHeroes.Remove(hero);
						assignedHeroes.Add(hero);
					} else {
						// On failure the hero stays at index 0 and the next round tries the next
						// candidate action.
						filledActions.Add(action);
					}
				}
			} else {
				break;
			}
		}
		Debug.LogWarning("Assigned survivors to actions");
		// World map nodes are refreshed only if the controller currently exists.
		if(SynapseBehaviourSingleton<WorldMapController>.HasInstance) {
			SynapseBehaviourSingleton<WorldMapController>.Instance.RefreshNodes();
		}
	}
	
	private bool AssignHeroToAction(ServiceHeroData placementHero, ServiceActionData action, List<ServiceHeroData> assignedHeroes) {
		if(action != null) {
			List<ServiceHeroData> workers = new List<ServiceHeroData>(Managers.Hero.GetUnlockedHeroes().FindAll(hero => hero.WorkerActionID == action.ID));
			// A hero already working this action counts as placed without changes.
			if(workers.Contains(placementHero)) {
				return true;
			} else {
				ServiceHeroData secondary = null;
				int index = 0;
				// Finds the first slot no current worker occupies. Along the way it remembers the
				// last occupied slot whose worker was not placed in this pass, e.g. with 4 slots
				// and workers in 0 to 2, slot 3 is used.
				for (; index < action.slotCount; index++) {
					bool isFilled = false;
					for(int i=0; i<workers.Count;i++) {
						if(workers[i].WorkerActionSlot == index) {
							isFilled = true;
							if(!assignedHeroes.Contains(workers[i])) {
								secondary = workers[i];
							}
							break;
						}
					}
					if(!isFilled) {
						break;
					}
				}
				if(index < action.slotCount) {
					Managers.Action.RemoveWorker(action.ID, index);
					placementHero.WorkerActionID = action.ID;
					placementHero.WorkerActionSlot = index;
					return true;
				} else if(secondary != null){
					int heroSecondaryID = secondary.WorkerActionID;
					int heroSecondarySlot = secondary.WorkerActionSlot;
					Managers.Action.RemoveWorker(heroSecondaryID, heroSecondarySlot);
					placementHero.WorkerActionID = heroSecondaryID;
					placementHero.WorkerActionSlot = heroSecondarySlot;
					return true;
				} else {
					Debug.LogWarning("Cannot place worker in action. No available slots.");
				}
			}
		}
		return false;
	}
	
	private void AutoAssignHeroes() {
		List<ServiceActionData> avaibleActions = new List<ServiceActionData>(actions);
		avaibleActions.RemoveAll(action => action.Level <= 0);
	}
	
	private struct AutoAssignData {
		public int ItemID;
		public double Need;
		public double Potential;
		public double Kinetic;
		public Dictionary<int, AutoAssignActionData> producingActions;

		public struct AutoAssignActionData {
			public double Rate;
			public ServiceActionData Action;
			public List<ServiceHeroData> heroesToAssign;
		}
	}

}

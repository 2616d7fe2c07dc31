using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DorvaDex;
using DorvaDex.Data;
using TMPro;

public class RewardsManager : GameManager {

	private List<ServiceRewardItemData> offlineRewards = new List<ServiceRewardItemData>();
	public List<ServiceRewardItemData> OfflineRewards {
		get { return offlineRewards; }
	}

	private float totalOfflineTime;
	public float TotalOfflineTime {
		get { return totalOfflineTime; }
	}

	public override void Startup() {
		_status = TManagerStatus.Started;
	}

	public override void Shutdown() {
		_status = TManagerStatus.Shutdown;
	}

	/// <summary>
	/// Called after any service API call. We receive the API result each API call JSONObject. See API
	/// Docs for what fields to expect for each API or even bespoke events returned by the server
	/// (Prestige, Offline Rewards, etc)
	/// </summary>
	/// <param name="json"></param>
	public override void OnAPIResponse(JSONObject json) {

		// Update Rewards - Heros and Resources
		List<ServiceRewardItemData> rewards = new List<ServiceRewardItemData>();;
		if (json.HasField("new_fragments")) {
			JSONObject fragmentsInfoJson = json.GetField("new_fragments");
			for(int i = 0; i < fragmentsInfoJson.list.Count; i++) {
				JSONObject fragmentInfoJson = (JSONObject)fragmentsInfoJson.list[i];
				ServiceRewardItemData reward = new ServiceRewardItemData();
				reward.Type = ServiceRewardItemData.ERewardType.Fragment;
				// Each fragment is keyed by its unit ID, and the field's value is the fragment
				// count.
				reward.ID = Convert.ToInt32(fragmentsInfoJson.keys[i].ToString());
				reward.Number = JSONUtils.ToJSONInt(fragmentsInfoJson, fragmentsInfoJson.keys[i].ToString());
				// The units array is rebuilt for every fragment, and each fragment's ID is looked
				// up in "new_units" to fill its level and EP change.
				JSONObject[] unitJSON = (JSONObject[])json.GetField("new_units").list.ToArray();
				JSONObject result = Array.Find(unitJSON, (JSONObject u) => JSONUtils.ToJSONInt(u, "unit_id") == reward.ID);
				reward.PrevLevel = JSONUtils.ToJSONInt(result, "start_level");
				reward.CurLevel = JSONUtils.ToJSONInt(result, "level");
				reward.PrevEP = JSONUtils.ToJSONFloat(result, "start_ep");
				reward.CurEP = JSONUtils.ToJSONFloat(result, "ep");
				rewards.Add(reward);
			}
		}
		if (json.HasField("new_items")) {
			JSONObject items;
			if (json.TryGetField("new_items", out items)) {
				for(int i = 0; i < items.list.Count; i++) {
					JSONObject item = (JSONObject)items.list[i];
					ServiceRewardItemData reward = new ServiceRewardItemData();
					reward.Type = ServiceRewardItemData.ERewardType.Item;
					reward.ID = JSONUtils.ToJSONInt(item, "id");
					reward.Number = JSONUtils.ToJSONFloat(item, "number");
					rewards.Add(reward);
				}
			}
		}

		// Every item count is snapshotted before offline production runs, so the loop below can
		// report each item's gain as a difference.
		Dictionary<int, double> itemCountsSnapshot = new Dictionary<int, double>();
		Dictionary<int, double> itemCountsAfterOfflineRewards = new Dictionary<int, double>();
		foreach (int itemID in Managers.Item) {
			itemCountsSnapshot.Add(itemID, Managers.Item.GetNumUserItem(itemID));
		}

		float nonBoostedTime = 0;
		float boostedTime = 0;
		json.FieldValue("non_boosted_offline_time", out nonBoostedTime, 0f);
		json.FieldValue("boosted_offline_time", out boostedTime, 0f);
		if (nonBoostedTime > 0 || boostedTime > 0) {
			totalOfflineTime = nonBoostedTime + boostedTime;
			GetRewardsForOfflineTime(boostedTime, nonBoostedTime);
			// This second snapshot is taken after regular offline production but before event
			// production, so only event gains still change counts after this point.
			foreach (int itemID in Managers.Item) {
				itemCountsAfterOfflineRewards.Add(itemID, Managers.Item.GetNumUserItem(itemID));
			}
			GetEventRewardsForOfflineTime(boostedTime, nonBoostedTime);
		}

		nonBoostedTime = 0;
		boostedTime = 0;
		json.FieldValue("non_boosted_event_offline_time", out nonBoostedTime, 0f);
		json.FieldValue("boosted_event_offline_time", out boostedTime, 0f);
		if (nonBoostedTime > 0 || boostedTime > 0) {
			GetEventRewardsForOfflineTime(boostedTime, nonBoostedTime);
		}

		// Prioritize rewards global rewards over offline rewards.
		// If there are offline rewards, add the globa onces to those
		List<ServiceRewardItemData> toFill = json.HasField("is_offline") ? offlineRewards : rewards;
		foreach (int itemID in Managers.Item) {
			double diff = Managers.Item.GetNumUserItem(itemID) - itemCountsSnapshot[itemID];

			// Don't reward 0 amount items
			if (diff <= 0) {
				continue;
			}

			// Don't add offline rewards to history
			bool isOffline = itemCountsAfterOfflineRewards.Count > 0 && itemCountsSnapshot[itemID] == itemCountsAfterOfflineRewards[itemID];
			if (!isOffline) {
				ServiceRewardItemData reward = new ServiceRewardItemData {
					Type = ServiceRewardItemData.ERewardType.Item,
					ID = itemID,
					Number = diff,
				};
				toFill.Add(reward);
			}
		}

		// Rewards moved here are taken off the popup list, so an emptied list makes
		// ShowRewardsPopup exit without opening anything.
		if (json.HasField("extra_offline_rewards")) {
			// Migrate over any rewards to the offline rewards
			for(int i = 0; i < rewards.Count; i++) {
				offlineRewards.Add(rewards[i]);
			}
			rewards.Clear();
		}

		string chestPrefabName = string.Empty;
		json.FieldValue("offline_rewards_prefab", out chestPrefabName, string.Empty);

		string effectPrefabName = string.Empty;
		json.FieldValue("rewards_chest_prefab", out effectPrefabName, string.Empty);

		bool showRewardPopup;
		json.FieldValue("show_reward_popup", out showRewardPopup, false);
		if (showRewardPopup) {
			// The fields cross over here. "rewards_chest_prefab" is passed as the chest name and
			// "offline_rewards_prefab" as the effect name, matching the parameter order of
			// ShowRewardsPopup.
			StartCoroutine(ShowRewardsPopup(itemCountsSnapshot, rewards, effectPrefabName, chestPrefabName));
		}
	}

	/// <summary>
	/// Only generators with EventID 0 are ticked here. Event generators are handled by
	/// GetEventRewardsForOfflineTime.
	/// </summary>
	public void GetRewardsForOfflineTime(float boostedTime, float nonBoostedTime) {

		// Generators All Use the Same boost but if for some reason
		// a generator was upgraded while we're still calculating rewards
		// we need to use the same boost for all generators

		if (boostedTime > 0) {
			// The boost is pinned for the whole boosted span so every generator uses the same
			// multiplier even if boosts change mid-calculation. The boosted span runs before the
			// non-boosted one.
			Managers.Boost.BoostOverride = 1;
			foreach (ServiceGeneratorData generator in Managers.Generator.GeneratorList) {
				if (generator.EventID == 0) {
					generator.CheckForReward(boostedTime);
				}
			}
			foreach(ServiceHeroData hero in Managers.Hero.GetAllHeroes()) {
				hero.CheckForWorkerProduction(boostedTime);
			}
		}

		if (nonBoostedTime > 0) {
			Managers.Boost.BoostOverride = 0;
			foreach (ServiceGeneratorData generator in Managers.Generator.GeneratorList) {
				if (generator.EventID == 0) {
					generator.CheckForReward(nonBoostedTime);
				}
			}
			foreach(ServiceHeroData hero in Managers.Hero.GetAllHeroes()) {
				hero.CheckForWorkerProduction(nonBoostedTime);
			}
		}
	
		// Turn off Boost Override
		Managers.Boost.BoostOverride = null;
	}

	/// <summary>
	/// This ticks only generators of the current event, with the same boost pinning as the regular
	/// offline pass.
	/// </summary>
	public void GetEventRewardsForOfflineTime(float boostedTime, float nonBoostedTime) {
		
		// Generators All Use the Same boost but if for some reason
		// a generator was upgraded while we're still calculating rewards
		// we need to use the same boost for all generators
		
		if (boostedTime > 0) {
			Managers.Boost.BoostOverride = 1;
			foreach (ServiceGeneratorData generator in Managers.Generator.GeneratorList) {
				if (generator.EventID == Managers.Events.CurrentEventID) {
					generator.CheckForReward(boostedTime);
				}
			}
		}
		
		if (nonBoostedTime > 0) {
			Managers.Boost.BoostOverride = 0;
			foreach (ServiceGeneratorData generator in Managers.Generator.GeneratorList) {
				if (generator.EventID == Managers.Events.CurrentEventID) {
					generator.CheckForReward(nonBoostedTime);
				}
			}
		}

		// Turn off Boost Override
		Managers.Boost.BoostOverride = null;
	}


	IEnumerator ShowRewardsPopup (Dictionary<int, double> itemCountsBeforeRewards, List<ServiceRewardItemData> rewards, string chestName, string effectName) {
		// Waiting until the end of the frame lets the rest of this response finish before the
		// empty check.
		yield return new WaitForEndOfFrame();
		if (rewards.Count <= 0) {
			yield break;
		}

		// The popup waits until both loader scenes have unloaded, so it is not opened behind or
		// during a scene reload.
		while (UnityEngine.SceneManagement.SceneManager.GetSceneByName("BootLoader").isLoaded) {
			yield return null;
		}

		while (UnityEngine.SceneManagement.SceneManager.GetSceneByName("RestartLoader").isLoaded) {
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);
		RewardsPopup popup = ResourcePopup.StaticLoadAndOpenPopup<RewardsPopup>();
		popup.Initialize(rewards, chestName, effectName);
	}
}

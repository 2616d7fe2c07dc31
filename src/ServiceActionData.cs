/*
 * Action definition read from service JSON, plus a runtime count of gained levels. Also gives
 * reward-based production estimates used by auto-assignment.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceActionData : ServiceData {
	public readonly int ID;
	public readonly string name;
	public readonly ServiceAssetPrefabData image;
	public readonly ServiceAssetPrefabData locationPrefab;
	public readonly ServiceAssetPrefabData locationItemPrefab;
	public readonly int locationID;
	public readonly string locationNode;
	public readonly int slotCount;
	public readonly float duration;
	public readonly List<ServiceActionReward> rewards;
	public readonly int requireItem;
	public readonly double unlockCost;
	public readonly int requiredUpgradeID;
	public readonly List<ServiceItemCost> cost;

	private readonly int level;
	private int _levelsGained = 0;

	public ServiceActionData() {}
	public ServiceActionData(JSONObject json) {
		json.FieldValue("id", out ID, 0);
		json.FieldValue("name", out name, string.Empty);
		json.FieldValue("image_asset", out image);
		json.FieldValue("location_id", out locationID, 0);
		json.FieldValue("location_node", out locationNode, string.Empty);
		// Missing slot_count falls back to the configured default worker slot count.
		json.FieldValue("slot_count", out slotCount, ActionManager.DefaultWorkerSlotCount);
		json.FieldValue("base_time", out duration, 0f);
		json.FieldValue("item_reward", ref rewards);
		json.FieldValue("level", out level, 0);
		json.FieldValue("required_item_id", out requireItem, 0);
		json.FieldValue("cost", out unlockCost, 0d);
		json.FieldValue("upgrade_req", out requiredUpgradeID, 0);
		json.FieldValue("item_cost", ref cost);
	}
	
	public int Level {
		// Total level is the JSON base level plus levels gained at runtime; 0 means a location's
		// lock entry is still locked.
		get { return level + LevelsGained; }
	}
	
	public int LevelsGained {
		get { return _levelsGained; }
		set { _levelsGained = value; }
	}
	
	public override IServiceData Create(JSONObject json) {
		return new ServiceActionData(json);
	}
	
	// This is for basic estimations for auto-assigning.
	public double GetEstimatedItemRateOfChange(int itemID) {
		double rate = 0;
		for(int i=0; i<rewards.Count; i++) {
			if(rewards[i].itemID == itemID) {
				// Expected drops per completion are summed over matching rewards and divided by
				// duration. For example, count 2 at chance 0.5 plus count 1 at chance 1 over
				// duration 4 gives 0.5.
				rate += (rewards[i].itemDropCount * rewards[i].itemDropChance);
			}
		}
		return rate / duration;
	}

	public bool DropsItem(int itemID) {
		// True as soon as any reward has the item ID.
		for(int i=0; i<rewards.Count; i++) {
			if(rewards[i].itemID == itemID) {
				return true;
			}
		}
		return false;
	}
}

/*
 * Reward tier for a range of leaderboard ranks. The constructor reads rankMin and rankMax from a
 * nested "rank" object. It flattens the "item" and "hero_fragments" arrays into one RewardItems
 * list, tagging each entry with its reward type. Item entries take their id from "item_id" and
 * fragment entries from "id". This constructor does not assign heroID, heroAmount, itemID or
 * itemAmount.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceEventRankingRewardData : ServiceData
{
    public readonly int heroID;
    public readonly int heroAmount;
    public readonly int itemID;
    public readonly int itemAmount;
	public readonly int rankMin;
	public readonly int rankMax;
    public readonly List<ServiceRankingRewardItemData> RewardItems;

	public ServiceEventRankingRewardData() {}
	public ServiceEventRankingRewardData(JSONObject json)
	{
		JSONObject rank = null;
		if (json.TryGetField("rank", out rank))
		{
			rank.FieldValue("min", out rankMin);
			rank.FieldValue("max", out rankMax);
		}

        // Created before either array is read, so the list is empty rather than null when both
        // arrays are missing.
        RewardItems = new List<ServiceRankingRewardItemData>();
        	    
        JSONObject items = null;
        if(json.TryGetField("item", out items))
        {
            for (int i = 0; i < items.list.Count; i++)
            {
                JSONObject item = (JSONObject)items.list[i];
                ServiceRankingRewardItemData reward = new ServiceRankingRewardItemData();
                reward.Type = ServiceRankingRewardItemData.ERewardType.Item;
                reward.ID = item.ToJSONInt("item_id", 0);
                // A missing id or amount becomes 0.
                reward.Number = item.ToJSONFloat("amount", 0);
                
                RewardItems.Add(reward);
            }
        }

        if(json.TryGetField("hero_fragments", out items))
        {
            for (int i = 0; i < items.list.Count; i++)
            {
                JSONObject item = (JSONObject)items.list[i];
                ServiceRankingRewardItemData reward = new ServiceRankingRewardItemData();
                reward.Type = ServiceRankingRewardItemData.ERewardType.Fragment;
                reward.ID = item.ToJSONInt("id", 0);
                reward.Number = item.ToJSONFloat("amount", 0);

                RewardItems.Add(reward);
            }
        }
    }

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceEventRankingRewardData(json);
	}
}

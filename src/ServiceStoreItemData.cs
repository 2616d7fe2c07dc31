/*
 * Holds one store item as read from server JSON: gem and gold costs, an optional store product ID,
 * art, reward contents and claim-timer settings. The constructor reads each field, builds
 * RewardItems from the "item" array and the "fragments" list, and sets two flags from which keys
 * are present. The derived properties and the two claim methods turn these fields into the
 * purchase mode, bundle status and timer state that StoreListItem, BundlePopup and StoreManager
 * read.
 */
using System.Collections.Generic;
using DorvaDex.Data;
using DorvaDex;
using System;

using UnityEngine;

public class ServiceStoreItemData : DorvaDex.Data.ServiceData
{
    public const int ITEM_TYPE_TIME = 1;
    public const int ITEM_TYPE_HERO = 2;
    public const int ITEM_TYPE_GEMS = 3;
    public const int ITEM_TYPE_BOOST = 4;
    public const int ITEM_TYPE_SPECIAL = 5;
    /// <summary>
    /// Event types start at 11; StoreListItem uses its event background for any ItemType above 10.
    /// </summary>
    public const int ITEM_TYPE_EVENT_TIME = 11;
    public const int ITEM_TYPE_EVENT_BOOST = 12;
    public const int ITEM_TYPE_EVENT_SPECIAL = 13;

    public readonly int ID;

    public readonly int ItemType;
    public readonly string Name;
    public readonly string Desc;
    public readonly int Cost;
    public readonly double SoftCost;
    public readonly ServiceAssetPrefabData ImageAsset;
    public readonly bool IsHeroPack;
    public readonly bool IsInstantReset;
    public readonly int InventoryItem;
    public readonly bool NotifyWhenAffordable;
    public readonly List<ServiceRewardItemData> RewardItems;

    public readonly long LastClaimTime;
    public readonly int ClaimDuration;
    public readonly int ClaimCap;

    public readonly ServiceAssetPrefabData villageAsset;
    public readonly int survivorID;
    public readonly int showOnMap;
    public readonly int priority;

    public readonly string ProductID;

    public readonly int CurrencyAmount;
    /// <summary>
    /// Not filled by the JSON constructor; StoreListItem and PurchaseConfirmationPopup display it
    /// as the in-app price.
    /// </summary>
    public string PurchasePrice {get; set;}
    
    public readonly bool IsOfferwall;

    /// <summary>
    /// Fallback passed in for a missing "image_asset" field.
    /// </summary>
    static ServiceAssetPrefabData imageAssetDefault = new ServiceAssetPrefabData("PlaceholderStoreImage", 1);
    public ServiceStoreItemData (JSONObject json)
    {
        
        json.FieldValue("id", out ID);

        json.FieldValue("item_type", out ItemType);
        json.FieldValue("name", out Name);
        json.FieldValue("desc", out Desc);
        json.FieldValue("hc_cost", out Cost);
        json.FieldValue("sc_cost", out SoftCost);
        json.FieldValue("image_asset", out ImageAsset, imageAssetDefault);
        json.FieldValue("item_id", out InventoryItem);
        json.FieldValue("instant_reset", out IsInstantReset);
        json.FieldValue("last_claim_time", out LastClaimTime);
        json.FieldValue("claim_duration", out ClaimDuration);
        json.FieldValue("claim_cap", out ClaimCap);
        json.FieldValue("village_asset", out villageAsset);
        json.FieldValue("survivor_id", out survivorID);
        json.FieldValue("show_on_village", out showOnMap);
        json.FieldValue("priority", out priority);

        json.FieldValue("product_id", out ProductID);

        json.FieldValue("hc", out CurrencyAmount);
        json.FieldValue("offerwall", out IsOfferwall);

        RewardItems = new List<ServiceRewardItemData>();

        if(json.HasField("item"))
        {
            JSONObject rewardItems = null;
            if (json.TryGetField("item", out rewardItems))
            {
                for (int i = 0; i < rewardItems.list.Count; i++)
                {
                    // Each entry becomes an Item reward holding only its id and number; other
                    // reward fields keep their defaults.
                    JSONObject item = (JSONObject)rewardItems.list[i];

                    ServiceRewardItemData rewardItemData = new ServiceRewardItemData();

                    rewardItemData.Type = ServiceRewardItemData.ERewardType.Item;
                    rewardItemData.ID = item.ToJSONInt("id");
                    rewardItemData.Number = item.ToJSONFloat("number");

                    RewardItems.Add(rewardItemData);
                }
            }
        }

        if(json.HasField("fragments"))
        {
            JSONObject fragments = null;
            if (json.TryGetField("fragments", out fragments))
            {
                List<ServiceRewardItemData> fragmentsList = new List<ServiceRewardItemData>();

                fragments.FieldValue("fragment", ref fragmentsList);

                // assume they are preview fragments to avoid actually rewarding more fragments
                for (int i = 0; i < fragmentsList.Count; i++)
                {
                    fragmentsList[i].Type = ServiceRewardItemData.ERewardType.FragmentPreview;
                }

                RewardItems.AddRange(fragmentsList);
            }
        }

        // Set from the key's presence alone, so an empty fragments list still marks a hero pack;
        // NotifyWhenAffordable likewise ignores the key's value.
        IsHeroPack = json.HasField("fragments");
        NotifyWhenAffordable = json.HasField("notify_when_affordable");
    }

    public ServiceStoreItemData() {}

    public bool IsIAP
    {
        // Any non-empty product ID makes the item an in-app purchase, whatever its gem or gold
        // cost.
        get { return !string.IsNullOrEmpty(ProductID); }
    }

    public bool IsBundle
    {
        // True for any item with reward entries, fragment previews included.
        get { return RewardItems != null && RewardItems.Count > 0; }
    }

    public override IServiceData Create (JSONObject json)
	{
		return new ServiceStoreItemData(json);
	}

    public long GetClaimTimeLeft()
    {
        // Seconds until the next claim, negative once overdue: a last claim at 1000, a duration of
        // 600 and a current time of 1300 give 300.
        return LastClaimTime + ClaimDuration - AbstractManagers.GameTime.seconds;
    }

    public int GetNumClaimable()
    {
        long timeSpan = AbstractManagers.GameTime.seconds - LastClaimTime;
        // Counts whole durations elapsed, capped at ClaimCap: 1250 seconds since the last claim
        // with a duration of 600 gives 2, and a cap of 1 cuts that to 1.
        int num = Mathf.FloorToInt(timeSpan / ClaimDuration);
        if(num > ClaimCap)
            num = ClaimCap;
        return num;
    }
}

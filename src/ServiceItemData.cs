/*
 * Defines an immutable item parsed from server JSON, plus tooltip text built from live inventory
 * values. The image asset list doubles as the tier list: its length is NumTiers, and GetImageAsset
 * clamps to the last entry, which ItemManager pairs with its tier scaling.
 */
using System;
using System.Text;
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceItemData : ServiceData, ITooltipSource {
    /// <summary>
    /// Fixed item IDs looked up directly, for example gold for affordability and gems for store
    /// purchases.
    /// </summary>
    public const int ITEM_GOLD = 1;
    public const int ITEM_GEMS = 2;
    public const int ITEM_RESET = 3;
    public const int ITEM_EVENT_GEAR = 4;
    public const int ITEM_ENERGY_REFILL = 5;

    public const int ITEM_SC_BOOSTER = 101;
    public const int ITEM_PERMANENT_AD_BOOST = 102;
    public readonly int ID;
    public readonly int Type;
    public readonly string Name;
    public readonly string Desc;
    public readonly bool IsHidden;
    public readonly bool ServerControlled;
    public readonly double SoftCurrencyCost;
    public readonly float BaseTime; //Describes how long in seconds it takes to generate this item, IF it is a generator.

    public readonly int boostGeneratorID;
    public readonly int boostCurrencyID;
    public readonly bool boostSpeed;
    public readonly bool boostOutput;
    public readonly double boostAmount;
    readonly List<ServiceAssetPrefabData> imageAssets = null;

    public ServiceItemData(JSONObject json) {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("type", out Type, 0);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("desc", out Desc, string.Empty);
        json.FieldValue("hidden", out IsHidden, false);

        json.FieldValue("server_only", out ServerControlled, false);
        json.FieldValue("sc_cost", out SoftCurrencyCost, 0f);

        json.FieldValue("image_asset", ref imageAssets);
        // A missing production_time defaults to 60 seconds.
        json.FieldValue("production_time", out BaseTime, 60f);

        // Without a boost object, the boost fields keep C# defaults: IDs 0, both flags false and
        // amount 0, so ItemManager's boost loops skip the item.
        JSONObject boost = json.GetField("boost");
        if(boost != null) {
            boost.FieldValue("id", out boostGeneratorID, -1);
            boost.FieldValue("currency_id", out boostCurrencyID, -1);

            // Each flag is set by the key's presence, not by its value.
            boostSpeed = boost.HasField("speed_boost");
            boostOutput = boost.HasField("output_boost");
            boost.FieldValue("amount_per_level", out boostAmount, 0f);
        }
    }

    public ServiceItemData() : base() { }

    public ServiceAssetPrefabData ImageAsset { get { return imageAssets[0]; } }
    /// <summary>
    /// Example: with 3 assets, index 5 returns the third.
    /// </summary>
    public ServiceAssetPrefabData GetImageAsset(int index) { if(index >= imageAssets.Count) { index = imageAssets.Count - 1; } return imageAssets[index]; }

    public bool HasTieredIcons { get { return imageAssets.Count > 1; } }
    public int NumTiers { get { return imageAssets.Count; } }

    public override IServiceData Create(JSONObject json) {
        return new ServiceItemData(json);
    }

    /// <summary>
    /// Compares owned gold with sc_cost.
    /// </summary>
    public bool IsAffordable { get { return (Managers.Item.GetNumUserItem(ITEM_GOLD) >= SoftCurrencyCost); } }

    public string GetTitle() {
        return Name;
    }
    public string GetDesc() {
        StringBuilder sb = new StringBuilder();
        // The owned count is rounded to a whole number through float.
        sb.AppendFormat("Owned: {0}\n", UnityEngine.Mathf.RoundToInt((float)Managers.Item.GetNumUserItem(ID)));
        double itemRate = Managers.Action.GetItemRateOfChange(ID);
        // The production line appears only for a positive rate, shown per hour.
        if (itemRate > 0) {
            sb.AppendFormat("Production/hr: {0}\n", AppUtil.FormatLargeNumberAsString(itemRate * 3600));
        }
        sb.AppendFormat("\n{0}\n", Desc);
        return sb.ToString();
    }
}

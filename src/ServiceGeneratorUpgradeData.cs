/*
 * Holds one generator upgrade parsed from server JSON, together with its tiers, and derives the
 * current tier, cost and boost from the mutable Level. Tiers split the level range: the tier for a
 * level is the first whose MaxLevel exceeds it, falling back to the last tier. The upgrade's
 * MaxLevel is the highest tier limit. ServiceGeneratorUpgradeTierData holds each tier's limit,
 * name and item costs.
 */
using System;

using DorvaDex.Data;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Server Data for a generator upgrade
/// </summary>
public class ServiceGeneratorUpgradeData : ServiceData
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Desc;
    public readonly List<ServiceItemCost> Cost;
    public readonly List<ServiceGeneratorUpgradeTierData> Tiers;
    /// <summary>
    /// Purchases change this at runtime; the parsed value is only the starting level.
    /// </summary>
    public int Level;
    public int MaxLevel;
    public readonly ServiceTooltipData Tooltip;
    public readonly ServiceAssetPrefabData ImageAsset;
    public readonly List<ServiceIDValue> Boosts;
    public readonly int SortingOrder;

	public ServiceGeneratorUpgradeData( JSONObject json )
	{
        json.FieldValue("id", out ID, 0);
        json.FieldValue("name", out Name, String.Empty);
        json.FieldValue("desc", out Desc, String.Empty);
        json.FieldValue("item_cost", ref Cost);
        json.FieldValue("tier", ref Tiers);
        json.FieldValue("level", out Level, 0);
        json.FieldValue("tooltip", out Tooltip);
        json.FieldValue("image_asset", out ImageAsset);
        json.FieldValue("generator_boost", ref Boosts);
        json.FieldValue("order_id", out SortingOrder, 0);

        // MaxLevel starts at 0 and is raised to the largest tier limit found.
        foreach(ServiceGeneratorUpgradeTierData tierData in Tiers)
        {
            if(tierData.MaxLevel > MaxLevel)
            {
                MaxLevel = tierData.MaxLevel;
            }
        }
    }

    public ServiceGeneratorUpgradeData()
    {
    }

    private static float? costMultiplier;
    public static float CostMultiplier
    {
        get
        {
            // The first read stores the config result in the nullable field; later reads return
            // that cached value without querying the config again.
            return costMultiplier ?? (costMultiplier = Managers.App.GetConfigFloat("building_upgrade_cost_scale", 2)).Value;
        }
    }

    /// <summary>
    /// Create a new ServiceGeneratorUpgradeData object from the given JSON
    /// </summary>
    /// <param name="json">Child Data</param>.
    /// <returns>A new ServiceGeneratorUpgradeData object with the given data</returns>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGeneratorUpgradeData(json);
    }

    public float GetBoostFor(int id)
    {
        for (int i = 0; i < Boosts.Count; ++i)
        {
            if (Boosts[i].ID == id)
            {
                // The boost is value raised to the current level and rounded to a whole number:
                // value 2 at level 3 gives 8, and value 1.5 at level 2 gives 2.25, which rounds to
                // 2.
                return UnityEngine.Mathf.Round(UnityEngine.Mathf.Pow((float)Boosts[i].value, Level));
            }
        }
        // A generator this upgrade doesn't list gets a neutral factor of 1, which leaves the
        // product in GetUpgradeBoost unchanged.
        return 1;
    }

    public string GetCurrentName()
    {
        ServiceGeneratorUpgradeTierData data = GetTierByLevel(Level);
        return data.Name;
    }

    public List<ServiceItemCost> GetCurrentCost()
    {
        ServiceGeneratorUpgradeTierData data = GetTierByLevel(Level);
        return data.Cost;
    }

    /// <summary>
    /// Example with tiers capped at 5 and 10: level 3 picks the first, level 7 the second, and
    /// level 12 also the second, because the last tier is kept once the loop ends. An empty list
    /// returns null.
    /// </summary>
    public ServiceGeneratorUpgradeTierData GetTierByLevel(int level)
    {
        ServiceGeneratorUpgradeTierData tier = null;
        foreach (ServiceGeneratorUpgradeTierData t in Tiers)
        {
            tier = t;
            if (level < t.MaxLevel)
            {
                break;
            }
        }

        return tier;
    }

}

public class ServiceGeneratorUpgradeTierData : ServiceData
{
    public readonly int MaxLevel;
    public readonly string Name;
    public readonly List<ServiceItemCost> Cost;

    public ServiceGeneratorUpgradeTierData(JSONObject json)
    {
        json.FieldValue("max_level", out MaxLevel, 0);
        json.FieldValue("name", out Name, String.Empty);
        json.FieldValue("item_cost", ref Cost);
    }

    public ServiceGeneratorUpgradeTierData()
    {
    }

    /// <summary>
    /// Create a new ServiceGeneratorUpgradeTierData object from the given JSON
    /// </summary>
    /// <param name="json">Child Data</param>.
    /// <returns>A new ServiceGeneratorUpgradeTierData object with the given data</returns>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGeneratorUpgradeTierData(json);
    }
}

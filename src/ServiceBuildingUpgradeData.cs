using System;
using System.Collections.Generic;
using DorvaDex.Data;

/// <summary>
/// Server Data for a town building upgrade (the hut, the boat...): the building's level, its cost
/// per level and the art for each level.
/// </summary>
public class ServiceBuildingUpgradeData : ServiceData
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Desc;
    /// <summary>
    /// The cost of the first level; each level multiplies it by CostMultiplier.
    /// </summary>
    public readonly List<ServiceItemCost> Cost;
    public int Level;
    public readonly int MaxLevel;
    /// <summary>
    /// The art by level: the last entry whose Rank is at most the level is shown.
    /// </summary>
    public readonly List<ServiceGeneratorRankAssetsData> RankAssets;
    /// <summary>
    /// The name of the building's GameObject in the town scene (TownController).
    /// </summary>
    public readonly string BuildingNode;

    public ServiceBuildingUpgradeData(JSONObject json)
    {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("name", out Name, String.Empty);
        json.FieldValue("desc", out Desc, String.Empty);
        json.FieldValue("item_cost", ref Cost);
        json.FieldValue("level", out Level, 0);
        json.FieldValue("max_level", out MaxLevel, 0);
        json.FieldValue("asset_level", ref RankAssets);
        json.FieldValue("building_node", out BuildingNode, String.Empty);
    }

    public ServiceBuildingUpgradeData()
    {
    }

    /// <summary>
    /// Building and generator upgrades scale by the same config value.
    /// </summary>
    public static float CostMultiplier
    {
        get
        {
            return ServiceGeneratorUpgradeData.CostMultiplier;
        }
    }

    /// <summary>
    /// Create a new ServiceBuildingUpgradeData object from the given JSON
    /// </summary>
    /// <param name="json">Child Data</param>.
    /// <returns>A new ServiceBuildingUpgradeData object with the given data</returns>
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceBuildingUpgradeData(json);
    }
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorvaDex.Data;
using System;

/// <summary>
/// Loads the town building upgrades (the hut, the boat...) from server data, charges items for
/// their levels and polls for affordable upgrades to drive the upgrades badge.
/// </summary>
public class BuildingUpgradeManager : GameManager
{
    private const int kBoatBuildingID = 10;

    // Server order, which the town keeps.
    private List<ServiceBuildingUpgradeData> allData = new List<ServiceBuildingUpgradeData>();
    // key: Building ID
    private Dictionary<int, ServiceBuildingUpgradeData> upgradeDataMap = new Dictionary<int, ServiceBuildingUpgradeData>();
    /// <summary>
    /// Scratch list reused by IsUpgradeAvailable, where the shortfalls are discarded.
    /// </summary>
    private List<ServiceItemCost> _IsUpgradeAvailable_itemsNeeded = new List<ServiceItemCost>();

    public Action<bool> OnUpgradeReady;

    public ReadOnlyCollection<ServiceBuildingUpgradeData> BuildingUpgrades
    {
        get { return allData.AsReadOnly(); }
    }

    /// <summary>
    /// The player level from which the boat can be repaired (the boat popup's progress bar fills
    /// toward it).
    /// </summary>
    public float BoatPlayerLevelReq
    {
        get { return Managers.App.GetConfigFloat("boat_player_level_req", 1f); }
    }

    #region Manager Lifecycle
    public override void Startup()
    {
        _status = TManagerStatus.Started;
        // The check repeats every two seconds for as long as this component runs coroutines.
        StartCoroutine(CheckForAvailableUpgrades());
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }
    #endregion

    #region Server Interface
    public override void OnAPIResponse(JSONObject json)
    {
        if (json.FieldValue("building_upgrades_data", ref allData))
        {
            upgradeDataMap.Clear();
            foreach (ServiceBuildingUpgradeData upgradeData in allData)
            {
                upgradeDataMap[upgradeData.ID] = upgradeData;
            }
            Messenger.Broadcast("BUILDING_DATA_UPDATED");
        }
    }

    public override void AppendSaveData(JSONObject saveData)
    {
        // store the current building upgrade levels
        JSONObject upgradeLevels = new JSONObject(JSONObject.Type.OBJECT);
        foreach (ServiceBuildingUpgradeData buildingUpgrade in upgradeDataMap.Values)
        {
            upgradeLevels.AddField(buildingUpgrade.ID.ToString(), buildingUpgrade.Level);
        }
        if (upgradeLevels.numChildren > 0)
        {
            saveData.AddField("building_upgrades_data", upgradeLevels);
        }
    }
    #endregion

    public ServiceBuildingUpgradeData GetBuildingUpgrade(int buildingID)
    {
        ServiceBuildingUpgradeData upgradeData;
        upgradeDataMap.TryGetValue(buildingID, out upgradeData);
        return upgradeData;
    }

    public bool HasBuildingUpgrade(int buildingID)
    {
        return upgradeDataMap.ContainsKey(buildingID);
    }

    /// <summary>
    /// 0 for a building without upgrade data.
    /// </summary>
    public int GetBuildingLevel(int buildingID)
    {
        ServiceBuildingUpgradeData upgradeData = GetBuildingUpgrade(buildingID);
        return upgradeData == null ? 0 : upgradeData.Level;
    }

    public bool IsUpgradeAvailable(ServiceBuildingUpgradeData upgradeData)
    {
        Action deductItems = null;
        _IsUpgradeAvailable_itemsNeeded.Clear();
        return CanPurchaseUpgrade(upgradeData, ref _IsUpgradeAvailable_itemsNeeded, out deductItems);
    }

    public bool TryPurchaseUpgrade(ServiceBuildingUpgradeData upgradeData, ref List<ServiceItemCost> itemsNeeded)
    {
        Action deductItems = null;
        if (!CanPurchaseUpgrade(upgradeData, ref itemsNeeded, out deductItems))
        {
            return false;
        }

        // Consume the items; a level without costs has nothing to deduct.
        if (deductItems != null)
        {
            deductItems();
        }

        // Level up the building
        ++upgradeData.Level;

        Managers.Stats.IncrementSessionStatistic("buildings_upgraded");
        Managers.Save.MarkDirty();

        Messenger.Broadcast("BUILDING_DATA_UPDATED");

        if (OnUpgradeReady != null)
        {
            OnUpgradeReady(IsAnyUpgradeAvailable());
        }

        return true;
    }

    /// <summary>
    /// Each cost of the next level is its base count times CostMultiplier to the current level.
    /// A building at its MaxLevel cannot be upgraded, nor the boat below BoatPlayerLevelReq.
    /// Shortfalls are added to itemsNeeded as negative counts, as GeneratorUpgradeManager does.
    /// </summary>
    public bool CanPurchaseUpgrade(ServiceBuildingUpgradeData upgradeData, ref List<ServiceItemCost> itemsNeeded, out Action deductItems)
    {
        deductItems = null;
        if (upgradeData == null || upgradeData.Level >= upgradeData.MaxLevel)
        {
            return false;
        }
        if (upgradeData.ID == kBoatBuildingID && Managers.Player.Level < BoatPlayerLevelReq)
        {
            return false;
        }

        bool hasRequiredItems = true;
        foreach (ServiceItemCost itemCost in upgradeData.Cost)
        {
            float itemsNeededForPurchase = itemCost.GetCostAtLevel(upgradeData.Level, ServiceBuildingUpgradeData.CostMultiplier);
            double result = Managers.Item.GetNumUserItem(itemCost.itemID) - itemsNeededForPurchase;
            if (result >= 0)
            {
                int itemID = itemCost.itemID;
                deductItems += () => { Managers.Item.RemoveUserItem(itemID, itemsNeededForPurchase); };
            }
            else
            {
                itemsNeeded.Add(new ServiceItemCost(itemCost.itemID, (int)result));
                hasRequiredItems = false;
            }
        }
        return hasRequiredItems;
    }

    private IEnumerator CheckForAvailableUpgrades()
    {
        while (true)
        {
            if (OnUpgradeReady != null)
            {
                OnUpgradeReady(IsAnyUpgradeAvailable());
            }

            yield return new WaitForSeconds(2);
        }
    }

    private bool IsAnyUpgradeAvailable()
    {
        return allData.Exists(IsUpgradeAvailable);
    }
}

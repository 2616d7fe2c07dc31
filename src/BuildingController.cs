/*
 * Holds one building's serialized ID and the upgrade data handed in through Populate, which menus
 * read back through UpgradeData. Upgrade asks the building-upgrade manager to buy that upgrade,
 * but only when the manager has an upgrade for this ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BuildingController : MonoBehaviour {
    // ID of the building, whether it's hut, forge, etc.
    [SerializeField]
    int buildingID;
    public ServiceBuildingUpgradeData UpgradeData{
        get{
            return upgradeData;
        }
    }

    ServiceBuildingUpgradeData upgradeData;

    public void Populate( ServiceBuildingUpgradeData upgradeData ) {
        this.upgradeData = upgradeData;
    }

    public void Upgrade() {
        if ( !Managers.BuildingUpgrade.HasBuildingUpgrade( buildingID ) ) {
            return;
        }

        List<ServiceItemCost> funds = new List<ServiceItemCost>();
        bool success = Managers.BuildingUpgrade.TryPurchaseUpgrade( upgradeData, ref funds );
    }

    public int GetBuildingID() {
        return buildingID;
    }
}

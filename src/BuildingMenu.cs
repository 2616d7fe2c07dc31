/*
 * Drives a building menu from the BuildingController passed to Populate, using that controller's
 * upgrade data for the label, the view and upgrade taps and the overlay. Populate has to run
 * before any tap, because every member reads through buildingController.
 */
using DorvaDex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuildingMenu : MonoBehaviour {
    [SerializeField]
    TextMeshProUGUI nameLabel;
    [SerializeField]
    Image upgradeButton;
    [SerializeField]
    Image upgradeButtonOverlay;

    float upgradeTappedTimeStamp = float.NegativeInfinity;

    BuildingController buildingController;

    ServiceBuildingUpgradeData data{
        get{
            return buildingController.UpgradeData;
        }
    }

    public void Populate( BuildingController buildingController ) {
        this.buildingController = buildingController;
        nameLabel.text = data.Name;
    }

    public void OnViewTapped() {
        // Only IDs 2 and 4 open a town view. Every ID, matched or not, is still broadcast as
        // VIEWING_BUILDING.
        switch ( buildingController.UpgradeData.ID ) {
            case 2:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewHut();
                break;
            case 4:
                SynapseBehaviourSingleton<TownController>.Instance.OnViewForge();
                break;
        }

        Messenger<int>.Broadcast( "VIEWING_BUILDING", buildingController.UpgradeData.ID );
    }

    public void OnUpgradeTapped() {
        var popup = ResourcePopup.StaticLoadAndOpenPopup<BuildingUpgradePopup>();
        popup.Initialize( buildingController.UpgradeData.ID );
    }

	void Update () {
        // The null check comes first, so the manager calls are skipped while no upgrade data is
        // set.
        bool upgradeAvailable = data != null && Managers.BuildingUpgrade.HasBuildingUpgrade( data.ID ) && Managers.BuildingUpgrade.IsUpgradeAvailable( data );
        bool canUpgrade = ( Time.time - upgradeTappedTimeStamp < 3.0f ) || upgradeAvailable;
        // The overlay is active whenever no upgrade is available, and hidden otherwise.
        upgradeButtonOverlay.gameObject.SetActive(!upgradeAvailable);
    }
}

/*
 * A popup, loaded from ResourcePath, that shows one building's upgrade name, level, description
 * and per-item costs, and buys the upgrade on tap. Initialize has to run before the first Update,
 * because Update reads data fetched there by building ID. Each frame rewrites the labels, grows a
 * pool of cost widgets cloned from a template as needed, and hides any pooled widgets that are not
 * used.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DorvaDex;
using UnityEngine.UI;
using CalveLor;

public class BuildingUpgradePopup : GenericPopup {
    public static string ResourcePath { get { return "Popups/Building Upgrade Popup"; } }

    [SerializeField]
    TextMeshProUGUI nameLabel;
    [SerializeField]
    TextMeshProUGUI descLabel;

    // cost icon templates; can have multiple
    [SerializeField]
    ItemWidget itemCostTemplate;
    int buildingID;
    ServiceBuildingUpgradeData data;

    List<ItemWidget> itemCostIcons = new List<ItemWidget>();
    float upgradeTappedTimeStamp = float.NegativeInfinity;
     
    void OnEnable() {
        // The HUD flags are combined with bitwise or, so the top bar, ad button and main nav all
        // show while the popup is enabled.
        SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(
            MainHUDController.EElement.TopBar | MainHUDController.EElement.AdButton | MainHUDController.EElement.MainNav
        );
    }
    // initialize via building ID, get cost and status from there
    public void Initialize( int buildingID ) {
        // This label is temporary; the next Update replaces it with the name and level.
        nameLabel.text = "Building ID=" + buildingID;
        data = Managers.BuildingUpgrade.GetBuildingUpgrade( buildingID );
    }

    public void OnTapUpgrade() {
        upgradeTappedTimeStamp = Time.time;
        List<ServiceItemCost> funds = new List<ServiceItemCost>();
        // The save is marked dirty only when the purchase succeeds.
        if ( Managers.BuildingUpgrade.TryPurchaseUpgrade( data, ref funds ) ) {
            Managers.Save.MarkDirty();
        }
    }
    void Update() {
        bool upgradeAvailable = Managers.BuildingUpgrade.HasBuildingUpgrade( data.ID ) && Managers.BuildingUpgrade.IsUpgradeAvailable( data );
        bool canUpgrade = ( Time.time - upgradeTappedTimeStamp < 3.0f ) || upgradeAvailable;

        nameLabel.text = data.Name + " Level " + data.Level;
        descLabel.text = data.Desc;

        for ( int i = 0; i < data.Cost.Count; i++ ) {
            // Widgets are reused by index, and a clone is made only when there are more costs than
            // pooled widgets. For example, three costs with two pooled widgets adds one.
            if ( i >= itemCostIcons.Count ) {
                var iconSprite = Instantiate( itemCostTemplate );
                iconSprite.transform.SetParent( itemCostTemplate.transform.parent );
                iconSprite.transform.Identity();
                itemCostIcons.Add( iconSprite );
            }
            itemCostIcons[i].gameObject.SetActive( true );
            // The amount shown is the cost scaled for the current level by the shared
            // CostMultiplier.
            itemCostIcons[i].Populate( data.Cost[i].itemID, data.Cost[i].GetCostAtLevel( data.Level, ServiceBuildingUpgradeData.CostMultiplier ) );
        }
        // hide extra ones
        for ( int i = data.Cost.Count; i < itemCostIcons.Count; i++ ) {
            itemCostIcons[i].gameObject.SetActive( false );
        }
        // The template is hidden after the loop. Each clone is switched on individually above, so
        // clones show even when they are copied from the hidden template.
        itemCostTemplate.gameObject.SetActive( false );
    }
}

/*
 * Shows or hides an exclamation mark on a navigation button from one manager event, chosen by the
 * serialized location: new items for Inventory, a ready level for Town, a ready upgrade for
 * Upgrades. OnEnable subscribes Ready and OnDisable unsubscribes it through the same switch.
 * Location must therefore stay unchanged while the button is enabled, or the original subscription
 * stays in place.
 */
using UnityEngine;

public class NavButtonListener : MonoBehaviour
{
    [SerializeField]
    GameObject exclamationMark;

    [SerializeField]
    locations location;

    [SerializeField]
    enum locations
    {
        Inventory,
        Town,
        Upgrades
    }

    void OnEnable()
    {
        switch (location)
        {
            case locations.Inventory:
            {
                Managers.Item.OnNewItem += Ready;
                break;
            }
            case locations.Town:
            {
                Managers.Progression.OnLevelReady += Ready;
                break;
            }
            case locations.Upgrades:
            {
                Managers.BuildingUpgrade.OnUpgradeReady += Ready;
                break;
            }
        }
    }

    void Ready(bool isReady)
    {
        exclamationMark.SetActive(isReady);
    }

    /// <summary>
    /// Hides the mark directly, whatever the manager last reported.
    /// </summary>
    public void NotReady()
    {
        exclamationMark.SetActive(false);
    }

    void OnDisable()
    {
        switch (location)
        {
            case locations.Inventory:
            {
                Managers.Item.OnNewItem -= Ready;
                break;
            }
            case locations.Town:
            {
                Managers.Progression.OnLevelReady -= Ready;
                break;
            }
            case locations.Upgrades:
            {
                Managers.BuildingUpgrade.OnUpgradeReady -= Ready;
                break;
            }
        }
    }
}

/*
 * Popup listing the upgrades of one event, with a toggle between paying in the event's own
 * currency and paying in gems. Populate reuses a pool of EventUpgradeBox copies made from a
 * template row. It runs again whenever EVENT_DATA_UPDATED is broadcast while the popup is enabled,
 * and when the payment mode changes. Update keeps the tracking-ended tag in step with the event's
 * tracking time, and closing through the back button saves upgrade purchases.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DorvaDex;
using CalveLor;

public class EventUpgradesPopup : GenericPopup
{
    public static string ResourcePath { get { return "Popups/EventUpgradesPopup"; } }

    [SerializeField]
    private EventUpgradeBox itemTemplate;
    [SerializeField]
    private GameObject TrackingEndedTag;
    [SerializeField]
    private Button hcButton;
    [SerializeField]
    private Button scButton;
    
    private bool hcMode;

    private List<EventUpgradeBox> listItems = new List<EventUpgradeBox>();
    private int eventID;

    /// <summary>
    /// True once any upgrade of the event boosts a generator whose level is above zero, the same
    /// generator test Populate uses to decide whether a row is shown.
    /// </summary>
    public static bool HasUpgradesToDisplay(int eventID)
    {
        ServiceEventData e = Managers.Events.GetEventByID(eventID);
        foreach (var b in e.upgrades)
        {
            ServiceGeneratorData g = Managers.Generator.GetGenerator(b.boostID);
            if (g.Level > 0)
                return true;
        }
        return false;
    }

    void OnEnable()
    {
        SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Popup, false);
        Messenger.AddListener("EVENT_DATA_UPDATED", Populate);
        // Every opening starts in the event-currency mode.
        hcMode = false;
    }

    void OnDisable()
    {
        Messenger.RemoveListener("EVENT_DATA_UPDATED", Populate);
    }

    void Populate()
    {
        Populate(eventID);
    }

    public void Populate(int eventID)
    {
        this.eventID = eventID;

        // These ids show only the tracking-ended tag and build no rows.
        if (eventID == -1 || eventID == EventManager.VILLAGE_GENERATORS_EVENT_ID)
        {
            TrackingEndedTag.SetActive(true);
            return;
        }

        RefreshTracking();

        // Each button is shown only while it switches to the other mode.
        hcButton.gameObject.SetActive(!hcMode);
        scButton.gameObject.SetActive(hcMode);

        ServiceEventData eData = Managers.Events.GetEventByID(eventID);
        if (eData == null)
            return;

        itemTemplate.gameObject.SetActive(true); //shim to allow parent sizing
        // Pooled boxes are hidden first and reactivated by index, so rows left over from a longer
        // earlier list stay hidden.
        foreach (EventUpgradeBox l in listItems)
        {
            l.gameObject.SetActive(false);
        }

        int i = 0;
        foreach (ServiceEventUpgradeData data in eData.upgrades)
        {
            // With costGrowth 0, any level above zero gives a LeveledCost of 0, so such upgrades
            // are hidden once bought.
            if (data.level > 0 && data.costGrowth == 0.0)
                continue;

            ServiceGeneratorData gData = Managers.Generator.GetGenerator(data.boostID);
            if (gData.Level <= 0)
                continue;

            EventUpgradeBox box;
            if (i >= listItems.Count)
            {
                box = Instantiate(itemTemplate);
                listItems.Add(box);
            }
            else
            {
                box = listItems[i];
                box.gameObject.SetActive(true);
            }

            box.transform.SetParent(itemTemplate.transform.parent);
            box.transform.Identity();
            // Gem mode pays with paid gems. Otherwise the village generators event pays with gems
            // and any other event with its generator currency item.
            box.Populate(hcMode?(int)ServiceEUserItem.EItemIDs.GemPaid: (eData.id== EventManager.VILLAGE_GENERATORS_EVENT_ID)?(int)ServiceEUserItem.EItemIDs.Gem:eData.generatorItem, data, hcMode);

            i++;
        }

        itemTemplate.gameObject.SetActive(false);
    }

    private void RefreshTracking()
    {
        ServiceEventData eData = Managers.Events.GetEventByID(eventID);
        // The tag shows when the event is missing or past its tracking time, except for the
        // village generators event.
        TrackingEndedTag.SetActive(eData == null || !(eData.IsEventTracking || eData.id == EventManager.VILLAGE_GENERATORS_EVENT_ID));
    }

    void Update()
    {
        RefreshTracking();
    }

    public void SetHCMode(bool mode)
    {
        hcMode = mode;
        Populate();
    }

    public override void OnHiddenFromBackButton()
    {
        Managers.Events.SaveUpgradePurchases();
    }
}

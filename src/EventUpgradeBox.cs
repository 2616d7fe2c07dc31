/*
 * Shows one event upgrade as a buyable row. Populate fills the labels, price and icon from an
 * upgrade record, Update rechecks every frame whether the row can be bought, and OnTapItem spends
 * the currency and raises the upgrade level. In gem mode the price comes from the event manager's
 * gem conversion instead of the upgrade's leveled cost. A purchase ends with the
 * EVENT_DATA_UPDATED broadcast, which the upgrades popup listens to in order to rebuild its rows.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventUpgradeBox : MonoBehaviour
{
    [SerializeField]
    private Button mainButton;
    [SerializeField]
    private TextMeshProUGUI nameLabel;
    [SerializeField]
    private TextMeshProUGUI descLabel;
    [SerializeField]
    private GoldLabel costLabel;
    [SerializeField]
    private CenterIconLabel costCenter;
    [SerializeField]
    private Image background;
    [SerializeField]
    private Sprite backgroundRedAvailable;
    [SerializeField]
    private Sprite backgroundGreenAvailable;
    [SerializeField]
    private Sprite backgroundDefault;
    [SerializeField]
    private Image icon;

    /// <summary>
    /// The upgrade shown, its owning event, and the currency item and price that both the
    /// availability check and the purchase read; Populate sets all of them.
    /// </summary>
    private ServiceEventUpgradeData data;
    private ServiceEventData eData;
    private int currency;
    private bool hcMode;
    private double cost;

    public void Populate(int currency, ServiceEventUpgradeData data, bool hcMode=false)
    {
        // Taken before data is replaced so the sprite load below can be skipped when the box
        // already shows the same image asset.
        var oldImageAssetName = (this.data == null ? string.Empty : this.data.ImageAsset.assetName);

        this.data = data;
        this.hcMode = hcMode;
        this.currency = currency;
        cost = hcMode ? Managers.Events.GetUpgradeGemCost(data.LeveledCost, data.eventID) : data.LeveledCost;
        eData = Managers.Events.GetEventByID(data.eventID);


        // Shows the level the purchase will reach, so an upgrade at level 0 reads "Lv.1".
        nameLabel.text = data.name+" Lv."+(data.level+1);
        descLabel.text = data.Description;
        costLabel.transform.gameObject.SetActive(true);
        costLabel.SetItem(currency);
        costLabel.SetValue(cost);
        costCenter.MarkDirty();
        RefreshPurchasable();

        if (oldImageAssetName == data.ImageAsset.assetName)
            return;

        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(data.ImageAsset.assetName, data.ImageAsset.assetBundleID, (s) => 
        {
            if (s != null)
            {
                icon.sprite = s;
                icon.enabled = true;
                icon.preserveAspect = true;
            }
            else
            {
                icon.enabled = false;
            }
        });
    }

    void Update()
    {
        // Polled every frame so the button and background follow changes in the currency count and
        // the end of tracking.
        if (data != null)
            RefreshPurchasable();
    }

    public void RefreshPurchasable()
    {
        // The row must be affordable. The event must also still be within its tracking window,
        // unless there is no event record or it is the village generators event.
        bool isAvailable = Managers.Item.GetNumUserItem(currency) >= cost && (eData==null || eData.id==EventManager.VILLAGE_GENERATORS_EVENT_ID || eData.IsEventTracking);

        mainButton.enabled = isAvailable;
        // Affordable rows use the green sprite in gem mode and the red one otherwise.
        background.sprite = isAvailable ? (hcMode? backgroundGreenAvailable : backgroundRedAvailable) : backgroundDefault;
    }

    public void OnTapItem()
    {
        if (Managers.Item.GetNumUserItem(currency) < cost)
            return;

        Managers.Audio.PlaySound("SFX/hero_reward");
        // The level rises after paying, so the gem purchase report carries the new level.
        // Resorting runs after LeveledCost has changed.
        Managers.Item.RemoveUserItem(currency, cost);
        data.IncrementLevel();
        if (hcMode)
        {
            Managers.Events.PurchasedHCUpgrade(data.boostID, data.level, (int)cost);
        }

        if (eData != null)
        {
            eData.SortUpgrades();
        }

        Messenger.Broadcast("EVENT_DATA_UPDATED");

    }
}

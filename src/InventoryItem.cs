/*
 * Shows one inventory cell. After Populate binds an item, Update redraws its tier-scaled count,
 * its per-hour rate and its rate arrow every frame. The ITEM_DATA_UPDATED message, subscribed only
 * while the cell is enabled, bumps the icon when the owned amount changes. A null item turns the
 * cell into an empty filler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
    #region Inspector Settings

    [SerializeField] Image itemIcon;
    [SerializeField] TMPro.TextMeshProUGUI itemName;
    [SerializeField] TMPro.TextMeshProUGUI itemCount;
    [SerializeField] TMPro.TextMeshProUGUI itemRateOfChange;

    [SerializeField] GameObject progressArrow;

    

    #endregion


    /// <summary>
    /// Null for filler cells; Update and CheckItemUpdated both return early on it.
    /// </summary>
    ServiceItemData itemData;

    double oldItemCount = 0;
    
    void OnEnable() {
        Messenger.AddListener("ITEM_DATA_UPDATED", CheckItemUpdated);
    }

    void OnDisable() {
        Messenger.RemoveListener("ITEM_DATA_UPDATED", CheckItemUpdated);
    }
    
    #region Ui Handlers

    public void Populate(ServiceItemData item) {
        itemData = item;

        if (itemData == null) {
            SetVisible(false);
            return;
        }

        oldItemCount = Managers.Item.GetNumUserItem(itemData.ID);
        // Tier scaling in ItemManager: 5e12 has log10 12.7, and floor(11.7/9) = 1, clamped to
        // NumTiers-1, so the count is divided by 10^9 for display.
        int tier = Managers.Item.GetItemTier(oldItemCount, itemData.NumTiers);
        double count = Managers.Item.ConvertItemTierValue(oldItemCount, tier);

        itemName.text = item.Name;

        // The sprite arrives through a callback; when it is null, the item's name text stands in
        // for the icon.
        Managers.Item.AssignItemTierSprite(item.ID, tier, (x) => {
            if(x != null) {
                itemIcon.sprite = x;
                itemIcon.enabled = true;
                itemName.enabled = false;
                itemIcon.GetOrAddComponent<SpriteDropShadow>();
            } else {
                itemIcon.enabled = false;
                itemName.enabled = true;

                itemName.text = item.Name;
            }
        });
    }

    void SetVisible(bool visible) {
        itemCount.enabled = visible;
        itemIcon.enabled = visible;
        itemName.enabled = visible;
        progressArrow.SetActive(visible);
    }
    #endregion

    public void CheckItemUpdated() {
        // Comparing against the stored count means a broadcast that did not change this item's
        // amount leaves the icon still.
        if (itemData != null && oldItemCount != Managers.Item.GetNumUserItem(itemData.ID)) {
            oldItemCount = Managers.Item.GetNumUserItem(itemData.ID);
            iTween.PunchPosition(itemIcon.gameObject, iTween.Hash(
                "amount", new Vector3(0, 40),
                "time", 1f
                ));
        }
    }

    private void Update() {
        if (itemData == null) {
            return;
        }

        double count = Managers.Item.GetNumUserItem(itemData.ID);
        int tier = Managers.Item.GetItemTier(count, itemData.NumTiers);
        count = Managers.Item.ConvertItemTierValue(count, tier);

        // Decimals are shown once the count is scaled by a tier or is above 1000.
        itemCount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(count, tier > 0 || count > 1000));

        double itemRate = Managers.Action.GetItemRateOfChange(itemData.ID);
        // The rate is multiplied by 3600 and floored for the hourly label.
        itemRateOfChange.text = Math.Floor(itemRate * 3600) + "/hr";

        progressArrow.SetActive(itemRate != 0);
    }
}

/*
 * Displays one item with a count and, when wired, a description, a progress fill and a rate arrow.
 * Populate looks up the item definition and sets the count. Gold gets a tier-scaled count and a
 * tier sprite, while other items get the raw count and their first image asset. Update then fills
 * progress as owned amount over the given count. ITEM_DATA_UPDATED, heard only while the widget is
 * enabled, bumps the icon when the owned amount changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemWidget : MonoBehaviour {
    [SerializeField] Image itemIcon;
    [SerializeField] TextMeshProUGUI itemName;
    [SerializeField] TextMeshProUGUI itemDesc;
    [SerializeField] TextMeshProUGUI itemCount;

    [SerializeField] GameObject progressArrow;

    [SerializeField] bool hideName = true;

    public Image itemProgress;

    /// <summary>
    /// The target count handed to Populate, used as the denominator of the progress fill.
    /// </summary>
    double itemCountValue = 0;
    ServiceItemData itemData;

    double oldItemCount = 0;

    [SerializeField] bool useUpdateBounce = true;

    void OnEnable() {
        Messenger.AddListener("ITEM_DATA_UPDATED", CheckItemUpdated);
        Button button = GetComponent<Button>();
        if(button != null) {
            // A Button on this object is enabled only when Managers.App.IsExploreMissionVersion is
            // true.
            button.enabled = Managers.App.IsExploreMissionVersion;
        }
    }

    void OnDisable() {
        Messenger.RemoveListener("ITEM_DATA_UPDATED", CheckItemUpdated);
    }

    #region Ui Handlers

    public void Populate(int itemID, double count) {
        this.itemCountValue = count;

        itemData = Managers.Item.GetItemData(itemID);

        // An unknown ID leaves the display unchanged, though itemCountValue has already been set.
        if (itemData == null) {
            return;
        }

        if(itemID == ServiceItemData.ITEM_GOLD) {
            if(itemDesc != null) {
                itemDesc.text = itemData.Desc;
            }
            UpdateSoftCurrencyCost(count);
        } else {
            if (itemDesc != null) {
                itemDesc.text = itemData.Desc;
            }
            RefreshCount(itemCountValue);
            // Non-gold items always use the first image asset, with no tier scaling.
            DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(itemData.ImageAsset.assetName, itemData.ImageAsset.assetBundleID,
                s => {
                    SetItemIcon(itemData.Name, s);
                });
        }
    }
    
    void UpdateSoftCurrencyCost(double count) {
        int tier = Managers.Item.GetItemTier(count, itemData.NumTiers);
        // itemCountValue stays unscaled so the progress ratio in Update compares like counts;
        // only the displayed count is scaled by tier.
        itemCountValue = count;
        RefreshCount(Managers.Item.ConvertItemTierValue(count, tier), (tier > 0));
        Managers.Item.AssignItemTierSprite(itemData.ID, tier, s => {
            SetItemIcon(itemData.Name, s);
        });
    }
    
    /// <summary>
    /// Every UI field is optional; a null sprite hides the icon and forces the name visible,
    /// otherwise hideName decides.
    /// </summary>
    void SetItemIcon(string name, Sprite icon) {
        if (icon != null) {
            if (itemIcon != null) {
                itemIcon.sprite = icon;
                itemIcon.enabled = true;
            }
            if (itemName != null) {
                itemName.enabled = !hideName;
                itemName.text = name;
            }
        } else {
            if (itemIcon != null) { itemIcon.enabled = false; }
            if (itemName != null) {
                itemName.enabled = true;
                itemName.text = name;
            }
        }
    }

    public void RefreshCount(double count, bool showDecimal = false) {
        if(itemCount != null) {
            itemCount.SetCharArray(AppUtil.FormatLargeNumberNoAlloc(count, showDecimal));
        }
    }
    #endregion

    private void Update() {
        if(itemData == null) {
            return;
        }

        if(itemProgress != null) {
            double numItems = Managers.Item.GetNumUserItem(itemData.ID);
            // Example: owning 30 against a count of 120 fills 0.25; a zero count gives 0 rather
            // than dividing by zero, and Unity clamps any fill above 1.
            itemProgress.fillAmount = itemCountValue == 0 ? 0f : (float)(numItems / itemCountValue);
        }

        if (progressArrow != null) {
            progressArrow.SetActive(Managers.Action.GetItemRateOfChange(itemData.ID) != 0);
        }
    }

    public void CheckItemUpdated() {
        // useUpdateBounce can turn the punch off for a single widget.
        if (itemData != null && useUpdateBounce && oldItemCount != Managers.Item.GetNumUserItem(itemData.ID)) {
            oldItemCount = Managers.Item.GetNumUserItem(itemData.ID);
            iTween.PunchPosition(itemIcon.gameObject, iTween.Hash(
                "amount", new Vector3(0, 40),
                "time", 1f
                ));
        }
    }

    public void LinkToExploreMissions() {
        MainHUDController.Instance.OnTapNavMap();
        // Acts only when the popup on top after navigation is an ExploreMissionsPopup, and needs
        // itemData set by Populate.
        ExploreMissionsPopup orePopup = Managers.Canvas.TopMostPopup.GetComponent<ExploreMissionsPopup>();
        if(orePopup != null) {
            orePopup.SetFilterRewardItem(itemData.ID);
        }
    }
}

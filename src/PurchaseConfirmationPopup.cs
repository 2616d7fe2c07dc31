/*
 * Asks the player to confirm a store purchase. Initialize fills the name, description, button text
 * and cost from a store item. It shows the reset-currency amount for instant-reset items, loads
 * the item art and keeps the action to run on confirm. OnOK runs that action and closes.
 * Initialize pushes the gems counter onto the HUD and OnDisable pops it, so each Initialize pairs
 * with a later disable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using CalveLor;

public class PurchaseConfirmationPopup : GenericPopup
{
    [SerializeField, Header("Purchase Confirmation")]
    private TextMeshProUGUI titleLabel;
    [SerializeField]
    private TextMeshProUGUI okayLabel;
    [SerializeField]
    private TextMeshProUGUI descriptionLabel;
    [SerializeField]
    private GameObject doubloonsGroup;
    [SerializeField]
    private TextMeshProUGUI doubloonsLabel;

    [SerializeField]
    private CenterIconLabel costLabel;
    [SerializeField]
    private Image storeImage;

    System.Action okAction;
    /// <summary>
    /// Art instance made by the previous Initialize, destroyed on the next call so repeated opens
    /// don't stack copies under storeImage.
    /// </summary>
    GameObject artAsset;

    public static string ResourcePath { get { return "Popups/Purchase Confirmation Popup"; } }

    protected override void OnDisable()
    {
        base.OnDisable();

        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.PopCurrencyItem();
    }

    public void Initialize(ServiceStoreItemData storeItem, System.Action okAction, string okText="Buy")
    {
        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.PushCurrencyItem(ServiceItemData.ITEM_GEMS);

        if (titleLabel)
        {
            titleLabel.text = storeItem.Name;
        }

        descriptionLabel.text = storeItem.Desc;
        okayLabel.text = okText;

        if (costLabel != null)
        {
            // Cost is chosen in order: gems when Cost is positive, then gold when SoftCost is
            // positive, then the price string for in-app items. An item with none of these leaves
            // the label as it was.
            if (storeItem.Cost > 0)
            {
                costLabel.Populate(storeItem.Cost.ToString(), "HardCurrency", 1);
            }
            else if (storeItem.SoftCost > 0)
            {
                var itemData = Managers.Item.GetItemData(ServiceItemData.ITEM_GOLD);
                // The gold cost is shown scaled to a tier, and that tier's icon loads
                // asynchronously, so the label is filled only when the sprite callback runs.
                int tier = Managers.Item.GetItemTier(storeItem.SoftCost, itemData.NumTiers);
                var value = Managers.Item.ConvertItemTierValue(storeItem.SoftCost, tier);

                Managers.Item.AssignItemTierSprite(ServiceItemData.ITEM_GOLD, tier, (Sprite icon) =>
                    {
                        costLabel.Populate(value.ToString(), icon);
                    });
            }
            else if (storeItem.IsIAP)
            {
                costLabel.Populate(storeItem.PurchasePrice);
            }
        }

        if (doubloonsGroup)
        {
            // The doubloon group appears only for instant-reset items, though its label text is
            // refreshed on every call.
            doubloonsGroup.SetActive(storeItem.IsInstantReset);
        }

        if (doubloonsLabel)
        {
            var num = Managers.Progression.GetNewResetCurrencyAmount();
            doubloonsLabel.text = AppUtil.FormatLargeNumberAsString(num) + " Doubloons";
        }
        
        this.okAction = okAction;

        if (artAsset != null)
        {
            Destroy(artAsset);
        }

        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadAsset<GameObject>(storeItem.ImageAsset.assetName, storeItem.ImageAsset.assetBundleID,
            g =>
            {
                // A prefab is tried first. When one loads, it is parented under storeImage, and
                // the Image component is hidden while its object stays active to hold the prefab.
                if (g != null)
                {
                    artAsset = Instantiate(g);
                    artAsset.transform.SetParent(storeImage.transform);
                    artAsset.transform.Identity();

                    storeImage.enabled = false;
                    storeImage.gameObject.SetActive(true);
                }
                else
                {
                    // Without a prefab, the same asset name is loaded as a sprite, and a missing
                    // sprite leaves the image disabled.
                    DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(storeItem.ImageAsset.assetName, storeItem.ImageAsset.assetBundleID,
                        s =>
                        {
                            if (s != null)
                            {
                                storeImage.sprite = s;
                                storeImage.enabled = true;
                                storeImage.preserveAspect = true;
                            }
                            else
                            {
                                storeImage.enabled = false;
                            }
                        });
                }
            });
    }

    public void OnOK()
    {
        if(okAction != null)
        {
            // In StoreListItem this action calls StoreManager.BuyItem; a null action just closes
            // the popup.
            okAction();
        }

        OnClickExit();
    }
}

/*
 * Offers one inventory item for gold. Populate fills the labels and sprite and stores the item and
 * an optional success callback. Update keeps the buy button in step with affordability every
 * frame. OnBuyItem deducts the gold locally, grants one unit, runs the callback and closes. The
 * HUD top bar is hidden on enable and the village elements are hidden on disable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuyItemPopup : GenericPopup
{
    [SerializeField]
    private TextMeshProUGUI title;
    [SerializeField]
    private TextMeshProUGUI description;
    [SerializeField]
    private GoldLabel cost;
    [SerializeField]
    private Image item;
    [SerializeField]
    private Button buyButton;
    private ServiceItemData data;
    private System.Action onBuySuccessCallback;
    public static string ResourcePath { get { return "Popups/BuyItemPopup"; } }

    protected override void OnEnable()
    {
        base.OnEnable();

        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.TopBar, false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.ShowHUDElements(MainHUDController.EElement.Village, false);
    }
    public void Populate(ServiceItemData data, string titleTXT = "Buy Item", System.Action onBuySuccessCallback = null)
    {
        if (data == null)
        {
            // Null data leaves the popup as it was, including any item from an earlier call.
            return;
        }

        this.data = data;
        this.onBuySuccessCallback = onBuySuccessCallback;

        title.text = titleTXT;
        description.text = string.Format("You require {0} for that.", data.Name);
        cost.SetItem(ServiceItemData.ITEM_GOLD);
        cost.SetValue(data.SoftCurrencyCost);
        buyButton.interactable = data.IsAffordable;

        var imageAsset = data.ImageAsset;
        // The sprite arrives through the callback, so the image can stay blank until loading
        // finishes.
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(imageAsset.assetName, imageAsset.assetBundleID,
            s =>
            {
                item.sprite = s;
                item.preserveAspect = true;
            });
    }

    void Update()
    {
        if (data != null)
            buyButton.interactable = data.IsAffordable;
    }

    public void OnBuyItem()
    {
        if (data != null && data.IsAffordable)
        {
            Managers.Item.RemoveUserItem(ServiceItemData.ITEM_GOLD, data.SoftCurrencyCost);
            Managers.Item.AddUserItem(data.ID,1);

            if (onBuySuccessCallback != null)
                onBuySuccessCallback();
        }

        // Runs whether or not a purchase happened, so a tap on an unaffordable item just closes
        // the popup.
        OnClickExit();
    }
}

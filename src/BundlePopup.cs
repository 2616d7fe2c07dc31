/*
 * Shows one store item as a bundle, with a header row, one widget row per reward item and a buy
 * button. The buy tap leads to an in-app purchase, a not-enough-currency message or a server
 * purchase. LoadStoreItem must run before OnTap, because it fills the data field that OnTap reads,
 * and it rebuilds the rows each time through CreateList. While the popup is enabled, the HUD shows
 * the gems counter, pushed on enable and popped on disable.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveLor;

public class BundlePopup : GenericPopup
{
    [SerializeField, Header("Bundle Popup")]
    private StoreListItem StoreItem;
    [SerializeField]
    private Transform Content;
    [SerializeField]
    private GameObject Template;
    [SerializeField]
    private GameObject SpecialBackground;
    [SerializeField]
    private GameObject StandardBackground;

    [SerializeField]
    private GameObject ButtonGroup;

    public static string ResourcePath { get { return "Popups/BundlePopup"; } }

    private ServiceStoreItemData data;
    /// <summary>
    /// Rows created by the last CreateList call, kept so the next call can destroy them before
    /// adding new ones.
    /// </summary>
    private List<Transform> itemList = new List<Transform>();

    protected override void OnDisable()
    {
        base.OnDisable();

        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.PopCurrencyItem();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.PushCurrencyItem(ServiceItemData.ITEM_GEMS);
    }

    void Awake()
    {
        // Template stays inactive as the clone source; each clone is switched on only after it is
        // populated and parented.
        Template.SetActive(false);
    }

    public void LoadStoreItem(int itemID)
    {
        Managers.Analytics.KAPI_BeginNavAction("StoreDetailsPopup");

        data = Managers.Store.GetStoreItem(itemID);

        StoreItem.LoadData(data.ID);

        // Exactly one background is active: the special one for ITEM_TYPE_SPECIAL, the standard
        // one for every other type.
        SpecialBackground.SetActive(data.ItemType == ServiceStoreItemData.ITEM_TYPE_SPECIAL);
        StandardBackground.SetActive(data.ItemType != ServiceStoreItemData.ITEM_TYPE_SPECIAL);

        if (ButtonGroup)
        {
            // Re-shows the buttons that OnTap hides, so a reused popup can be tapped again.
            ButtonGroup.gameObject.SetActive(true);
        }

        CreateList();


        Managers.Analytics.KAPI_SendNavAction("StoreDetailsPopup", itemID.ToString());
    }

    public void CreateList()
    {
        foreach(Transform t in itemList)
        {
            Destroy(t.gameObject);
        }

        itemList = new List<Transform>();

        foreach (ServiceRewardItemData rewardItemData in data.RewardItems)
        {
            Transform t = Instantiate(Template).transform;
            BundleItemWidget widget = t.GetComponent<BundleItemWidget>();

            widget.Populate(rewardItemData);

            t.SetParent(Content);
            t.Identity();
            t.gameObject.SetActive(true);

            itemList.Add(t);
        }
    }

    public void OnTap()
    {
        Debug.Log("Buying item...");

        if (ButtonGroup)
        {
            ButtonGroup.gameObject.SetActive(false);
        }

        if (data.IsIAP)
        {
            // Just toss out the popup!
            OnClickExit();

            // The popup closes before the store purchase starts; the result comes back through the
            // IAP messages that StoreManager listens for.
            Managers.IAP.Purchase(data.ProductID);
        }
        else if (data.Cost > 0 && data.Cost > Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GEMS))
        {
            // Gem shortage, e.g. a Cost of 50 with 30 gems; a Cost of 0 never lands here. The
            // popup closes first, and dismissing the message opens store section 3.
            Managers.Canvas.ImmediatelyClosePopup(this);

            Managers.ScreenMgr.Say(string.Empty, "You need some more gems before you can afford that item.", () =>
            {
                StorePopup.StaticOpenToSection(3);
            });
        }
        else if (data.SoftCost > 0 && data.SoftCost > Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD))
        {
            // Gold shortage works the same way, with the message leading to store section 1.
            Managers.Canvas.ImmediatelyClosePopup(this);

            Managers.ScreenMgr.Say(string.Empty, "You need some more sand dollars before you can afford that item.", () =>
            {
                StorePopup.StaticOpenToSection(1);
            });
        }
        else
        {
            // Other items go to the server; StoreManager.OnBuyItem calls OnClickExit only when the
            // purchase succeeds, so the popup closes only then.
            Managers.Store.BuyItem(data.ID, OnClickExit);
        }
    }
}

using System;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using UnityEngine;
using UnityEngine.Purchasing;
using kAnalyticsType = AnalyticsTracking.AnalyticsType;
using kMessage = Message;

#if UNITY_ANDROID
#endif

public class IAPDroidManager : IAPManager, IStoreListener, IPurchaseManager
{
    private const int purchaseBufferDuration = 5;
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensionProvider;
    private List<Product> _products;

    private long lastPurchaseAttemptTime;
    private int queryAttempts;

	public IAPDroidManager()
	{
    }

    public bool CanMakePayments
    {
        get { return (storeController != null && storeExtensionProvider != null); }
    }

    public override void Startup()
    {
        lastPurchaseAttemptTime = 0;
        _isTransactionPending = false;
        _status = TManagerStatus.Started;

        RefreshItems();
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    public void RefreshItems()
    {
        queryAttempts = 2;
        CheckPurchaseIdentifiers();
    }

	protected override void CheckPurchaseIdentifiers()
    {
        if(_status != TManagerStatus.Started)
        {
            Debug.LogWarning("iap manager not started");
            return;
        }

        _purchaseItems = new List<ServiceStoreItemData>();

        bool requery = false;

        List<ServiceStoreItemData > data = Managers.Store.GetAllItems();
        foreach(ServiceStoreItemData item in data)
        {
            if (string.IsNullOrEmpty(item.ProductID))
            {
                continue;
            }

            _purchaseItems.Add(item);

            Product link = null;
            if (_products != null)
            {
                link = _products.Find(p => p.definition.storeSpecificId == item.ProductID);
            }
            if (link != null)
            {
                Debug.Log("mapping identifier: " + item.ProductID);
                item.PurchasePrice = link.metadata.localizedPriceString;
            }
            else
            {
                requery = true;
            }
        }

        Debug.Log("total purchase identifiers received: " + _purchaseItems.Count);

        queryAttempts--;
        if (!requery || queryAttempts <= 0)
        {
            if (_purchaseItems.Count > 0)
            {
                Messenger.Broadcast("IAP_ITEMS_UPDATED");
            }
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach(ServiceStoreItemData item in _purchaseItems)
        {
            builder.AddProduct(item.ProductID, ProductType.Consumable);
        }

        Debug.Log("querying itunes inventory for identifiers"); 
        UnityPurchasing.Initialize(this, builder);
    }

    public void Purchase(string identifier)
    {
        if(GameTime.seconds - lastPurchaseAttemptTime < purchaseBufferDuration)
        {
            Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", "Too Soon.");
            return;
        }
        lastPurchaseAttemptTime = GameTime.seconds;

        if(_products != null && _products.Count > 0)
        {
            Debug.Log("preparing to purchase product: " + identifier);
            _isTransactionPending = true;
            Product product = storeController.products.WithID(identifier);
            if (product != null && product.availableToPurchase)
            {
                storeController.InitiatePurchase(product);
                Managers.Analytics.StartSale(identifier, 1);
                return;
            }
        }

        Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", "No products found.");
    }

    protected override void VerifyPurchase(string platform, string receiptData)
    {
        Debug.LogError("Wrong verification for this platform");
    }

    protected override void VerifyPurchase(string platform, string receiptData, string signature)
    {
		StartCoroutine(Service.VerifyPurchase(platform, receiptData, signature, new APICallback(OnReceiptVerified)));
    }

    /* IAP Callbacks --------------------------------- */
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log ("IAP Initialized"); 
        storeController = controller;
        storeExtensionProvider = extensions;

        _products = new List<Product>();
        foreach (Product product in storeController.products.all)
        {
            if (!product.availableToPurchase)
            {
                continue;
            }

            if (_products.Find(p => p.definition.storeSpecificId == product.definition.storeSpecificId) == null)
            {
                _products.Add(product);
            }
        }

        Debug.Log("total products received: " + _products.Count);
        CheckPurchaseIdentifiers();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("Initialize IAP Failed:" + error);

        // Still check purchase identifiers because the inventory can finish
        // processing later
        CheckPurchaseIdentifiers();
    }

    public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        JSONObject receiptData = new JSONObject(args.purchasedProduct.receipt);
        string payload = JSONUtils.ToJSONString(receiptData, "Payload", string.Empty);
        JSONObject processed = new JSONObject(payload);
        
        VerifyPurchase("Droid", 
                       JSONUtils.ToJSONString(processed, "json", string.Empty),
                       JSONUtils.ToJSONString(processed, "signature", string.Empty)
                      );

		lastPurchaseAttemptTime = 0;
        _isTransactionPending = false;

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("Purchase Failed. Product: '{0}', Reason: {1}", product.definition.storeSpecificId, failureReason));

        Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", failureReason.ToString());
		lastPurchaseAttemptTime = 0;
        _isTransactionPending = false;
    }

    string IPurchaseManager.getBundleCost (string bundle_id)
    {
        return getBundleCost (bundle_id);
    }

    List<ServiceStoreItemData> IPurchaseManager.Items {
        get { return Items; }
    }


    bool IPurchaseManager.IsTransactionPending {
        get { return IsTransactionPending; }
    }
}

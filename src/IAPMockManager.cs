/*
 * Purchase manager with no real store behind it. It reports that payments are always possible,
 * marks every IAP item's price as loading, fails every purchase with a fixed message and logs an
 * error on any verification call. The explicit IPurchaseManager members forward to the inherited
 * IAPManager ones.
 */
using System.Collections.Generic;

public class IAPMockManager : IAPManager, IPurchaseManager
{
	public bool	CanMakePayments
	{
		get { return true; }
	}

	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}
	
	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}
	
	public void RefreshItems()
	{
		this.CheckPurchaseIdentifiers();
	}
	
	/// <summary>
	/// If the manager is not started it only warns and carries on. It then overwrites the price of
	/// each IAP item from the store manager, so no real prices ever appear.
	/// </summary>
	protected override void CheckPurchaseIdentifiers()
	{
		if (_status != TManagerStatus.Started) {
			UnityEngine.Debug.LogWarning("iap manager not started");
		}

		var items = Managers.Store.GetAllItems();
		foreach( ServiceStoreItemData item in items)
		{
			if (item.IsIAP)
			{
				item.PurchasePrice = "Loading...";
			}
		}
	}
	
	/// <summary>
	/// Never starts a transaction: whatever the identifier, listeners on IAP_PURCHASE_FAILED get
	/// the fixed text.
	/// </summary>
	public void Purchase(string identifier)
	{
		Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", "This is the mock IAP.");
	}
	
	protected override void VerifyPurchase(string platform, string receiptData)
	{
		UnityEngine.Debug.LogError("Wrong verification for this platform");
	}
	
	protected override void VerifyPurchase(string platform, string receiptData, string signature)
	{
		UnityEngine.Debug.LogError("Wrong verification for this platform");
	}

	/// <summary>
	/// These explicit interface members let IPurchaseManager callers reach the base class's public
	/// members.
	/// </summary>
	string IPurchaseManager.getBundleCost(string bundle_id)
	{
		return this.getBundleCost(bundle_id);
	}
	
	System.Collections.Generic.List<ServiceStoreItemData> IPurchaseManager.Items
	{
		get { return this.Items; }
	}

	bool IPurchaseManager.IsTransactionPending
	{
		get { return this.IsTransactionPending; }
	}
}

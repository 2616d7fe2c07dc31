/*
 * Shared base for store-specific purchase managers. Subclasses fill the item list, track whether a
 * transaction is pending and implement receipt verification. OnReceiptVerified turns the server's
 * verdict into either a broadcast success message with analytics calls or a broadcast failure
 * message. getBundleCost looks up a display price in whatever list the subclass has loaded.
 */
using System.Collections.Generic;
using Kongregate;
using UnityEngine;

public abstract class IAPManager : GameManager
{
	/// <summary>
	/// Stays null until a subclass assigns it; getBundleCost treats null as having no items.
	/// </summary>
	protected List<ServiceStoreItemData> _purchaseItems;
	protected bool  _isTransactionPending;

	public List<ServiceStoreItemData> Items
	{
		get { return _purchaseItems; }
	}

	public bool IsTransactionPending
	{
		get
		{
			return _isTransactionPending;
		}
	}

	protected abstract void CheckPurchaseIdentifiers ();
	protected abstract void VerifyPurchase(string platform, string receiptData);
	
	protected abstract void VerifyPurchase(string platform, string receiptData, string signature);

	/// <summary>
	/// On success it broadcasts IAP_PURCHASE_SUCCESS with the verification data, reports the
	/// payment and sets a one-time first-purchase flag. On failure it broadcasts
	/// IAP_PURCHASE_FAILED with the server's message and reports the failed sale.
	/// </summary>
	protected virtual void OnReceiptVerified(APIResponse response)
	{
		UnityEngine.Debug.Log("OnReceiptVerified: product=" + response.purchaseVerificationData.product_id + " result=" + response.Response.Result);
		if (response.Response.Result)
		{
			Debug.Log("Broadcasting IAP_PURCHASE_SUCCESS");
			Messenger<ServicePurchaseVerificationData>.Broadcast("IAP_PURCHASE_SUCCESS", response.purchaseVerificationData);
			Managers.Analytics.SendPaymentEvent(response.purchaseVerificationData.gross_amount, response.purchaseVerificationData.currency_code);
			// GetInt returns 0 when the key is absent, so only the first successful purchase on a
			// device takes this branch.
			int track_first_purchase = PlayerPrefs.GetInt("firstPurchaseTracked");
			if (track_first_purchase == 0)
			{
				PlayerPrefs.SetInt("firstPurchaseTracked", 1);
				KongregateAPI.GetAPI().Analytics.AddEvent("adjust.YOUR_EVENT_TOKEN", null);
			}
			
			// FinishSaleSuccess is skipped on the build flavour this flag marks.
			if (!AppInfo.IsAmazonBuild)
				Managers.Analytics.FinishSaleSuccess(response.purchaseVerificationData.transaction_id, response.purchaseVerificationData.purchaseType, response.purchaseVerificationData.hard, response.purchaseVerificationData.soft, response.purchaseVerificationData.soft2);
		}
		else
		{
			Messenger<string>.Broadcast("IAP_PURCHASE_FAILED", response.Response.ResultMessage);
			Managers.Analytics.FinishSaleFailed(response.Response.ResultMessage);
		}
	}

	public virtual void Reset()
	{
		_isTransactionPending = false;
	}

	public virtual void CheckUnconsumedPurchases() {
		
	}

	/// <summary>
	/// Linear search by ProductID that returns the first match's price, or an empty string when the
	/// list is null or nothing matches.
	/// </summary>
	public string getBundleCost(string bundle_id)
	{
		if (Items != null)
		{
			foreach (var item in Items)
			{
				if (item.ProductID == bundle_id)
				{
					return item.PurchasePrice;
				}
			}
		}

		return string.Empty;
	}
}

/*
 * Keeps the store catalogue and runs purchases. OnAPIResponse replaces the item list and the ID
 * lookup whenever a response carries "store_data". It then refreshes IAP items, broadcasts
 * STORE_DATA_UPDATED and recomputes notifications. BuyItem sends a purchase to the server,
 * subtracts the gold cost locally on success and shows the server message on failure. From Startup
 * until Shutdown the manager listens for IAP results, and every two seconds it badges store items
 * whose claim is ready or whose gold cost the player can afford.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using DorvaDex.Data;

public class StoreManager : GameManager
{
	List<ServiceRewardItemData> _offlineRewards;
	public List<ServiceRewardItemData> offlineRewards
	{
		get 
		{ 
			// Reading the property hands over the list and clears it, so a second read returns
			// null until the list is set again.
			var temp = _offlineRewards;
			_offlineRewards = null;
			return temp;
		}
	}

    /// <summary>
    /// Lookup by ID, rebuilt from allData on each store update; GetStoreItem returns null for IDs
    /// not in it.
    /// </summary>
    private Dictionary<int, ServiceStoreItemData> itemDataMap = new Dictionary<int, ServiceStoreItemData>();

    private List<ServiceStoreItemData> allData = new List<ServiceStoreItemData>();

	public int LastBoughtStoreItemID { get; private set; }

	public override void Startup()
	{
		Messenger<ServicePurchaseVerificationData>.AddListener("IAP_PURCHASE_SUCCESS", OnPurchaseSuccess);
		Messenger<string>.AddListener("IAP_PURCHASE_FAILED", OnPurchaseFailure);
		_status = TManagerStatus.Started;

		StartCoroutine("LoopCheckForAvailableStoreItems");
	}

	public override void Shutdown()
	{
		Messenger<ServicePurchaseVerificationData>.RemoveListener("IAP_PURCHASE_SUCCESS", OnPurchaseSuccess);
		Messenger<string>.RemoveListener("IAP_PURCHASE_FAILED", OnPurchaseFailure);
		_status = TManagerStatus.Shutdown;
	}

    public override void OnAPIResponse(JSONObject json)
    {
        if(json.HasField("store_data"))
        {
            // When IDs repeat, the later entry wins in the map, while both stay in allData.
            itemDataMap.Clear();

            json.FieldValue("store_data", ref allData);

            for (int i = 0; i < allData.Count; i++)
            {
                ServiceStoreItemData itemData = allData[i];

                itemDataMap[itemData.ID] = itemData;
            }

            Managers.IAP.RefreshItems();
            
			Messenger.Broadcast("STORE_DATA_UPDATED");

            CheckForAvailableStoreItems();
        }
    }

    public List<ServiceStoreItemData> GetItemsToDisplayOfType(int itemType)
    {
        var resetNum = Managers.Progression.GetNewResetCurrencyAmount();
        // Instant-reset items are hidden while the new reset currency amount is zero or less.
        return allData.FindAll(item => item.ItemType == itemType && !(item.IsInstantReset == true && resetNum <= 0));
    }

    public List<ServiceStoreItemData> GetAllItems()
    {
        return allData;
    }

    public ServiceStoreItemData GetStoreItem(int item_id)
    {
        if (itemDataMap.ContainsKey(item_id))
        {
            return itemDataMap[item_id];
        }

        return null;
    }

    public ServiceStoreItemData GetStoreItemByInvItem(int item_id)
    {
        // Returns the first item whose InventoryItem matches, or null when none does.
        return allData.Find(data => data.InventoryItem == item_id);
    }
    #region IAP

    public void OnPurchaseSuccess(ServicePurchaseVerificationData data)
	{
		Debug.Log("IAP Purchase Success:");
	}

	public void OnPurchaseFailure(string message)
	{
		Debug.Log("IAP Purchase failed: " + message);
		
		var popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmationPopup>();
		// The same message is shown for every failure reason; the reason itself goes only to the
		// log.
		popup.Initialize("Purchase failed", "Make sure you are logged into your Google account.", null);
        popup.HideCancel();
	}

	#endregion

    public void ClearLastBoughtItemID()
    {
        LastBoughtStoreItemID = 0;
    }

	public void BuyItem(int item_id, System.Action callback = null)
	{
        // The badge is cleared and the ID recorded before the server answers, so both hold even if
        // the purchase fails.
        Managers.Notification.ClearNotification("storeItem:" + item_id);
        LastBoughtStoreItemID = item_id;

		StartCoroutine(Service.BuyStoreItem(item_id, Managers.Save.GetSaveDataString(), response =>
			{
				// The client keeps its own count of sand dollars, so it pays their price itself.
				if (response.Response.Result)
					Managers.Item.RemoveUserItem(ServiceItemData.ITEM_GOLD, GetStoreItem(item_id).SoftCost);
				// On failure OnBuyItem shows the server message and skips the callback.
				OnBuyItem(response, callback);
			}));

		// These run right after the request starts, not after the response; the save string was
		// already read into the request.
		Managers.Save.MarkAsSaved();
		Managers.Quests.WaitForRewards(true);
	}

	public void OnBuyItem(APIResponse response, System.Action callback = null)
	{
		if(response.Response.Result == false)
		{
			var popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
			popup.Initialize(response.Response.ResultMessage);
        }
        else if(callback != null)
        {
            callback();
        }
	}

    /// <summary>
    /// Only items flagged NotifyWhenAffordable are touched. Timed items get a badge while a claim
    /// is ready. Other items get one when their gold cost is positive and covered by the player's
    /// gold, e.g. a cost of 500 with 600 gold. The "store" flag is set when any item got a badge.
    /// </summary>
    void CheckForAvailableStoreItems()
    {
        bool findFreeIAPNotification = false;

        foreach (ServiceStoreItemData data in allData)
        {
            if(data.NotifyWhenAffordable)
            {
                if(data.ClaimDuration > 0)
                {
                    if(data.GetNumClaimable() > 0)
                    {
                        findFreeIAPNotification = true;
                        Managers.Notification.AddNotification("storeItem:" + data.ID);
                    }
                    else
                    {
                        Managers.Notification.ClearNotification("storeItem:" + data.ID);
                    }
                }
                else if(data.SoftCost > 0 && Managers.Item.GetNumUserItem(ServiceItemData.ITEM_GOLD) >= data.SoftCost)
                {
                    findFreeIAPNotification = true;
                    Managers.Notification.AddNotification("storeItem:" + data.ID);
                }
                else
                {
                    Managers.Notification.ClearNotification("storeItem:" + data.ID);
                }
            }
        }

        Managers.Notification.SetNotification("store", findFreeIAPNotification);
    }

    private IEnumerator LoopCheckForAvailableStoreItems()
    {
        while(true)
        {
            CheckForAvailableStoreItems();

            // Polls every two seconds so badges follow gold and claim timers between store
            // updates.
            yield return new WaitForSeconds(2);
        }
    }
}

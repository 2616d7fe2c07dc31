using System;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using UnityEngine;

/// <summary>
/// Holds item definitions and the user's item counts, sends update broadcasts, and computes tiers
/// and boosts.
/// </summary>
public class ItemManager : GameManager, IEnumerable<int> {

    Dictionary<int, ServiceItemData> itemDataMap = new Dictionary<int, ServiceItemData>();
    Dictionary<int, ServiceUserItemData> userItemMap = new Dictionary<int, ServiceUserItemData>();
    List<ServiceItemData> allItems;
    HashSet<int> currencyTutorials = new HashSet<int>();
	Dictionary<int, IXPManager> xpManagers = new Dictionary<int, IXPManager>();

    public Action<bool> OnNewItem;

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

	/// <summary>
	/// Enumerates defined item IDs, not owned items.
	/// </summary>
	public IEnumerator<int> GetEnumerator() {
		foreach (var pair in itemDataMap) {
			yield return pair.Key;
		}
	}

    /// <summary>
    /// Registering again for the same item replaces the earlier manager.
    /// </summary>
    public void AddXPManager(int itemID, IXPManager xpManager) {
        if(xpManagers.ContainsKey(itemID)) {
            xpManagers[itemID] = xpManager;
        } else {
            xpManagers.Add(itemID, xpManager);
        }
    }

    public IEnumerator<ServiceUserItemData> GetUserItemEnumerator() {
        foreach(var pair in userItemMap) {
            yield return pair.Value;
        }
    }

    public override void Startup() {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown() {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json) {
        bool updatedClientList = false;

        if (json.HasField("item_data")) {
            updatedClientList = true;
            // The whole definition list is replaced; map entries for IDs missing from the new list
            // are kept.
            json.FieldValue("item_data", ref allItems);
            foreach (var item in allItems) {
                itemDataMap[item.ID] = item;
            }
        }
        
        //Parse what items the user has. Convert the raw JSON into structured Item data that the UI can use.
        if (json.HasField("user_items")) {
            updatedClientList = true;
            List<ServiceUserItemData> newData = new List<ServiceUserItemData>();
            json.FieldValue("user_items", ref newData);
            foreach(var newItem in newData) {
                ServiceItemData data = GetItemData(newItem.ID);
                // Client-tracked counts already present are kept, so server values only overwrite
                // server-controlled items or new ones. An ID with no definition makes data null
                // here and throws.
                if (userItemMap.ContainsKey(newItem.ID) && data.ServerControlled == false) {
                    
                    continue;
                }
                else {
                    userItemMap[newItem.ID] = newItem;
                }
            }
        }

        // Runs on every response so permanent boosts follow the latest counts.
        Managers.Boost.CheckForPermanentBoostItem();

        //Now that we finished our update, pass the updates along to the items holder
        if (updatedClientList) {
            Messenger.Broadcast("ITEM_DATA_UPDATED");
        }
    }


    public ServiceItemData GetItemData(int item_id) {
        if (itemDataMap.ContainsKey(item_id)) {
            return itemDataMap[item_id];
        } else {
            return null;
        }
    }

    public bool IsServerControlled(int item_id) {
        if (itemDataMap.ContainsKey(item_id)) {
            return itemDataMap[item_id].ServerControlled;
        }

        return false;
    }

    public bool HasSeenItem(int item_id) {
        return userItemMap.ContainsKey(item_id);
    }

    //Simple way to get how many of an item the current user has.
    public double GetNumUserItem(int item_id) {
        if (userItemMap.ContainsKey(item_id)) {
            return userItemMap[item_id].Number;
        } else {
            return 0;
        }
    }

    //NOTE: This modifies the data in the client only. It is not meant as a persistence store.
    public void AddUserItem(int item_id, double amount) {
        if (userItemMap.ContainsKey(item_id)) {
            userItemMap[item_id].Number += amount;
        } else {
            ServiceUserItemData newItem = new ServiceUserItemData();
            newItem.ID = item_id;
            newItem.Number = amount;

            userItemMap[item_id] = newItem;
            
            if (OnNewItem != null)
                OnNewItem(true);
        }

        Messenger.Broadcast("ITEM_DATA_UPDATED");

        IXPManager xpManager = null;
        // XP grows by the amount added, for items that have an XP manager.
        if(xpManagers.TryGetValue(item_id, out xpManager)) {
            xpManager.IncrementXP(amount);
        }
    }

    //NOTE: This modifies the data in the client only. It is not meant as a persistence store.
    public bool RemoveUserItem(int item_id, double amount) {
        // Fails without change when the item is absent or short; spent gold counts toward the
        // session statistic.
        if (userItemMap.ContainsKey(item_id) && userItemMap[item_id].Number >= amount) {
            userItemMap[item_id].Number -= amount;

            Messenger.Broadcast("ITEM_DATA_UPDATED");
            if(item_id == ServiceItemData.ITEM_GOLD) {
                Managers.Stats.IncrementSessionStatistic("sc_spent", amount);
            }

            return true;
        } else {
            return false;
        }
    }

    public void UpdateItems() {
        StartCoroutine(Service.UpdateItems());
    }

    /// <summary>
    /// Zeroes gold and type-2 items, and rewinds tutorial progress for tiered items so their hints
    /// can show again.
    /// </summary>
    public void ResetItems() {
        foreach(var itemKeyValue in userItemMap) {
            var item = itemKeyValue.Value;

            //If this item isn't in the ItemDataMap, we just don't ever reset it.
            if (itemDataMap.ContainsKey(item.ID) == false) {
                continue;
            }
            
            //We either reset our Gold or our Transformation Currency. The rest remains. 
            if(item.ID == ServiceItemData.ITEM_GOLD || itemDataMap[item.ID].Type == 2) {
                item.Number = 0;
            }
            
            if(itemDataMap[itemKeyValue.Key].HasTieredIcons) {
                SetDisplayedTutorial(itemKeyValue.Key, 0);
            }
        }
    }

    public JSONObject GetSaveData() {
        JSONObject saveJson = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var entry in userItemMap.Values) {
            // Saved as an object keyed by the ID as a string, e.g. {"1": 250}.
            saveJson.AddField(entry.ID.ToString(), entry.Number);
        }
        return saveJson;
    }


    #region Sprite Tier Utilities

    /// <summary>
    /// A tier spans 9 digits: values up to 10^10 are tier 0, up to 10^19 tier 1, capped at numTiers
    /// - 1.
    /// </summary>
    public int GetItemTier(double value, int numTiers) {
        if (value <= 0) {
            return 0;
        }

        double numDigits = Math.Log10(value);
        // (log10 - 1) / 9 means a value reaches tier 1 once it is above 10^10, e.g. 5e10 gives
        // floor(9.7/9) = 1.
        int tier = (int)Math.Floor((numDigits - 1) / 9f);
        tier = Math.Min(Math.Max(0, tier), numTiers - 1);
        return tier;
    }

    public double ConvertItemTierValue(double value, int tier) {
        // Divides by 10^(9*tier), e.g. 5e10 at tier 1 shows as 50.
        value = value / Math.Pow(10, 9 * tier);
        return value;
    }

    public void AssignItemTierSprite(int itemID, int tier, Action<Sprite> assign) {
        ServiceItemData data = GetItemData(itemID);
        ServiceAssetPrefabData assetToShow = data.GetImageAsset(tier);
        DorvaDex.SynapseBehaviourSingleton<AssetManager>.Instance.LoadSprite(assetToShow.assetName, assetToShow.assetBundleID, assign);
    }

    #endregion

    #region Item Utilitites

    //Checks to see if the cost is 0.01% of the player's gold or less. 
    //This is to help the player see items classed as "free", since their values were never 0.
    public bool IsItemCostFree(int itemID, double value) {
        double currentCount = GetNumUserItem(itemID);
        if (value < 0.0001 * currentCount) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Multiplies boostAmount times owned count over every owned output-boost item aimed at this
    /// generator or this currency.
    /// </summary>
    public double GetGeneratorOutputBoost(int generatorID, int generatedItemID) {
        double boost = 1;
        for (int i = 0, count = allItems.Count; i < count; i++) {
            ServiceItemData item = allItems[i];
            if (item.boostOutput == false)
                continue;

            if (item.boostGeneratorID == generatorID || item.boostCurrencyID == generatedItemID) {   //Don't enforce both being set. It's possible to set one and not the other to affect more than our intended item.
                // Items with no positive amount or none owned are skipped so they cannot zero the
                // product.
                if (item.boostAmount > 0 && GetNumUserItem(item.ID) > 0) {
                    boost *= item.boostAmount * GetNumUserItem(item.ID);
                }   //Theoretically it's possible that we may want to allow negative boosts, but those feels something that'd be better handled by a separate function just in case the designers want to split them up.
            }
        }
        return boost;
    }

    public double GetGeneratorSpeedBoost(int generatorID, int generatedItemID) {
        double boost = 1;

        for (int i = 0; i < allItems.Count; i++) {
            ServiceItemData item = allItems[i];
            if (item.boostSpeed == false)
                continue;

            if (item.boostGeneratorID == generatorID || item.boostCurrencyID == generatedItemID) {   //Don't enforce both being set. It's possible to set one and not the other to affect more than our intended item.
                if (item.boostAmount > 0 && GetNumUserItem(item.ID) > 0) {
                    boost *= item.boostAmount * GetNumUserItem(item.ID);
                }   //Theoretically it's possible that we may want to allow negative boosts, but those feels something that'd be better handled by a separate function just in case the designers want to split them up.
            }
        }
        return boost;
    }

    /// <summary>
    /// Stored per item as the highest tier whose hint has shown.
    /// </summary>
    void SetDisplayedTutorial(int itemID, int itemTier) {
        PlayerPrefs.SetInt("currencyTutorial:" + itemID, itemTier);
    }

    bool HasDisplayedTutorial(int itemID, int itemTier) {
        int val = PlayerPrefs.GetInt("currencyTutorial:" + itemID, 0);
        return val >= itemTier;
    }

    /// <summary>
    /// The hint shows once per tier and not during a reset, at tier 0, or while a mission runs.
    /// </summary>
    public void DisplayCurrencyTutorial(int itemID, int itemTier) {
        if(Managers.World.IsResetting) {
            return;
        }
        if(itemTier <= 0) {
            return;
        }

        if(HasDisplayedTutorial(itemID, itemTier)) {
            return;
        }

        if(Managers.Missions.IsMissionActive()) {
            return;
        }

        // Marked before broadcasting so a listener that triggers this again does not repeat it.
        SetDisplayedTutorial(itemID, itemTier);

        Messenger<int,int>.Broadcast("DISPLAY_CURRENCY_TUTORIAL", itemID, itemTier);
    }
    #endregion
}

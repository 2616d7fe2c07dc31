/*
 * Keeps the generator upgrade catalogue and the per-level cost table sent by the server, decides
 * whether an upgrade can be bought and performs the purchase. OnAPIResponse fills allData, sorted
 * by SortingOrder, and the ID map; AppendSaveData writes each upgrade's level back out.
 * CanPurchaseUpgrade is the affordability check used by purchases, by the polling coroutine
 * started in Startup and by the UI. A purchase spends items, raises the level, broadcasts
 * GENERATOR_DATA_UPDATED and reports through OnUpgradeReady.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DorvaDex.Data;
using System;

public class GeneratorUpgradeManager : GameManager
{
   
        /// <summary>
        /// Cost multipliers indexed by position, one per upgrade level; the entry's own level field
        /// is not consulted. An upgrade whose level is past the last entry counts as maxed.
        /// </summary>
        private List<ServiceGeneratorUpgradeLevelData> generatorLevelInfo;

        // key: Generator Upgrade ID
        private List<ServiceGeneratorUpgradeData> allData = new List<ServiceGeneratorUpgradeData>();
        /// <summary>
        /// Rebuilt from allData on each catalogue response; when two entries share an ID, the later
        /// one in sort order wins.
        /// </summary>
        private Dictionary<int, ServiceGeneratorUpgradeData> upgradeDataMap = new Dictionary<int, ServiceGeneratorUpgradeData>();
        private Dictionary<string, float> upgradeValueMap = new Dictionary<string, float>();
        /// <summary>
        /// Reused by IsUpgradeAvailable across calls and cleared before each use.
        /// </summary>
        private List<ServiceItemCost> _IsUpgradeAvailable_itemsNeeded = new List<ServiceItemCost>();

        /// <summary>
        /// Receives true when at least one upgrade is affordable, both from the two-second poll and
        /// after each successful purchase.
        /// </summary>
        public Action<bool> OnUpgradeReady;

        public ServiceGeneratorUpgradeData GetGeneratorUpgrade(int upgrade_id)
        {
            if (upgradeDataMap.ContainsKey(upgrade_id))
            {
                return upgradeDataMap[upgrade_id];
            }

            return null;
        }
        /// <summary>
        /// Builds an upgrade through InjectTestData and appends it only to allData, so
        /// GetGeneratorUpgrade can't find it until the ID map is rebuilt.
        /// </summary>
        private void CreateUpgrade(int id, string name, string desc, params ServiceItemCost[] costs)
        {
            ServiceGeneratorUpgradeData upgradeData = new ServiceGeneratorUpgradeData();
            upgradeData.InjectTestData(() => upgradeData.ID, id);
            upgradeData.InjectTestData(() => upgradeData.Name, name);
            upgradeData.InjectTestData(() => upgradeData.Desc, desc);
            upgradeData.InjectTestData(() => upgradeData.Cost, new List<ServiceItemCost>(costs));

            allData.Add(upgradeData);
        }

        #region Manager Lifecycle
        public override void Startup()
        {
            _status = TManagerStatus.Started;
            // The availability poll keeps running for as long as this component runs coroutines;
            // Shutdown only changes the status.
            StartCoroutine(CheckForAvailableUpgrades());
        }
        public override void Shutdown()
        {
            _status = TManagerStatus.Shutdown;
        }

      

        #endregion
		
		
		

        #region Server Interface
        public override void OnAPIResponse(JSONObject json)
        {
            // building upgrade collection
            if (json.FieldValue("generator_upgrades_data", ref allData))
            {
                // This sort sets the order returned by GetAllUpgrades, which the upgrades popup
                // uses to lay out its rows.
                allData.Sort((ServiceGeneratorUpgradeData a, ServiceGeneratorUpgradeData b) => 
                {
                    return a.SortingOrder.CompareTo(b.SortingOrder);
                });
                upgradeDataMap.Clear();
                foreach (ServiceGeneratorUpgradeData upgradeData in allData)
                {
                    upgradeDataMap[upgradeData.ID] = upgradeData;
                }
            }

            // level cost data
            json.Path("config_data").FieldValue("generator_upgrade_cost", ref generatorLevelInfo);
        }
        public override void AppendSaveData(JSONObject saveData)
        {
            // store the current building upgrade levels
            JSONObject upgradeLevels = new JSONObject(JSONObject.Type.OBJECT);
            foreach (ServiceGeneratorUpgradeData generatorUpgrade in upgradeDataMap.Values)
            {
                upgradeLevels.AddField(generatorUpgrade.ID.ToString(), generatorUpgrade.Level);
            }
            // The save field is left out entirely when no upgrades have been loaded.
            if (upgradeLevels.numChildren > 0)
            {
                saveData.AddField("generator_upgrades_data", upgradeLevels);
            }
        }
        #endregion

        public bool IsUpgradeAvailable(ServiceGeneratorUpgradeData upgradeData)
        {
            Action deductItems = null;
            // deductItems is discarded, so this call only reports affordability and never spends
            // items.
            _IsUpgradeAvailable_itemsNeeded.Clear();
            return CanPurchaseUpgrade(upgradeData, ref _IsUpgradeAvailable_itemsNeeded, out deductItems);
        }
        public int GetCostForLevel(int level)
        {
            // Example: with four table entries, levels 0–3 return their multipliers and level 4 or
            // higher returns 0.
            if (generatorLevelInfo.Count > level)
            {
                return generatorLevelInfo[level].costMultiplier;
            }
            return 0;
        }
        public bool HasLevel(int level)
        {
            return generatorLevelInfo.Count > level;
        }

        /// <summary>
        /// When the purchase fails, itemsNeeded receives the shortfall entries and nothing is
        /// spent.
        /// </summary>
        public bool TryPurchaseUpgrade(ServiceGeneratorUpgradeData upgradeData, ref List<ServiceItemCost> itemsNeeded)
        {
            if (upgradeData == null)
                return false;

            Action deductItems = null;
            if (this.CanPurchaseUpgrade(upgradeData, ref itemsNeeded, out deductItems))
            {
                // Consume the items
                deductItems();

                // Level up the upgrade
                ++upgradeData.Level;

                Managers.Stats.IncrementSessionStatistic("buildings_upgraded");

                // Sent after the level rises, so listeners such as the dashboard rows and the
                // upgrades popup redraw with the new level.
                Messenger.Broadcast("GENERATOR_DATA_UPDATED");

                // See if another upgrade can be reached
                bool upgradeAvailable = IsAnyUpgradeAvailable();
                if (OnUpgradeReady != null)
                {
                    OnUpgradeReady(upgradeAvailable);
                }

                return true;   
            }

            return false;
        }

        public bool CanPurchaseUpgrade(ServiceGeneratorUpgradeData upgradeData, ref List<ServiceItemCost> itemsNeeded, out Action deductItems)
        {
            // A missing cost entry for the current level means the upgrade is maxed and can't be
            // bought.
            if (upgradeData == null || !HasLevel(upgradeData.Level))
            {
                deductItems = null;
                return false;   
            }

            deductItems = null;
            bool hasRequiredItems = true;
            // Check to see if the player has the item(s) necessary for the next upgrade
            for (int i = 0; i < upgradeData.GetCurrentCost().Count; ++i)
            {
                ServiceItemCost itemCost = upgradeData.GetCurrentCost()[i];
				// Example: item count 3 with a level multiplier of 4 needs 12. Owning 15 gives
				// result 3 and queues removal of 12; owning 10 gives -2 and records that item with
				// count -2.
				float itemsNeededForPurchase = Mathf.Ceil(itemCost.itemCount * GetCostForLevel(upgradeData.Level));
                double result = Managers.Item.GetNumUserItem(itemCost.itemID) - itemsNeededForPurchase;
                if (result >= 0)
                {
                    // Removal is only queued here. itemCost and itemsNeededForPurchase are
                    // declared inside the loop, so each lambda keeps its own item and amount, and
                    // items are spent only when the caller invokes deductItems.
                    deductItems += () => { Managers.Item.RemoveUserItem(itemCost.itemID, itemsNeededForPurchase); };
                }
                else
                {
                    itemsNeeded.Add(new ServiceItemCost(itemCost.itemID, (int)result));
                    hasRequiredItems = false;
                }
            }
            return hasRequiredItems;
        }

        private IEnumerator CheckForAvailableUpgrades()
        {
            while (true)
            {
                // Detect if at least one upgrade can be afforded and show a notification
                bool upgradeAvailable = IsAnyUpgradeAvailable();

                if(OnUpgradeReady != null)
                {
                    OnUpgradeReady(upgradeAvailable);
                }

                // Waits two seconds of scaled game time between checks.
                yield return new WaitForSeconds(2);

            }
        }

        private bool IsAnyUpgradeAvailable()
        {
            Action deductItems;
            List<ServiceItemCost> itemsNeeded = new List<ServiceItemCost>();
            HashSet<int> upgradesAvailable = new HashSet<int>();
            bool anyUpgradeAvailable = false;
            for (int i = 0; i < allData.Count; ++i)
            {
                // Only upgrades whose first boosted generator has reached level 1 are checked; the
                // others keep whatever notification they already had.
                if(allData[i].Boosts.Count > 0)
                {
                    ServiceGeneratorData generatorData = Managers.Generator.GetGenerator(allData[i].Boosts[0].ID);
                    if (generatorData.Level > 0)
                    {
                        if (CanPurchaseUpgrade(allData[i], ref itemsNeeded, out deductItems))
                        {
                            // The per-upgrade key "forge:<id>" is the same one UpgradeListItem
                            // gives its indicator.
                            Managers.Notification.AddNotification("forge:" + allData[i].ID);
                            anyUpgradeAvailable = true;
                        }
                        else
                        {
                            Managers.Notification.ClearNotification("forge:" + allData[i].ID);
                        }
                    }
                }
                
            }

            // The overall "forge" flag comes from the same pass, so it is true exactly when some
            // per-upgrade notification was added.
            Managers.Notification.SetNotification("forge",anyUpgradeAvailable);
            return anyUpgradeAvailable;
        }

        public List<ServiceGeneratorUpgradeData> GetAllUpgrades()
        {
            return allData;
        }

        public int GetTotalUpgradeLevel()
        {
            int totalUpgradeLevel = 0;

            foreach (ServiceGeneratorUpgradeData serviceMod in allData)
            {
                totalUpgradeLevel += serviceMod.Level;
            }

            return totalUpgradeLevel;
        }

        private void AddUpgradeValue(string value, float amount)
        {
            // Adds to the running total for the key, starting the total at the amount on first
            // use.
            if (!upgradeValueMap.ContainsKey(value))
            {
                upgradeValueMap[value] = amount;
            }
            else
            {
                upgradeValueMap[value] += amount;
            }
        }

        public float GetUpgradeValue(string value)
          {
            if (upgradeValueMap.ContainsKey(value))
            {
                return upgradeValueMap[value];
            }

            return 0;
        }

        /// <summary>
        /// Multiplies GetBoostFor over every owned upgrade; upgrades that don't boost this
        /// generator contribute 1. Example: factors of 2 and 9 yield 18, and with no owned upgrades
        /// the result is 1.
        /// </summary>
        public float GetUpgradeBoost(int generatorID)
        {
            float productBoost = 1;
            for (int i = 0; i < allData.Count; ++i)
            {
                if (allData[i].Level == 0)
                {
                    continue;
                }

                productBoost *= allData[i].GetBoostFor(generatorID);
            }

            return productBoost;
        }
}

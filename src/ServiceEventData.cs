/*
 * Describes one timed event received from the service and keeps its progress on the client. The
 * JSON constructor reads the event's fields and carries over XP from an already loaded event with
 * the same id. It also pushes the location and generators into the world and generator managers,
 * builds a hero-keyed map of worker placements and sorts the upgrades by current cost. XP and
 * level are each split into a server value plus a locally gained part, which IncrementXP and
 * LevelUp adjust. The worker methods read and edit the placement map, which exists only when the
 * JSON has hero data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;

public class ServiceEventData : ServiceData, IXPManager
{
    public readonly int id;
    public readonly string timelineID;
    public readonly string name;
    public readonly string welcomeBackMessage;
    public readonly ServiceAssetPrefabData bannerImageAssets;
    public readonly ServiceAssetPrefabData chestImageAssets;
    public readonly string description;
    public readonly ServiceWorldLocationData location;
    public readonly ServiceAssetPrefabData eventIcon;
    public readonly int generatorItem;
    public readonly int rewardItem;
    public readonly long startTime;
    public readonly long trackingDuration;
    public readonly long eventDuration;
    public readonly bool rewardClaimed;
    /// <summary>
    /// Server XP and level; the gained fields hold local changes on top, and the XP and Level
    /// properties return the sums.
    /// </summary>
    private readonly double _XP;
    public double XPGained;
    private readonly int _Level;
    public int LevelGained;
    private double eventLevelReqBase;
    private double eventLevelReqGrowth;
    private double nextLevelXP;
    public readonly List<ServiceEventUpgradeData> upgrades;
    public readonly float upgradeBaseGems;
    public readonly float upgradeBaseExponent;
    public readonly int rewardCost;
    public readonly List<ServiceEventRewardData> rewards;
    public readonly List<ServiceEventRankingRewardData> rankingRewards;
    public List<ServiceEventRankingData> rankings;
    public readonly Dictionary<int, ServiceEventWorkerPlacementData> workerAssignments;

    public ServiceEventData() { }
    public ServiceEventData(JSONObject json)
    {
        json.FieldValue("id", out this.id);
        json.FieldValue("event_timeline_id", out this.timelineID);
        json.FieldValue("name", out this.name);
        json.FieldValue("welcome_back_desc", out this.welcomeBackMessage);
        json.FieldValue("event_banner", out this.bannerImageAssets);
        json.FieldValue("event_chest", out this.chestImageAssets);
        json.FieldValue("desc", out this.description);
        json.FieldValue("location", out this.location);
        json.FieldValue("event_icon", out this.eventIcon);
        json.FieldValue("event_level_base", out this.eventLevelReqBase);
        json.FieldValue("event_level_growth", out this.eventLevelReqGrowth);

        json.FieldValue("xp", out this._XP);
        json.FieldValue("level", out this._Level);
        
        // When an event with this id is already loaded, its XP values replace the ones just read,
        // so a refresh keeps locally earned XP; LevelGained still restarts at 0.
        var match = Managers.Events.GetEventByID(id);
        if (match != null)
        {
            _XP = match._XP;
            XPGained = match.XPGained;
        }
        LevelGained = 0;
        
        json.FieldValue("event_reward_currency", out this.rewardItem, 0);
        json.FieldValue("event_reward_cost", out this.rewardCost, 0);
        json.FieldValue("event_reward", ref this.rewards);
        json.FieldValue("ranking_reward", ref this.rankingRewards);
        json.FieldValue("status", out this.rewardClaimed);
        json.FieldValue("start_time", out this.startTime);
        json.FieldValue("tracking_duration", out this.trackingDuration);
        json.FieldValue("event_duration", out this.eventDuration);

        // Without a location, generatorItem keeps its default and no event location is added.
        if (location != null)
        {
            generatorItem = location.currencyItemID;
            Managers.World.AddEventLocation(location);
        }

        UpdateNextLevelXP();

        // Assigned before the generator list is parsed. Each parsed generator is then tagged with
        // this event's id before being handed to the generator manager.
        ServiceGeneratorData.CurrentParsingItemID = this.generatorItem;

        List<ServiceGeneratorData> generators = new List<ServiceGeneratorData>();
        json.FieldValue("generator", ref generators);
        for (int i = 0; i < generators.Count; i++)
        {
            generators[i].EventID = id;
        }
        Managers.Generator.UpdateGeneratorData(generators);

        

        List<ServiceEventWorkerPlacementData> workerData = new List<ServiceEventWorkerPlacementData>();
        // workerAssignments stays null when hero_data is absent. Dictionary.Add throws on a
        // repeated hero id.
        if(json.FieldValue("hero_data",ref workerData))
        {
            this.workerAssignments = new Dictionary<int, ServiceEventWorkerPlacementData>();
            foreach(ServiceEventWorkerPlacementData data in workerData)
            {
                this.workerAssignments.Add(data.heroID, data);
            }
        }

        json.FieldValue("upgrade_base_hc_cost", out upgradeBaseGems);
        json.FieldValue("upgrade_base_hc_growth", out upgradeBaseExponent);

        json.FieldValue("upgrade", ref upgrades);
        // Upgrades are ordered by ascending LeveledCost, cheapest first; purchases call
        // SortUpgrades again because costs change with level.
        SortUpgrades();

        foreach(var u in upgrades)
        {
            u.SetEventID(id);
        }
    }

    //track the current scope of event time status
    public bool IsEventTracking
    {
        get
        {
            // Event id 0 counts as tracking at all times, and IsEventActive treats it the same
            // way.
            return id == 0 || TrackingTimeRemaining > 0;
        }
    }

    //track the current event's duration
    public bool IsEventActive
    {
        get
        {
            return id == 0 || EventTimeRemaining > 0;
        }
    }

    public long TrackingTimeRemaining
    {
        get
        {
            // Clamped to zero once the end has passed; e.g. start 1000, duration 600 and game time
            // 1800 give 0 rather than -200.
            return Math.Max((startTime + trackingDuration) - DorvaDex.AbstractManagers.GameTime.seconds, 0);
        }
    }

    public long EventTimeRemaining
    {
        get
        {
            return Math.Max((startTime + eventDuration) - DorvaDex.AbstractManagers.GameTime.seconds, 0);
        }
    }

    public long TrackingEndTime
    {
        get
        {
            return startTime + trackingDuration;
        }

    }

    public long EventEndTime
    {
        get
        {
            return startTime + eventDuration;
        }
    }


    public double XP
    {
        get { return _XP + XPGained; }
    }

    public int Level
    {
        get { return _Level + LevelGained; }
    }

    public double NextLevelXP
    {
        get { return nextLevelXP; }
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceEventData(json);
    }

    public void SortUpgrades()
    {
        upgrades.Sort((a, b) => a.LeveledCost.CompareTo(b.LeveledCost));
    }

    public void IncrementXP(double amount)
    {
        XPGained += amount;
    }

    public void ResetXP()
    {
        // Makes XP, the sum of server and gained XP, come out at zero.
        XPGained = -_XP;
    }

    /// <summary>
    /// The level rises first, so the service call and the next threshold both use the new level.
    /// One unit of the reward item goes to the callback, then XP resets to zero.
    /// </summary>
    public void LevelUp(LevelUpCallback callback)
    {
        LevelGained++;

        // service call to update level
        Managers.Events.LevelUp(id, Level);

        List<ServiceRewardItemData> rewards = new List<ServiceRewardItemData>();
        rewards.Add(new ServiceRewardItemData(rewardItem, 1));

        callback(rewards);

        ResetXP();
        UpdateNextLevelXP();
    }

    private void UpdateNextLevelXP()
    {
        // Threshold for the current level; e.g. base 100, growth 2 and Level 3 give 100 × 2² =
        // 400.
        nextLevelXP = eventLevelReqBase * Math.Pow(eventLevelReqGrowth, Level-1);
    }

    /// <summary>
    /// Only the first placement on that generator slot is cleared. It stays in the map with both
    /// ids set to -1 rather than being removed.
    /// </summary>
    public void RemoveWorker(int generatorID, int selectedSlotID)
    {
        foreach(ServiceEventWorkerPlacementData pData in this.workerAssignments.Values)
        {
            if (pData.generatorID == generatorID && pData.slotID == selectedSlotID)
            {
                pData.generatorID = -1;
                pData.slotID = -1;
                break;
            }
        }
    }

    public void PlaceWorker(int heroID, int generatorID, int slotID)
    {
        ServiceEventWorkerPlacementData data;
        // A hero without an entry gets a new placement; otherwise its existing placement is moved
        // to the new generator and slot.
        if(!this.workerAssignments.TryGetValue(heroID, out data))
        {
            this.workerAssignments.Add(heroID, new ServiceEventWorkerPlacementData(heroID, generatorID, slotID));
        }
        else
        {
            data.generatorID = generatorID;
            data.slotID = slotID;
        }
    }

    public List<ServiceEventWorkerPlacementData> GetWorkersForGenerator(int generatorID)
    {
        List<ServiceEventWorkerPlacementData> genWorkers = new List<ServiceEventWorkerPlacementData>();

        foreach (ServiceEventWorkerPlacementData data in workerAssignments.Values)
        {
            if (data.generatorID == generatorID)
            {
                genWorkers.Add(data);
            }
        }

        return genWorkers;
    }

    /// <summary>
    /// Returns the generator of the hero's placement, or null when the hero has no entry.
    /// </summary>
    public ServiceGeneratorData GetAssignedGenerator(int heroID)
    {
        foreach (ServiceEventWorkerPlacementData data in workerAssignments.Values)
        {
            if (data.heroID == heroID)
            {
                return Managers.Generator.GetGenerator(data.generatorID);
            }
        }

        return null;
    }

    public List<ServiceEventWorkerPlacementData> GetAllWorkers()
    {
        List<ServiceEventWorkerPlacementData> workers = new List<ServiceEventWorkerPlacementData>();
        // Collects only placements on generators tagged with this event's id, grouped in the
        // generator manager's list order.
        foreach (ServiceGeneratorData gen in Managers.Generator.GeneratorList)
        {
            if(gen.EventID == id)
            {
                foreach (ServiceEventWorkerPlacementData data in workerAssignments.Values)
                {
                    if (data.generatorID == gen.ID)
                    {
                        workers.Add(data);
                    }
                }
            }
        }

        return workers;
    }

    public double GetWorkerProductionBoost(int generatorID)
    {
        // Starts at 1 and adds each assigned hero's multiplier; e.g. heroes with 0.5 and 0.25 give
        // 1.75.
        double productionBoost = 1;

        foreach (ServiceEventWorkerPlacementData data in workerAssignments.Values)
        {            
            if (data.generatorID == generatorID)
            {
                ServiceHeroData heroData = Managers.Hero.GetHero(data.heroID);
                productionBoost += heroData.ProdMultiplier;
            }
        }

        return productionBoost;
    }
}

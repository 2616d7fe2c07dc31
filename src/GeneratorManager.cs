/*
 * Holds the player's generators keyed by ID, merges server updates into them, and derives rank,
 * progress and multi-buy figures from the server's rank table. OnAPIResponse feeds
 * UpdateGeneratorData and also reads the rank table, tap multiplier and buy-count index.
 * AppendSaveData writes each owned generator's level and elapsed time back. Update runs every
 * frame: it sets each generator's visibility and lets each one pay out its finished cycles. The
 * buy-count index is shared with PlayerPrefs: Startup loads it, and both toggling and a server
 * value save it. The rank helpers scan generatorRankInfo in list order, treating it as sorted by
 * ascending requiredLevel.
 */
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using UnityEngine;

public class GeneratorManager : GameManager 
{
    private List<ServiceGeneratorData> generatorList;
    /// <summary>
    /// Owns the generators by ID; generatorList is rebuilt from its values after each merge.
    /// </summary>
    private Dictionary<int, ServiceGeneratorData> generatorMap;
    private List<ServiceGeneratorRankData> generatorRankInfo;
    private int selectedGeneratorID;
    private int buyCountIndex;
    /// <summary>
    /// Defaults to 1 and is replaced by the server's config value; among these methods only
    /// GetThisRewardGainedWithTimeElapsed applies it.
    /// </summary>
    private    double _tapMultiplier = 1.0;

    /// <summary>
    /// Multi-buy choices cycled by buyCountIndex; GetMultiBuyCountAndCost reads int.MaxValue as "as
    /// many as affordable" and -1 as "just enough levels to reach the next rank".
    /// </summary>
    private int [] buyCount = {1, 25, 100, int.MaxValue, -1};
    
    public GeneratorManager()
    {
        generatorList = new List<ServiceGeneratorData>();
        generatorMap = new Dictionary<int, ServiceGeneratorData>();
    }
    public List<ServiceGeneratorData> GeneratorList { get{ return generatorList; }}
        
    public double TapMultiplier
    {
        get{ return _tapMultiplier; }
    }

    public int GetSelectedGeneratorID()
    {
        return selectedGeneratorID;
    }
    
    public void SetSelectedGeneratorID(int id)
    {
        selectedGeneratorID = id;
    }

    #region implemented abstract members of GameManager

    public override void Startup ()
    {
        _status = TManagerStatus.Started;
        // Restores the buy-count index before MultiBuyCount is read.
        LoadBuyCount();
    }
        
    public override void Shutdown ()
    {
        _status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse (JSONObject response)
    {
        List<ServiceGeneratorData> tempGeneratorList = new List<ServiceGeneratorData>();
        ServiceGeneratorData.CurrentParsingItemID = 1;  // Bad coding, but I'm going to hard code this in here in case I need it.
        // Generators are merged only when the response carries user_generators; otherwise the
        // current ones stay.
        if (response.FieldValue ("user_generators", ref tempGeneratorList)) 
        {
            UpdateGeneratorData (tempGeneratorList);
        }

        // Replaces the rank table that GetRankForLevel and the progress helpers scan.
        response.Path("config_data").FieldValue("generator_rank", ref generatorRankInfo);
        // Falls back to 1 when the field is missing.
        response.Path("config_data").FieldValue("generator_tap_multiplier", out _tapMultiplier, 1f);
        // The multiplier comes back as it was saved, and PlayerPrefs keeps that same value.
        if (response.FieldValue("generator_buy_multiplier", out buyCountIndex, buyCountIndex))
            SaveBuyCount();
    }

    public override void AppendSaveData (JSONObject saveData)
    {
        JSONObject generatorSaveData = new JSONObject(JSONObject.Type.OBJECT);
        foreach (ServiceGeneratorData g in generatorList)
        {
            // Unowned generators are left out of the save.
            if (g.Level == 0)
                continue;

            JSONObject itemData = new JSONObject(JSONObject.Type.OBJECT);
            // Level includes levels bought since loading. The ServiceGeneratorData constructor
            // reads time back as the clock's age.
            itemData.AddField("time", Mathf.RoundToInt(g.TimeElapsed));
            itemData.AddField("level", g.Level);
            generatorSaveData.AddField(g.ID.ToString(), itemData);
        }

        saveData.AddField("generators", generatorSaveData);
        saveData.AddField("generator_buy_multiplier", buyCountIndex);
    }
    #endregion

    public void UpdateGeneratorData(List<ServiceGeneratorData> generators)
    {
        for (int i = 0; i < generators.Count; ++i)
        {
            var data = generators[i];
            // Known IDs are replaced and new ones added; generators absent from the incoming list
            // are kept.
            if (generatorMap.ContainsKey(data.ID))
                generatorMap[data.ID] = data;
            else
                generatorMap.Add(data.ID, data);
        }
        
        // Rebuilding the list from the map keeps both in step and free of duplicate IDs.
        generatorList.Clear();
        generatorList.AddRange(generatorMap.Values);
        Messenger.Broadcast("GENERATOR_DATA_UPDATED");
    }
    
    public int GetGeneratorLevel(int generator_id)
    {
       if (generatorMap.ContainsKey(generator_id))
        {
            return generatorMap[generator_id].Level;
        }

        return 0;

    }

    public void AddGeneratorLevel(int generator_id, int numLevels)
    {
        if (generatorMap.ContainsKey(generator_id))
        {
            // Levels go into LevelsGained, leaving the loaded level untouched; an unknown ID
            // changes nothing but still broadcasts.
            generatorMap[generator_id].LevelsGained+= numLevels;
        }
        
        Messenger.Broadcast("GENERATOR_DATA_UPDATED");
    }

    public ServiceGeneratorData GetGenerator(int generator_id)
    {
        if (generatorMap != null && generatorMap.ContainsKey(generator_id))
        {
            return generatorMap[generator_id];
        }
        return null;
    }
    
    /**  Sum of all ranks of all generators */
    public int GetTotalRanks()
    {
        // Each unowned generator contributes 0, since GetRankForLevel returns 0 for level 0.
        int totalRanks = 0;
        foreach(ServiceGeneratorData generator in generatorList)
        {
            totalRanks += GetRankForLevel(generator.Level);
        }
        
        return totalRanks;
    }

    public int GetRankForLevel(int level)
    {
        // Unowned generators have no rank, whatever the table holds.
        if (level == 0)
        {
            return 0;
        }
        
        // Returns the rank of the last entry whose requiredLevel is at most level. If the very
        // first entry's requirement already exceeds level, the rank is 0. A level at or past the
        // last entry falls out of the loop and returns the last entry's rank.
        for (int i = 0; i < generatorRankInfo.Count; ++i)
        {
             // Example with thresholds 10 (rank 1), 25 (rank 2) and 50 (rank 3): level 30 stops at
             // 50 and returns rank 2, level 5 stops at the first entry and returns 0, and level 60
             // returns 3.
             if (generatorRankInfo[i].requiredLevel > level)
             {
                return i == 0 ? 0 : generatorRankInfo[i - 1].rank;
             }

        }
        
        return generatorRankInfo.Count > 0 ? generatorRankInfo[generatorRankInfo.Count - 1].rank : 0;
    }

    public void GetProgressTowardsNextRank(int level, out int levels, out float normalized)
    {
        if (level == 0)
        {
            levels = 0;
            normalized = 0;
            return;
        }
        
        // When no entry exceeds level, end stays 0, start becomes the last threshold and progress is full.
        int start = 0, end = 0;
        
        for (int i = 0; i < generatorRankInfo.Count; ++i)
        {
             if (generatorRankInfo[i].requiredLevel > level)
             {
                end = generatorRankInfo[i].requiredLevel;
                start = i == 0 ? 0 : generatorRankInfo[i-1].requiredLevel;
                break;
            }
        }
        
        
        // Example with thresholds 10 and 25: level 15 gives start 10 and end 25, so levels is 5
        // and normalized is 5/15, about 0.33.
        if (end == 0 && generatorRankInfo.Count > 0)
            start = generatorRankInfo[generatorRankInfo.Count - 1].requiredLevel;
        levels = level - start;
        normalized = end == 0 ? 1f : ((float)(level - start) / (float)((end - start)));
    }
    
    public float GetPreviewProgressTowardsNextRank(int level, int previewLevels)
    {
        int start = 0, end = 0;

        for (int i = 0; i < generatorRankInfo.Count; ++i)
        {
            if (generatorRankInfo[i].requiredLevel > level)
            {
                if (i == 0)
                {
                    end = generatorRankInfo[i].requiredLevel;
                    start = 0;
                }
                else
                {
                    end = generatorRankInfo[i].requiredLevel;
                    start = generatorRankInfo[i - 1].requiredLevel;
                }
                break;
            }
        }
        
        // Adds previewLevels before dividing and clamps to 0..1. With thresholds 10 and 25, level
        // 15 plus 5 preview levels gives 10/15, about 0.67; a preview that reaches the threshold
        // gives 1.
        return Mathf.Clamp01((float)((level + previewLevels - start) / (float)((end - start))));
    }
    
    /// <summary>
    /// Returns how many levels are still missing before the next rank threshold, or 1 for an
    /// unowned generator or one past the last threshold.
    /// </summary>
    private int GetLevelsRequiredForNextRank(int level)
    {
        if (level <= 0)
        {
            return 1;
        }
        
        int start = 0, end = 0;
        
        for (int i = 0; i < generatorRankInfo.Count; ++i)
        {
             if (generatorRankInfo[i].requiredLevel > level)
             {
                // Example: with thresholds 10 and 25, level 15 returns 25 - 15 = 10.
                end = generatorRankInfo[i].requiredLevel;
                start = i == 0 ? 0 : generatorRankInfo[i-1].requiredLevel;
                break;
            }
        }

        // Past the last threshold end stays 0, so a single level is returned.
        return end == 0 ? 1 : (end - level);
    }

    public int MultiBuyCount
    {
        get { return buyCount[buyCountIndex]; }
    }

    public void MultiBuyCountToggle()
    {
        // Cycles the index from 0 to 4 and wraps, so the -1 entry is followed by 1 again. The
        // choice is saved at once.
        buyCountIndex = (buyCountIndex + 1) % buyCount.Length;
        SaveBuyCount();
    }

    void LoadBuyCount()
    {
        // Uses the same key as SaveBuyCount and defaults to the first entry, a single level.
        buyCountIndex = PlayerPrefs.GetInt("generator_multiplier", 0);
    }

    void SaveBuyCount()
    {
        PlayerPrefs.SetInt("generator_multiplier", buyCountIndex);
    }

    public void GetMultiBuyCountAndCost(ServiceGeneratorData generator, out double count, out double cost)
    {
        if (MultiBuyCount == int.MaxValue)
        {
            // Spends against the player's holdings of the generator's own item, and always buys at
            // least one level.
            count = System.Math.Max(1, generator.GetMaxBuyable(Managers.Item.GetNumUserItem(generator.ItemID)));
            cost = generator.GetMultiBuyCost(count);
        }
        else if (MultiBuyCount == -1)
        {
            // Buys exactly the levels still missing for the next rank.
            count = GetLevelsRequiredForNextRank(generator.Level);
            cost = generator.GetMultiBuyCost(count);
        }
        else
        {
            count = MultiBuyCount;
            cost = generator.GetMultiBuyCost(MultiBuyCount);
        }
    }

    public bool CanBeRankedUp(ServiceGeneratorData generator)
    {
        double count = 0;
        double cost = 0;

        count = GetLevelsRequiredForNextRank(generator.Level);
        cost = generator.GetMultiBuyCost(count);
        // Compares the full cost of reaching the next rank with the player's holdings; an equal
        // amount does not qualify.
        return cost < Managers.Item.GetNumUserItem(generator.ItemID);
    }
    
    void Update()
    {        
        // No visibility updates or payouts run while the world is resetting.
        if (Managers.World.IsResetting) return;
        for(int i = 0; i < generatorList.Count; ++i)
        {
            try 
            {
                // The first two entries always show. Later ones show when they start a new event
                // group or the one before them is owned.
                generatorList[i].IsVisible = (i <= 1 || generatorList[i].EventID != generatorList[i-1].EventID || generatorList[i-1].Level > 0);
                // Pays out any whole cycles finished since the last frame.
                generatorList[i].CheckForReward ();
            }
            catch (System.Exception)
            {
            }
        }
    }

    public double GetTotalRewardPerTime(float time)
    {
        double totalReward = 0;

        foreach(ServiceGeneratorData g in generatorList)
        {
            // The rate per cycle is scaled to time, so partial cycles count, unlike
            // GetRewardGainedWithTimeElapsed.
            totalReward+= g.GetRewardPerTime(time);
        }
        return totalReward;
    }

    public double GetRewardGainedWithTimeElapsed(float timeElapsed)
    {
        double totalReward = 0;
        foreach(ServiceGeneratorData g in generatorList)
        {
            // Counts only whole cycles, adding timeElapsed on top of each generator's current
            // progress.
            totalReward+= g.GetCurrencyEarnedAfterTime(timeElapsed);
        }

        return totalReward;
    }

    public double GetThisRewardGainedWithTimeElapsed(float time, int id)
    {
        // Looks the generator up through the shared manager and scales its rate over time by the
        // tap multiplier.
        return Managers.Generator.GetGenerator(id).GetRewardPerTime(time) * this.TapMultiplier;
    }
}

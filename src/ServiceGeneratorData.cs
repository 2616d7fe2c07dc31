/*
 * Describes one generator parsed from server JSON and runs its earning clock. Level is the loaded
 * level plus the levels gained since, and cost, reward and cycle time grow geometrically with it
 * and with the rank from GeneratorManager. prevGeneratorRewardTime marks the start of the unpaid
 * cycle. CheckForReward pays whole cycles into the player's stock of ItemID and advances that
 * mark, while TimeElapsed and the projections only read it. Reward and time pull multipliers from
 * the boost, hero, item, event and upgrade managers.
 */
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
using static DorvaDex.AbstractManagers;
using UnityEngine;
using UnityEngine.UI;

public class ServiceGeneratorData : ServiceData, ITooltipSource
{
    public readonly int ID;
    public readonly string Name;
    public readonly string Desc;
    public readonly double UnlockRequirement;
    public readonly int ItemID;
    public readonly double BaseCost;
    public readonly double BaseReward;
    public readonly float BaseTime;
    public readonly float CostExponent;
    public readonly float RewardExponent;
    public readonly ServiceAssetPrefabData ImageAsset;
    public readonly List<ServiceGeneratorRankAssetsData> RankAssets;
    
    // Used for event generators:
    public int EventID;
    private readonly int level;
    private int _levelsGained;
    public bool IsVisible;
    /// <summary>
    /// GeneratorManager sets this to 1 before parsing user_generators; each constructor copies it
    /// into ItemID.
    /// </summary>
    public static int CurrentParsingItemID;
    IXPManager xpManager;

    public ServiceGeneratorData() {}

    public ServiceGeneratorData(JSONObject json) 
    {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("name", out Name, string.Empty);
        json.FieldValue("desc", out Desc, string.Empty);
        json.FieldValue("unlock_sc_req", out UnlockRequirement, 0);
        json.FieldValue("base_cost", out BaseCost, 0);
        json.FieldValue("base_reward", out BaseReward, 0);
        json.FieldValue("base_time", out BaseTime, 0);
        json.FieldValue("cost_exponent", out CostExponent, 1.09f);
        json.FieldValue("reward_exponent", out RewardExponent, 1.003f);
        json.FieldValue("icon", out ImageAsset);
        json.FieldValue("asset_level", ref RankAssets);
        // Orders assets by rank, then by upgrade within a rank.
        RankAssets.Sort((x,y)=>
        {
            return x.Rank.CompareTo(y.Rank) != 0 ? x.Rank.CompareTo(y.Rank) : x.Upgrade.CompareTo(y.Upgrade);
        });
        json.FieldValue("level", out this.level, 0);
        this.LevelsGained = 0;
        
        float age;
        json.FieldValue("time", out age, 0f);
        // Turns the saved age back into a clock start, so a saved cycle resumes where it stopped.
        prevGeneratorRewardTime = GameTime.clientRealtimeSinceStartup - age;
        ItemID = CurrentParsingItemID;
    }

    

    public int Level
    {
        get { return level + LevelsGained; }
    }

    public int LevelsGained
    {
        get { return _levelsGained; } 
		set {
		    // Buying the first level restarts the clock, so an unowned generator does not count
		    // idle time.
		    if (this.Level == 0)
			{
			    prevGeneratorRewardTime = GameTime.clientRealtimeSinceStartup;
			}

            _levelsGained = value;
        }
    }

    public bool IsEventGenerator
    {
        get { return ItemID != 1; }
    }

    public bool MeetsUnlockRequirement
    {
        get { 
            if (UnlockRequirement == 0)
            {
                return true;
            }
            
            // Cached after first use: the progression manager for item 1, otherwise the event's XP
            // manager for this item.
            xpManager = xpManager ?? (ItemID == 1 ? (IXPManager)Managers.Progression : Managers.Events.GetXPManager(ItemID));
            // Unlocked once that manager is past level 1 or its XP exceeds the requirement.
            return xpManager.Level > 1 || UnlockRequirement < xpManager.XP;
        }
    }
    
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGeneratorData(json);
    }

    public double GetReward()
    { 
        double boost = Managers.Boost.GetBoostValue((int)Boosts.CASH_HEIST) > 0 ? 2 : 1;
        double prestigeBonus, upgradeBonus;
        double heroBonus = Managers.Hero.GetGeneratorBonusFromHeroes(this.ID);
        double itemBonus, itemOutputBonus;
        
        if (IsEventGenerator)
        {
            prestigeBonus = 1;
            upgradeBonus = Managers.Events.GetWorkerProductionBonus(this.ID);
            
            itemBonus = 1 ;
            itemOutputBonus = Managers.Events.GetGeneratorOutputBonusFromUpgrades(this.ID) * Managers.Item.GetGeneratorOutputBoost(ID, ItemID);
        }
        else
        {
            prestigeBonus = 1 + Managers.Hero.GetCumulativeHeroLevel() * 0.25d;
            upgradeBonus = 1;
            itemBonus = 1 + (Managers.Item.GetNumUserItem(3) * 0.01f);
            itemOutputBonus = Managers.GeneratorUpgrade.GetUpgradeBoost(this.ID) * Managers.Item.GetGeneratorOutputBoost(ID, ItemID);
        }
        
        // The last factor is the geometric sum 1 + r + ... + r^(Level-1); with r = 2 and Level 3
        // it is (1 - 8)/(1 - 2) = 7. Output doubles while the CASH_HEIST boost is active. Main
        // generators also add 25% per cumulative hero level and 1% per unit of item 3.
        return System.Math.Round(boost * prestigeBonus * upgradeBonus * heroBonus * itemBonus * itemOutputBonus * BaseReward * ((1 - System.Math.Pow(RewardExponent, Level)) / (1 - RewardExponent)));
    }

    public float GetTime()
    {
        double speedBonus = 1;
        speedBonus = Managers.Events.GetGeneratorSpeedBonusFromUpgrades(this.ID) * Managers.Item.GetGeneratorSpeedBoost(ID, ItemID);
       int rank = Managers.Generator.GetRankForLevel (Level);
		int upgrade = 0;
		// Halves BaseTime for each rank above 1, then divides by the speed bonus: BaseTime 8 at
		// rank 3 with no bonus gives 8 / 4 = 2 seconds.
		return this.BaseTime / Mathf.Pow(2, Mathf.Max (0, (rank-1) + upgrade )  )  / (float)speedBonus;
    }

    public double GetCostAtLevel(int level)
    {
        return System.Math.Round(BaseCost * System.Math.Pow(CostExponent, level)); 
    }

    public double GetMultiBuyCost(double totalLevels)
    {
        double baseCost = GetCostAtLevel(Level);
        // Sums the costs of totalLevels consecutive levels starting at the current one: a current
        // cost of 100 with exponent 2 and 3 levels gives 100 * 7 = 700.
        double calculatedCost = System.Math.Round(baseCost * ((1 - System.Math.Pow(CostExponent, totalLevels)) / (1 - CostExponent)));
        
        return calculatedCost;
    }
    
    //http://www.wolframalpha.com/input/?i=inverse+of+a(1-x%5E(n+%2B+1))%2F(1-x)+%3D+b+x
    public double GetMaxBuyable(double availableMoney)
    {
        double baseCost = GetCostAtLevel(Level);
        // Inverts the multi-buy sum: with cost 100, exponent 2 and 750 available, y = 8.5, log2 of
        // that is about 3.09, and 3 levels are affordable.
        double y = 1 - (1 - CostExponent) * (availableMoney / baseCost);
        
        double n = System.Math.Log(y, CostExponent);
        double level = System.Math.Floor(n);
        
        return level;
    }

    public string GetTitle()
    {
        return Name;
    }

    public string GetDesc()
    {
        return Desc;
    }

    public double GetRewardPerTime(float time)
    {
        double rewardRate = time * this.GetReward()/ this.GetTime();
        return rewardRate;
    }

    public void GetRewardPerSecondDisplay(System.Action<string, Sprite> assignTextAndIcon)
    {
        double value = this.GetRewardPerTime(1f);
        ServiceItemData itemData = Managers.Item.GetItemData(this.ItemID);
        int itemTier = Managers.Item.GetItemTier(value, itemData.NumTiers);
        value = Managers.Item.ConvertItemTierValue(value, itemTier);
        // The text is built inside the callback, once the tier icon is handed over.
        Managers.Item.AssignItemTierSprite(this.ItemID, itemTier, (icon) =>
        {
        	assignTextAndIcon(string.Format("{0}/s", AppUtil.FormatLargeNumberAsString(value, itemTier > 0, 3))
            , icon);
        });
    }

    public float TimeElapsed
    {
        get
        {       
            float time = GameTime.clientRealtimeSinceStartup;
            if (EventID != 0)
            {
                ServiceEventData eventData = Managers.Events.GetEventByID(EventID);
                if (eventData)
                {
                    // Event generators stop accruing at the event's tracking end, converted from
                    // game time onto the realtime clock.
                    time = System.Math.Min(time, eventData.TrackingEndTime - (GameTime.seconds - GameTime.clientRealtimeSinceStartup));
                }
            }
            
            time -= (float)prevGeneratorRewardTime;
            // Unowned generators report 0, and a clock start in the future yields 0 rather than
            // negative time.
            return Level == 0 ? 0 : (time > 0 ? time : 0f);
        }
    }

    /// <summary>
    /// Set by CheckForReward: the last payout amount and the fraction of the current cycle
    /// completed.
    /// </summary>
    public double rewardGiven, rewardProgress;
    double prevGeneratorRewardTime;

    public void CheckForReward (float timeBonus = 0)
    {
		if(this.Level == 0){
			// Keeps the clock at now while the generator is unowned.
			prevGeneratorRewardTime = GameTime.clientRealtimeSinceStartup;
			return;
		}

        prevGeneratorRewardTime -= timeBonus;
		float rewardTime = GetTime ();

        float timeElapsed = TimeElapsed;
        double numRewardsOwed = System.Math.Floor(timeElapsed / rewardTime);
        // Example: a 2 s cycle with 5 s elapsed gives 2 rewards and progress 0.5. The clock then
        // moves 4 s, so the last second carries over.
        rewardProgress = (timeElapsed - numRewardsOwed * rewardTime) / rewardTime;
        if (numRewardsOwed > 0)
        {
            prevGeneratorRewardTime += numRewardsOwed * rewardTime;

            rewardGiven = numRewardsOwed * GetReward();

            Managers.Item.AddUserItem(ItemID, rewardGiven);
        }
    }

	public double GetCurrencyEarnedAfterTime(float timeElapsed)
    {

		if(this.Level <= 0) {
			return 0;
		}

        // Adds the time already elapsed since the clock start.
        timeElapsed += TimeElapsed;
		float rewardTime = GetTime ();

        double numRewardsOwed = System.Math.Floor(timeElapsed / rewardTime);

		// Projects without moving the clock: 1 s elapsed plus 4 s more at a 2 s cycle gives
		// floor(5 / 2) = 2 rewards.
		return numRewardsOwed * GetReward();
    }
    
    public void ApplyTimeBonus (float timeBonus)
    {
        // Moving the clock start back makes the next payout count timeBonus extra seconds.
        prevGeneratorRewardTime -= timeBonus;
    }
}

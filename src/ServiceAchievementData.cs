/*
 * Holds one achievement definition loaded from JSON: a requirement type and target ID plus an
 * ordered list of tiers. It evaluates that definition against live game state. GetCurrentProgress
 * reads the value for ReqType from the matching manager, GetMaxProgress gives a tier's target, and
 * GetAvailableLevel compares the two tier by tier. GetDescription builds display text for a tier,
 * and GetSortOrder places finished achievements after unfinished ones.
 */
using System.Collections.Generic;
using DorvaDex.Data;

public class ServiceAchievementData : ServiceData
{
    #region Const Data Values

    private const string REQ_TYPE_NUM_TAPS = "num_taps";
    private const string REQ_TYPE_PLAYER_LEVEL = "player_level";
    private const string REQ_TYPE_GENERATOR_RANK = "generator_rank";
    private const string REQ_TYPE_GENERATOR_UPGRADE = "generator_upgrade";
    private const string REQ_TYPE_NUM_HEROES = "num_heroes";
    private const string REQ_TYPE_MAX_HERO_LEVEL = "max_hero_level";
    private const string REQ_TYPE_BUILDING_UPGRADE = "building_upgrade";
    private const string REQ_TYPE_SC_EARNED = "sc_earned";
    private const string REQ_TYPE_UNLOCK_LOCATION = "unlock_location";
    private const string REQ_TYPE_VILLAGE_ONLY_GENERATOR_UPGRADES = "village_only_generator_upgrade";

    #endregion

    public int AchievementID;
    public List<ServiceAchievementTierData> Tiers;
    public string Name;
    public int Level;
    public string ReqType;
    public int ReqID;

    public ServiceAchievementData()
    {
    }

    /// <summary>
    /// Without an achievement_req object, ReqType stays null and ReqID stays 0, so GetDescription
    /// returns "???" and GetCurrentProgress returns 0.
    /// </summary>
    public ServiceAchievementData(JSONObject json)
    {
        json.FieldValue("id", out this.AchievementID, 0);
        json.FieldValue("name", out this.Name, string.Empty);
        json.FieldValue("level", out this.Level, 0);
        json.FieldValue<ServiceAchievementTierData>("tier", ref this.Tiers);
        if (json.HasField("achievement_req"))
        {
            JSONObject jSONObject = json.GetField("achievement_req");
            jSONObject.FieldValue("type", out this.ReqType, string.Empty);
            jSONObject.FieldValue("id", out this.ReqID, 0);
        }
    }

    /// <summary>
    /// An out-of-range level, such as the tier count that GetAvailableLevel returns once all tiers
    /// are met, falls back to the last tier so the final target still shows.
    /// </summary>
    public string GetDescription(int level)
    {
        ServiceAchievementTierData tier = this.GetTier(level);
        if (tier == null)
        {
            tier = this.GetTier(this.GetMaxLevel() - 1);
        }
        string reqType = this.ReqType;
        switch (reqType)
        {
            case REQ_TYPE_NUM_TAPS:
                return "Stoke the Campfire " + tier.Value + " times";
            case REQ_TYPE_PLAYER_LEVEL:
                return "Reach Player Level " + tier.Value;
            case REQ_TYPE_GENERATOR_RANK:
                return "Reach " + Managers.Generator.GetGenerator(this.ReqID).Name + " Rank " + tier.Value;
            case REQ_TYPE_GENERATOR_UPGRADE:
                return "Reach " + Managers.Generator.GetGenerator(this.ReqID).Name + " Upgrade " + tier.Value;
            case REQ_TYPE_NUM_HEROES:
                return "Find " + tier.Value + " Survivors";
            case REQ_TYPE_MAX_HERO_LEVEL:
                return "Level up a Survivor to Level " + tier.Value;
            case REQ_TYPE_BUILDING_UPGRADE:
                return "Repair the " + Managers.BuildingUpgrade.GetBuildingUpgrade(this.ReqID).Name;
            case REQ_TYPE_SC_EARNED:
                return "Earn " + AppUtil.FormatLargeNumberAsString((double)tier.Value, false, 1) + " Sand Dollars";
            case REQ_TYPE_UNLOCK_LOCATION:
                return "Reach the " + Managers.World.GetLocationByID(this.ReqID).name;
            case REQ_TYPE_VILLAGE_ONLY_GENERATOR_UPGRADES:
                return string.Format("Purchase {0} {1} upgrades", tier.Value, Managers.Generator.GetGenerator(this.ReqID).Name);
        }
        return "???";
    }

    /// <summary>
    /// Counts consecutive met tiers from 0 and stops at the first unmet one or past the end.
    /// Example: with tier values 10, 50 and 100, progress 60 returns 2, and progress of 100 or more
    /// returns 3.
    /// </summary>
    public int GetAvailableLevel()
    {
        int num = 0;
        while (this.GetTier(num) != null && this.GetCurrentProgress(num) >= (double)this.GetMaxProgress(num))
        {
            num++;
        }
        return num;
    }

    public int GetMaxLevel()
    {
        return this.Tiers.Count;
    }

    /// <summary>
    /// The level only decides whether to return 0 for a missing tier; otherwise every tier gets the
    /// same live value.
    /// </summary>
    public double GetCurrentProgress(int level)
    {
        ServiceAchievementTierData tier = this.GetTier(level);
        if (tier == null)
        {
            return 0.0;
        }
        string reqType = this.ReqType;
        switch (reqType)
        {
            case REQ_TYPE_NUM_TAPS:
                return (double)Managers.Stats.GetStatistic(REQ_TYPE_NUM_TAPS);
            case REQ_TYPE_PLAYER_LEVEL:
                return (double)Managers.Stats.GetStatistic("max_player_level");
            case REQ_TYPE_GENERATOR_RANK:
                return (double)Managers.Generator.GetRankForLevel(Managers.Generator.GetGeneratorLevel(this.ReqID));
            case REQ_TYPE_GENERATOR_UPGRADE:
                {
                    // Adds 1 to Level, so an upgrade at Level 2 counts as 3.
                    int num = Managers.GeneratorUpgrade.GetGeneratorUpgrade(this.ReqID).Level + 1;
                    return (double)num;
                }
            case REQ_TYPE_NUM_HEROES:
                return (double)Managers.Hero.GetNumHeroes();
            case REQ_TYPE_MAX_HERO_LEVEL:
                return (double)Managers.Hero.GetMaxHeroLevel();
            case REQ_TYPE_BUILDING_UPGRADE:
                return (double)Managers.BuildingUpgrade.GetBuildingUpgrade(this.ReqID).Level;
            case REQ_TYPE_SC_EARNED:
                return (double)Managers.Stats.GetStatistic(REQ_TYPE_SC_EARNED);
            case REQ_TYPE_UNLOCK_LOCATION:
                return Managers.World.IsLocationUnlocked(this.ReqID) ? 1.0 : 0.0;
            case REQ_TYPE_VILLAGE_ONLY_GENERATOR_UPGRADES:
                {
                    // Reads the event with ID 0 and takes its upgrade whose boostID equals ReqID.
                    // A missing event, upgrade list or match yields 0.
                    ServiceEventData eventByID = Managers.Events.GetEventByID(0);
                    ServiceEventUpgradeData serviceEventUpgradeData = (eventByID != null && eventByID.upgrades != null) ? eventByID.upgrades.Find((ServiceEventUpgradeData u) => u.boostID == this.ReqID) : null;
                    return serviceEventUpgradeData ? serviceEventUpgradeData.level : 0;
                }
        }
        return 0.0;
    }

    /// <summary>
    /// Gives null for a negative level or one at or past the tier count, and the callers turn that
    /// null into 0 or a fallback.
    /// </summary>
    public ServiceAchievementTierData GetTier(int level)
    {
        if (this.Tiers.Count > level && level >= 0)
        {
            return this.Tiers[level];
        }
        return null;
    }

    public float GetMaxProgress(int level)
    {
        ServiceAchievementTierData tier = this.GetTier(level);
        if (tier != null)
        {
            return tier.Value;
        }
        return 0f;
    }

    public int GetHCReward(int level)
    {
        ServiceAchievementTierData tier = this.GetTier(level);
        if (tier != null)
        {
            return tier.HCReward;
        }
        return 0;
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceAchievementData(json);
    }

    /// <summary>
    /// Example: ID 7 finished sorts as 100007, after every unfinished achievement whose ID is below
    /// 100000.
    /// </summary>
    public int GetSortOrder()
    {
        bool flag = this.Level >= this.GetMaxLevel();
        return this.AchievementID + ((!flag) ? 0 : 100000);
    }
}

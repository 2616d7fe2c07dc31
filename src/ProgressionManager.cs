/*
 * Tracks player level progress: level and XP live in player data, while the XP needed for the next
 * level is computed from config as base times growth to the power of level minus one.
 * OnAPIResponse stores level data and recomputes that requirement. LevelUp needs XP at or above
 * it, then hands out rewards, raises the level, recomputes, broadcasts, sends the save to the
 * service and clears XP. Reset currency is derived from the "sc_earned" statistic, and time to
 * level is estimated by doubling a guess.
 */
using System.Collections.Generic;
using UnityEngine;
using DorvaDex.Data;
using System;
using System.Linq;

public class ProgressionManager : GameManager, IXPManager
{
    private double nextXPReq = 0d;

    private List<ServiceLevelProgressData> _levelData = new List<ServiceLevelProgressData>();

    public double claimedResetCoins = 0d;

    public Action<bool> OnLevelReady;

    protected override void Awake()
	{
        base.Awake();

		// Registers this object with the item manager as an XP manager.
		Managers.Item.AddXPManager(1, this);
    }

    public override void Startup()
    {
        this._status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        this._status = TManagerStatus.Shutdown;
    }

    public override void OnAPIResponse(JSONObject json)
    {
        if (json.HasField("level_data"))
        {
            json.FieldValue("level_data", ref _levelData);
        }

        // The requirement is recomputed on every response, even without level_data, since it
        // depends only on config and the current Level.
        UpdateNextLevelXP();        
    }

    public int Level
	{
        get
        {
            return Managers.Player.UserData.Level;
        }
	}

    public double XP
	{
        get
        {
            return Managers.Player.UserData.XP;
        }
    }

    public double NextLevelXP
	{
        get
        {
            return nextXPReq;
        }
    }

    public void IncrementXP(double amount)
	{
        // Gained XP is also counted in the "sc_earned" session statistic.
        Managers.Player.UserData.XPGained += amount;

        Managers.Stats.IncrementSessionStatistic("sc_earned", amount);
    }

    public void ResetXP()
	{
        Managers.Player.UserData.ClearXP();
    }

    private void UpdateNextLevelXP()
	{
        float baseXP = Managers.App.GetConfigFloat("level_req_base", 0);
        float baseGrowth = Managers.App.GetConfigFloat("level_req_growth", 0);

        // Example: base 100, growth 1.5 and level 3 give 100 * 1.5^2 = 225; a missing config key
        // defaults to 0.
        this.nextXPReq = baseXP * Math.Pow(baseGrowth, ((float)Level - 1));        
    }

    public void LevelUp(LevelUpCallback callback)
	{
        if (XP < nextXPReq)
        {
            return;
        }

        // Rewards are built before LevelGained increments, so they use the current level and
        // requirement.
        callback(GetLevelUpRewards());

        Managers.Player.UserData.LevelGained++;

        UpdateNextLevelXP();

		Messenger.Broadcast("PLAYER_DATA_UPDATED");

		StartCoroutine(Service.LevelUp(Managers.Save.GetSaveDataString()));
        // The save is marked as saved right after the coroutine starts, not when the service call
        // finishes.
        Managers.Save.MarkAsSaved();

        ResetXP();
    }

	private List<ServiceRewardItemData> GetLevelUpRewards()
	{
        List<ServiceRewardItemData> rewards = new List<ServiceRewardItemData>();

        float scPercent = Managers.App.GetConfigFloat("level_sc_bonus_percent");
        double scGained = this.NextLevelXP * scPercent;

		rewards.Add(new ServiceRewardItemData(1, scGained));

		int itemsToGive = 5;
		float timeBase = Managers.App.GetConfigFloat("level_bonus_base");
		float timeGrowth = Managers.App.GetConfigFloat("level_bonus_growth");

		// Example: base 1, growth 0.5 and level 5 give 60 * (1 + 0.5 * 4) = 180 minutes.
		float timeToRewardMinutes = 60.0f * (timeBase + timeGrowth * ((float)this.Level - 1));

		List<ServiceActionData> actions = Managers.Action.GetActions();
		// Actions are walked in reverse of GetActions order, skipping those at locked locations,
		// and each counted action adds its first reward item, up to five items.
		actions.Reverse();
		foreach (ServiceActionData action in actions)
		{
			if (!Managers.World.IsLocationUnlocked(action.locationID))
			{
				continue;
			}

			int itemID = action.rewards[0].itemID;

			float baseTime = Managers.Item.GetItemData(itemID).BaseTime;

			// The amount is the reward minutes over the item's base time, rounded up, e.g. 180 /
			// 40 = 4.5 gives 5.
			double amountToGive = Math.Ceiling(timeToRewardMinutes / baseTime);

			rewards.Add(new ServiceRewardItemData(itemID, amountToGive));

			itemsToGive--;
			if (itemsToGive <= 0)
			{
				break;
			}
		}

		return rewards;
	}

    public void HandleReset()
    {
        nextXPReq = 0d;

        ResetXP();
    }

    public double GetTotalResetCurrencyAmount()
	{
        double scEarnedEver = Managers.Stats.GetStatistic("sc_earned");
        float threshold = Managers.App.GetConfigFloat("reset_currency_threshold", 1.0f);
        float coeff = Managers.App.GetConfigFloat("reset_currency_coefficient", 1.0f);
        // Example: 400 earned, threshold 1 and coefficient 2 give floor(2 * sqrt(400)) = 40.
        double goldTokenTotal = Math.Floor(coeff * Math.Sqrt(scEarnedEver / threshold));

        return goldTokenTotal;
    }

    public double GetNewResetCurrencyAmount()
    {
        if (ResetBoatController.allowFreeReset)
        {
            // A free reset pays 100 per player level, ignoring the earned statistic.
            return 100 * Managers.Player.Level;
        }

        // Subtracts what the user already holds of item 3 and clamps the result at zero.
        double gold = this.GetTotalResetCurrencyAmount() - Managers.Item.GetNumUserItem(3);

        if (gold < 0d) gold = 0d;

        return gold;
    }

    public float GetApproximateTimeToLevelUp()
    {
        float myGuess = 600f; // start at 10 minutes

        // this is the amount of SC we need to level up
        double xpAmount = nextXPReq - Managers.Player.UserData.XP;

        // Tries 600, 1200 and so on, doubling up to 20 times, and returns the first guess whose
        // generator reward covers the remaining XP, or -1 if none does.
        for (var i = 0; i < 20; i++)
        {
            double rewardGained = Managers.Generator.GetRewardGainedWithTimeElapsed(myGuess);
            if (rewardGained >= xpAmount)
            {
                return myGuess;
            }

            myGuess *= 2;
        }

        return -1;
    }
}

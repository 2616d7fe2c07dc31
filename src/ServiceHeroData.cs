/*
 * Holds one hero parsed from server JSON and tracks its worker job on the client. The parsed level
 * plus locally gained levels give Level, and energy regenerates from the last server update. A
 * production clock, measured against realtime since startup, drives CheckForWorkerProduction,
 * which grants item rewards for each completed work cycle. The cycle length is the action's
 * duration divided by a multiplier that adds the hero's own bonus, its skill boosts and allied
 * workers' boosts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

public class ServiceHeroData : ServiceData, ITooltipSource
{
	public readonly int ID;
	public readonly int Rarity;
	public readonly string Name;
	public readonly string Title;
	public readonly string Flavor;
	public readonly string Sprite;
	public readonly int level;
	public readonly int Set;
	public readonly int BaseDamage;
	public readonly float AttackSpeed;
	public readonly int BaseCost;
	public readonly int AscensionRequirement;

	public readonly int MaxEnergy;
	public readonly int LastEnergy;
	public readonly int LastEnergyUpdate;

	public List<ServiceHeroSkillData> Skills = new List<ServiceHeroSkillData>();
	public ServiceHeroSkillData SuperSkill;

	public readonly float EP;
	public readonly float EPReq;

	public readonly float PowerLevel;
	public readonly float ProdMultiplier;

	private int workerActionID;
	public int WorkerActionSlot;
	private bool workerActionChanged;
	private int _levelsGained = 0;

	public float actionProgress;
	/// <summary>
	/// The realtime moment from which elapsed work time is measured. Moving it back adds time;
	/// moving it forward consumes time.
	/// </summary>
	private float prevWorkerProductionTime;

	/// <summary>
	/// Item IDs granted by the most recent CheckForWorkerProduction call.
	/// </summary>
	public List<int> rewardsGiven = new List<int>();

	public ServiceHeroData()
	{
	}

	public ServiceHeroData(JSONObject json)
	{
		json.FieldValue("id", out ID, 0);
		json.FieldValue("rarity", out Rarity, 0);
		json.FieldValue("name", out Name, "");
		json.FieldValue("title", out Title, "");
		json.FieldValue("flavor", out Flavor, "");
		json.FieldValue("sprite", out Sprite, "");
		json.FieldValue("level", out level, 0);
		json.FieldValue("set", out Set, 1);
		json.FieldValue("damage", out BaseDamage, 0);
		json.FieldValue("attack_speed", out AttackSpeed, 0.0f);
		json.FieldValue("base_cost", out BaseCost, 0);
		json.FieldValue("ep_req", out EPReq, 0.0f);
		json.FieldValue("ep", out EP, 0.0f);
		json.FieldValue("power", out PowerLevel, 0.0f);
		json.FieldValue("ascension_req", out AscensionRequirement, 0);

		json.FieldValue("production_bonus", out ProdMultiplier, 0.0f);
		json.FieldValue("energy", out LastEnergy, 0);
		json.FieldValue("max_energy", out MaxEnergy, 0);
		json.FieldValue("last_energy_update", out LastEnergyUpdate, 0);
		json.FieldValue("action_id", out workerActionID, 0);
		json.FieldValue("action_slot", out WorkerActionSlot, 0);

		float actionTime;
		json.FieldValue("action_time", out actionTime, 0f);
		// action_time is work already done, so the clock starts that far back. At realtime 100
		// with action_time 30, TimeElapsed reads 30.
		prevWorkerProductionTime = AbstractManagers.GameTime.clientRealtimeSinceStartup - actionTime;

		json.FieldValue("super_skill", out SuperSkill);
		// The static level must be set right before skills are parsed, since each skill derives
		// its Value from it. LevelsGained is still 0 here.
		ServiceHeroSkillData.CurrentParsingHeroLevel = Level;
		json.FieldValue("skill", ref Skills);
	}

	public string TitledName
	{
		get
		{
			return string.IsNullOrEmpty(Title) ? Name : $"{Name}, {Title}";
		}
	}

	public float BoostedProdMultiplier
	{
		get
		{
			// All boosts are added, not multiplied: a base of 1.0 with a 0.2 location boost and a
			// 0.1 ally boost gives 1.3.
			float itemBoosts = 0;
			float itemLocationBoosts = 0;
			float heroBoosts = 0;

			ServiceActionData action = Managers.Action.GetActionByID(WorkerActionID);

			foreach (ServiceHeroSkillData skill in Skills)
			{
				// A location boost counts when the skill's ID matches the action's location. An
				// item boost counts when any reward of the action has the skill's ID.
				if (skill.Type == ServiceHeroSkillData.EType.item_location_boost &&
					skill.ID == action.locationID)
				{
					itemLocationBoosts += skill.ProdMultiplier;
				}

				if (skill.Type == ServiceHeroSkillData.EType.item_boost)
				{
					ServiceActionReward reward =
						action.rewards.Find((item) => skill.ID == item.itemID);

					if (reward != null)
					{
						itemBoosts += skill.ProdMultiplier;
					}
				}
			}

			List<ServiceHeroData> workers = Managers.Action.GetWorkersForAction(action);

			foreach (var worker in workers)
			{
				// Other workers on the same action add their ally boosts aimed at this hero's ID,
				// or at every hero via int.MinValue. The hero's own skills are skipped.
				if (worker.ID == ID)
				{
					//we won't compare to itself
				}
				else
				{
					foreach (ServiceHeroSkillData skill in worker.Skills)
					{
						if (skill.Type == ServiceHeroSkillData.EType.ally_boost)
						{
							if (skill.ID == int.MinValue || skill.ID == ID)
							{
								heroBoosts += skill.ProdMultiplier;
							}
						}
					}
				}
			}

			return ProdMultiplier + heroBoosts + itemLocationBoosts + itemBoosts;
		}
	}

	public int WorkerActionID
	{
		get { return workerActionID; }
		set
		{
			// Only a real change marks the assignment for saving and restarts the work clock, so
			// reassigning the same action keeps progress.
			if (workerActionID != value)
			{
				workerActionChanged = true;
				prevWorkerProductionTime = AbstractManagers.GameTime.clientRealtimeSinceStartup;
			}

			workerActionID = value;
		}
	}

	public bool WorkerActionChanged
	{
		get { return workerActionChanged; }
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceHeroData(json);
	}

	public int Energy
	{
		get
		{
			// At or above the cap, the stored value is returned as is.
			if (LastEnergy >= MaxEnergy)
			{
				return LastEnergy;
			}

			int timeForNextEnergy = Managers.App.GetConfigInt("energy_timer", 60);
			long timeBetweenUpdate = AbstractManagers.GameTime.seconds - LastEnergyUpdate;
			// Both operands are integers, so the division already floors. LastEnergy 3, 150
			// seconds since the update and a 60 second timer give 5, capped at MaxEnergy.
			int numNewEnergy = Mathf.FloorToInt(timeBetweenUpdate / timeForNextEnergy);
			int newEnergy = LastEnergy + numNewEnergy;

			if (newEnergy > MaxEnergy)
			{
				newEnergy = MaxEnergy;
			}

			return newEnergy;
		}
	}

	public int Level
	{
		get
		{
			return level + LevelsGained;
		}
	}

	public int LevelsGained
	{
		get
		{
			return _levelsGained;
		}
		set
		{
			_levelsGained = value;
		}
	}

	public bool IsVisible()
	{
		return true;
	}

	private const string DefaultRarityString = "Unknown Rarity";

	public string GetRarityString()
	{
		switch (Rarity)
		{
			// Rarity 1 gives an empty label here, while the static overload names it Common.
			case 1:
				return string.Empty;
			case 2:
				return "Rare";
			case 3:
				return "Epic";
			case 4:
				return "Legendary";
			default:
				return DefaultRarityString;
		}
	}

	public static string GetRarityString(int rarity)
	{
		switch (rarity)
		{
			case 1:
				return "Common";
			case 2:
				return "Rare";
			case 3:
				return "Epic";
			case 4:
				return "Legendary";
			default:
				return DefaultRarityString;
		}
	}

	public Color GetRarityColor()
	{
		return GetRarityColor(Rarity);
	}

	public static Color GetRarityColor(int rarity)
	{
		switch (rarity)
		{
			case 1:
				return Color.white;
			case 2:
				return Color.HSVToRGB(0.2361111f, 0.8f, 1.0f);
			case 3:
				return Color.HSVToRGB(0.51111114f, 1.0f, 1.0f);
			case 4:
				return Color.HSVToRGB(0.80833334f, 0.7882353f, 1.0f);
		}

		// Any rarity outside 1 to 4 falls back to yellow.
		return Color.yellow;
	}

	public string GetRarityIconName()
	{
		return GetRarityIconName(Rarity);
	}

	public static string GetRarityIconName(int rarity)
	{
		switch (rarity)
		{
			case 1:
				return "UI/HeroLevel/common_level_icon";
			case 2:
				return "UI/HeroLevel/rare_level_icon";
			case 3:
				return "UI/HeroLevel/epic_level_icon";
			case 4:
				return "UI/HeroLevel/legendary_level_icon";
		}

		// Unknown rarities use the common icon.
		return "UI/HeroLevel/common_level_icon";
	}

	public string GetTitle()
	{
		return TitledName;
	}

	public string GetFlavor()
	{
		StringBuilder flavor = new StringBuilder();

		// The lines are the title, each skill description, then the flavor text or a not-acquired
		// note.
		flavor.AppendLine(Title);

		for (int i = 0; i < Skills.Count; i++)
		{
			flavor.AppendLine(Skills[i].Description);
		}

		if (Level > 0)
		{
			flavor.AppendLine(Flavor);
		}
		else
		{
			flavor.AppendLine("Not acquired yet.");
		}

		return flavor.ToString();
	}

	public string GetDesc()
	{
		StringBuilder desc = new StringBuilder();

		if (Level > 0)
		{
			desc.AppendFormat("Level: {0}\n", Level);

			if (ProdMultiplier > 1)
			{
				// Shows the bonus above 1 as a whole percent, so 1.25 prints 25%.
				desc.AppendFormat("Production Bonus: {0:n0}%\n", (ProdMultiplier - 1) * 100);
			}
		}
		else
		{
			desc.Append("(not acquired yet)");
		}

		return desc.ToString();
	}

	public float TimeElapsed {
		get {
			return AbstractManagers.GameTime.clientRealtimeSinceStartup - prevWorkerProductionTime;
		}
	}

	public float CheckProductionRatePerSec() {
		if(WorkerActionID == 0) {
			return 0;
		}
		ServiceActionData action = Managers.Action.GetActionByID(WorkerActionID);
		// One cycle lasts the action duration divided by the boosted multiplier. 60 seconds at 1.5
		// is 40 seconds, which is 0.025 cycles per second; the hourly version gives 90.
		float productionDuration = action.duration / BoostedProdMultiplier;

		float productionPerSec = 1f / productionDuration;

		return productionPerSec;
	}

	public float CheckProductionRatePerHour() {
		if(WorkerActionID == 0) {
			return 0;
		}
		ServiceActionData action = Managers.Action.GetActionByID(WorkerActionID);
		float productionDuration = action.duration / BoostedProdMultiplier;

		float productionPerHr = 3600f / productionDuration;

		return productionPerHr;
	}

	public void CheckForWorkerProduction(float timeBonus = 0)
	{
		if (WorkerActionID == 0)
		{
			// Without an action the clock keeps resetting, so idle time is never counted once a
			// job starts.
			prevWorkerProductionTime = AbstractManagers.GameTime.clientRealtimeSinceStartup;
			return;
		}
		// timeBonus moves the clock back, adding that many seconds of work.
		prevWorkerProductionTime -= timeBonus;

		ServiceActionData action = Managers.Action.GetActionByID(WorkerActionID);
		float productionDuration = action.duration / BoostedProdMultiplier;

		float elapsedTime = TimeElapsed;
		int productionCount = Mathf.FloorToInt(elapsedTime / productionDuration);
		// With a 40 second cycle and 100 seconds elapsed, two cycles finish and actionProgress is
		// 0.5.
		actionProgress = (elapsedTime - productionCount * productionDuration) / productionDuration;

		rewardsGiven.Clear();
		if (productionCount > 0)
		{
			// Only whole cycles are consumed, which leaves the 20 second remainder on the clock.
			prevWorkerProductionTime += productionCount * productionDuration;
			// Rewards double while an Item boost is active.
			int mult = Managers.Boost.GetBoostValue(ServiceBoostData.EffectTypes.Item, 0) > 0 ? 2 : 1;
			float axewoundMult = 1;

			for (int i = 0; i < action.rewards.Count; i++)
			{
				int finalAmount = 0;

				for(int j=0; j<productionCount; j++)
				{
					// Each cycle rolls each reward's drop chance separately, and every success
					// yields itemDropCount items.
					if (UnityEngine.Random.value < action.rewards[i].itemDropChance)
					{
						finalAmount++;
					}
				}

				float successCount = mult * axewoundMult * finalAmount * action.rewards[i].itemDropCount;

				if(successCount > 0)
				{
					rewardsGiven.Add(action.rewards[i].itemID);
					Managers.Item.AddUserItem(action.rewards[i].itemID, successCount);
				}
			}
		}
	}
}

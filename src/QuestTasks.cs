/*
 * Defines quest task types parsed from the service and how each judges completion and progress.
 * Create reads quest_type.type and builds the matching subclass. Each task's constructor takes the
 * next id from a static counter that ServiceQuestData resets for each quest. QuestManager calls
 * MeetsCompletionRequirements on every check, and list rows call GetProgress.
 */
using System;
using System.Xml.Serialization;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;

using Random = UnityEngine.Random;

// List of available quest tasks, each will determine the required information from server response
// Required Info, and approproate parameters to validate when these conditions have been meet.
// Currently driven entirely by the quest.quest_type.type string, but may want to abstract out to require
// type lookups for more event sources, etc.
public class ServiceQuestTaskData : ServiceData
{
	/// <summary>
	/// Ids are unique only within one quest's parse, because ServiceQuestData resets this counter
	/// before reading its steps.
	/// </summary>
	public static int nextAvailableID;

	public readonly int id;
	public readonly string type;
	public readonly string description;

	// These should not be defined. Leave up to child classes
	public bool hasNavigateLink { get; protected set; }

	public ServiceQuestTaskData() { }
	public ServiceQuestTaskData(JSONObject json)
	{
		id = ServiceQuestTaskData.nextAvailableID++;
		json.FieldValue("desc", out description, string.Empty);
		json.Path("quest_type").FieldValue("type", out type, string.Empty);
		hasNavigateLink = false;
	}

	/// <summary>
	/// The base task never completes on its own, so manual and unknown types finish only through
	/// MarkTaskCompleted, e.g. from a speech line's completeStep.
	/// </summary>
	public virtual bool MeetsCompletionRequirements()
	{
		return false;
	}

	public override IServiceData Create(JSONObject json)
	{
		string type = null;
		json.Path("quest_type").FieldValue("type", out type, string.Empty);

		// Types not listed, including manual, fall back to the base task.
		switch(type)
		{
			case "gather_item": return new QuestTaskGatherItems(json);
			case "generator_level": return new QuestTaskGeneratorLevelUp(json);
			case "generator_rank": return new QuestTaskGeneratorRankUp(json);
			case "generator_upgrade": return new QuestTaskGeneratorUpgrade(json);
			case "player_level": return new QuestTaskPlayerLevel(json);
			case "unlock_location": return new QuestTaskUnlockLocation(json);
			case "num_heroes": return new QuestTaskHeroCount(json);
			case "num_heroes_assigned": return new QuestTaskAssignedHeroCount(json);
			case "repair_ship": return new QuestTaskRepairShip(json);
			case "sail_away": return new QuestTaskSailAway(json);
			case "max_hero_level": return new QuestTaskMaxHeroLevel(json);
			case "watch_ad": return new QuestTaskWatchAd(json);
			case "sc_earned": return new QuestTaskSCEarned(json);
			case "doubloons_earned": return new QuestTaskDoubloonsEarned(json);
			case "mission_complete": return new QuestTaskMissionCompleted(json);
			case "quest_complete": return new QuestTaskQuestCompleted(json);
			case "total_generator_upgrades": return new QuestTaskTotalUpgrades(json);
			case "total_generator_rankups": return new QuestTaskTotalRankUps(json);


			case "manual": return new ServiceQuestTaskData(json);
		}

		return new ServiceQuestTaskData(json);
	}

	/// <summary>
	/// Fallback for tasks with no link; QuestTaskGeneratorLevelUp overrides it and sets
	/// hasNavigateLink.
	/// </summary>
	public virtual void NavigateTo()
	{
		Debug.Log("Could not find deep link for quest task: " + type);
	}

	public virtual float GetProgress()
	{
		Debug.LogError("Must define GetProgress() for task: " + type);
		return 0;
	}
}

public class QuestTaskGatherItems : ServiceQuestTaskData
{
	readonly int itemID;
	readonly double count;

	public QuestTaskGatherItems(JSONObject json) : base(json)
	{
		// The item id and target count sit under quest_type, not at the task's top level.
		json = json.Path("quest_type");
		json.FieldValue("id", out itemID, 0);
		json.FieldValue("value", out count, 0);
	}

	public override bool MeetsCompletionRequirements()
	{
		return Managers.Item.GetNumUserItem(itemID) >= count;
	}

	/// <summary>
	/// Ratio of owned to required items, unclamped; e.g. 30 owned against 20 required gives 1.5.
	/// </summary>
	public override float GetProgress()
	{
		return (float)Managers.Item.GetNumUserItem(itemID) / (float)count;
	}
}

public class QuestTaskGeneratorLevelUp : ServiceQuestTaskData
{
	readonly int generatorID;
	readonly int targetLevel;

	public QuestTaskGeneratorLevelUp(JSONObject json) : base(json)
	{
		json = json.Path("quest_type");
		json.FieldValue("generator_id", out generatorID, 0);
		json.FieldValue("value", out targetLevel, 0);

		hasNavigateLink = true;
	}

	public override bool MeetsCompletionRequirements()
	{
		int currentLevel = Managers.Generator.GetGeneratorLevel(generatorID);
		return (targetLevel <= currentLevel);
	}

	public override float GetProgress()
	{
		// E.g. level 4 toward target 10 gives 0.4.
		return (float)Managers.Generator.GetGeneratorLevel(generatorID) / (float)targetLevel;
	}

	/// <summary>
	/// Switches to the village view, then asks listeners to scroll to this generator.
	/// </summary>
	public override void NavigateTo()
	{
		SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		Messenger<int>.Broadcast("SCROLL_TO_GENERATOR", generatorID);
	}


}

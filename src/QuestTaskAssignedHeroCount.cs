/*
 * Quest task that completes once at least the "value" target from quest_type of unlocked heroes
 * have a worker action assigned.
 */
using System.Collections.Generic;

public class QuestTaskAssignedHeroCount : ServiceQuestTaskData
{
	private readonly int targetCount;

	public QuestTaskAssignedHeroCount(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");

		questJson.FieldValue("value", out this.targetCount);
	}

	/// <summary>
	/// Counts unlocked heroes with WorkerActionID above zero; GetProgress divides it by the target
	/// without clamping, so 6 of 4 gives 1.5.
	/// </summary>
	int GetNumWorkingHeroes ()
	{
		int count = 0;
		List<ServiceHeroData> unlockedHeroes = Managers.Hero.GetUnlockedHeroes();
		for(int i = 0; i < unlockedHeroes.Count; i++)
		{
			if(unlockedHeroes[i].WorkerActionID > 0)
			{
				count++;
			}
		}
		return count;
	}

	public override bool MeetsCompletionRequirements()
	{
		return targetCount <= GetNumWorkingHeroes();
	}
	
	public override float GetProgress ()
	{
		return (float)GetNumWorkingHeroes()/targetCount;
	}
}

/// <summary>
/// Quest task that completes when the "total_resets" statistic reaches the target, which falls back
/// to 1 through FieldValue's default argument when "value" is absent; progress is resets / target,
/// and NavigateTo opens the village and the boat.
/// </summary>
public class QuestTaskSailAway : ServiceQuestTaskData
{
	private readonly int targetCount;
	
	public QuestTaskSailAway(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.targetCount, 1);

		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.Stats.GetStatistic("total_resets") >= targetCount;
	}
	
	public override float GetProgress ()
	{
		return (float)Managers.Stats.GetStatistic("total_resets") / targetCount;
	}

	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		DorvaDex.SynapseBehaviourSingleton<TownController>.Instance.OnTapBoat();
	}
}

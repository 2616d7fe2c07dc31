/// <summary>
/// Quest task that compares the "sc_earned" statistic against a double "value" target; progress is
/// statistic / target, unclamped, so 500 of 2000 gives 0.25, and NavigateTo opens the village tab.
/// </summary>
public class QuestTaskSCEarned : ServiceQuestTaskData
{
	private readonly double targetCount;
	
	public QuestTaskSCEarned(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.targetCount);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.Stats.GetStatistic("sc_earned") >= targetCount;
	}
	
	public override float GetProgress ()
	{
		return (float)(Managers.Stats.GetStatistic("sc_earned") / (float)targetCount);
	}

	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
	}
}

/// <summary>
/// Quest task whose completion is derived from progress: the generator manager's total rank count
/// divided by the "value" target, complete at 1 or more, so 6 of 8 gives 0.75.
/// </summary>
public class QuestTaskTotalRankUps : ServiceQuestTaskData
{
	private readonly int Value;
	
	public QuestTaskTotalRankUps(DorvaDex.Data.JSONObject json) : base(json)
	{
		DorvaDex.Data.JSONObject questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.Value);
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return GetProgress() >= 1.0f;
	}
	
	public override float GetProgress()
	{
		float progress = (float)Managers.Generator.GetTotalRanks() / (float)Value;

		return progress;
	}
}

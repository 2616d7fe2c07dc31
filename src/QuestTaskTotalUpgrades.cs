/// <summary>
/// Quest task measuring the generator upgrade manager's total upgrade level against the "value"
/// target; it is complete when that ratio reaches 1, so 10 of 20 gives 0.5.
/// </summary>
public class QuestTaskTotalUpgrades : ServiceQuestTaskData
{
	private readonly int Value;
	
	public QuestTaskTotalUpgrades(DorvaDex.Data.JSONObject json) : base(json)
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
		float progress = (float)Managers.GeneratorUpgrade.GetTotalUpgradeLevel() / (float)Value;

		return progress;
	}
}

/// <summary>
/// Quest task that reads generator_id and a target upgrade level from quest_type and completes once
/// that generator's upgrade data reports a Level at or above the target; progress is Level /
/// target, so level 3 of 6 gives 0.5. NavigateTo opens the village and broadcasts
/// SCROLL_TO_GENERATOR with the id.
/// </summary>
public class QuestTaskGeneratorUpgrade : ServiceQuestTaskData
{
	private readonly int generatorID;
	private readonly int targetUpgrade;
	
	public QuestTaskGeneratorUpgrade(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("generator_id", out this.generatorID);
		questJson.FieldValue("value", out this.targetUpgrade);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		ServiceGeneratorUpgradeData upgradeData =  Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorID);
		return targetUpgrade <= upgradeData.Level;
	}
	
	public override float GetProgress ()
	{
		ServiceGeneratorUpgradeData upgradeData =  Managers.GeneratorUpgrade.GetGeneratorUpgrade(generatorID);
		return (float)upgradeData.Level / (float)targetUpgrade;
	}
	
	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		Messenger<int>.Broadcast("SCROLL_TO_GENERATOR", generatorID);
	}
}

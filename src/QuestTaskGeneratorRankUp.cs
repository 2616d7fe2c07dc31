/// <summary>
/// Quest task that reads generator_id and a target rank from quest_type, turns the generator's
/// current level into a rank through the generator manager, and completes once that rank reaches
/// the target; progress is rank / target, so rank 2 of 5 gives 0.4. NavigateTo opens the village
/// and broadcasts SCROLL_TO_GENERATOR with the id.
/// </summary>
public class QuestTaskGeneratorRankUp : ServiceQuestTaskData
{
	private readonly int generatorID;
	private readonly int targetRank;
	
	public QuestTaskGeneratorRankUp(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("generator_id", out this.generatorID);
		questJson.FieldValue("value", out this.targetRank);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		int level = Managers.Generator.GetGeneratorLevel(generatorID);
		return targetRank <= Managers.Generator.GetRankForLevel(level);
	}
	
	public override float GetProgress ()
	{
		int level = Managers.Generator.GetGeneratorLevel(generatorID);
		return (float)Managers.Generator.GetRankForLevel(level) / targetRank;
	}
	
	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		Messenger<int>.Broadcast("SCROLL_TO_GENERATOR", generatorID);
	}
}

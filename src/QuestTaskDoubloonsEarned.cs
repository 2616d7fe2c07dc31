/// <summary>
/// Quest task that completes when the currently held count of item 3 reaches the "value" target
/// from quest_type; progress is held / target without clamping, and NavigateTo opens the village
/// tab and then the boat.
/// </summary>
public class QuestTaskDoubloonsEarned : ServiceQuestTaskData
{
	private readonly double targetCount;
	
	public QuestTaskDoubloonsEarned(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.targetCount);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.Item.GetNumUserItem(3) >= targetCount;
	}
	
	public override float GetProgress ()
	{
		return (float)(Managers.Item.GetNumUserItem(3) / (float)targetCount);
	}

	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavVillage();
		DorvaDex.SynapseBehaviourSingleton<TownController>.Instance.OnTapBoat();
	}
}

/// <summary>
/// Quest task that completes when the hero manager's total hero count reaches the "value" target;
/// progress is count / target, unclamped, and NavigateTo opens the store tab at section 2.
/// </summary>
public class QuestTaskHeroCount : ServiceQuestTaskData
{
	private readonly int targetCount;
	
	public QuestTaskHeroCount(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.targetCount);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return targetCount <= Managers.Hero.GetNumHeroes();
	}
	
	public override float GetProgress ()
	{
		return (float)Managers.Hero.GetNumHeroes() / targetCount;
	}
	
	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavStore();
		StorePopup.StaticOpenToSection(2);
	}
}

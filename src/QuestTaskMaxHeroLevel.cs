/// <summary>
/// Quest task that completes when Managers.Hero.GetMaxHeroLevel() reaches the "value" target;
/// progress is that level / target, unclamped, and NavigateTo opens store section 2.
/// </summary>
public class QuestTaskMaxHeroLevel : ServiceQuestTaskData
{
	private readonly int targetCount;
	
	public QuestTaskMaxHeroLevel(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.targetCount);

		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.Hero.GetMaxHeroLevel() >= targetCount;
	}
	
	public override float GetProgress ()
	{
		return (float)Managers.Hero.GetMaxHeroLevel() / targetCount;
	}
	
	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavStore();
		StorePopup.StaticOpenToSection(2);
	}
}

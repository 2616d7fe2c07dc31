/// <summary>
/// Quest task that completes when Managers.Boost.GetBoostValue(1, 0) is at least 1, with 0-or-1
/// progress; NavigateTo broadcasts SHOW_AD_POPUP.
/// </summary>
public class QuestTaskWatchAd : ServiceQuestTaskData
{
	public QuestTaskWatchAd(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		hasNavigateLink = true;
	}

	public override bool MeetsCompletionRequirements()
	{
		return Managers.Boost.GetBoostValue(1, 0) >= 1;
	}
	
	public override float GetProgress ()
	{
		return MeetsCompletionRequirements()?1.0f:0.0f;
	}

	public override void NavigateTo()
	{
		Messenger.Broadcast("SHOW_AD_POPUP");
	}
}

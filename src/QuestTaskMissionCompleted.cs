/// <summary>
/// Quest task tied to the mission whose id is read from quest_type; progress is all or nothing, 1
/// once the mission manager reports it complete and 0 before, and NavigateTo opens the map.
/// </summary>
public class QuestTaskMissionCompleted : ServiceQuestTaskData
{
	private readonly int MissionID;
	
	public QuestTaskMissionCompleted(DorvaDex.Data.JSONObject json) : base(json)
	{
		DorvaDex.Data.JSONObject questJson = json.Path("quest_type");
		
		questJson.FieldValue("id", out this.MissionID);
		
		hasNavigateLink = true;
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.Missions.IsMissionComplete(MissionID);
	}
	
	public override float GetProgress()
	{
		return MeetsCompletionRequirements()?1.0f:0.0f;
	}

	public override void NavigateTo()
	{
		DorvaDex.SynapseBehaviourSingleton<MainHUDController>.Instance.OnTapNavMap();
	}
}

/// <summary>
/// Quest task that completes once the world manager reports the location with the quest_type "id"
/// unlocked; progress is 0 or 1 and no navigation link is enabled.
/// </summary>
public class QuestTaskUnlockLocation : ServiceQuestTaskData
{
	private readonly int locationID;
	
	public QuestTaskUnlockLocation(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("id", out this.locationID);
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return Managers.World.IsLocationUnlocked(locationID);
	}
	
	public override float GetProgress ()
	{
		return MeetsCompletionRequirements()?1.0f:0.0f;
	}
}

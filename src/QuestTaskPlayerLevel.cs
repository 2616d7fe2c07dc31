/// <summary>
/// Quest task that completes once the player's level reaches the "value" target; progress is level
/// / target, and no navigation link is enabled.
/// </summary>
public class QuestTaskPlayerLevel : ServiceQuestTaskData
{
	private readonly int playerLevel;
	
	public QuestTaskPlayerLevel(DorvaDex.Data.JSONObject json) : base(json)
	{
		var questJson = json.Path("quest_type");
		
		questJson.FieldValue("value", out this.playerLevel);
	}
	
	public override bool MeetsCompletionRequirements()
	{
		return playerLevel <= Managers.Player.Level;
	}
	
	public override float GetProgress ()
	{
		return (float)Managers.Player.Level / playerLevel;
	}
}

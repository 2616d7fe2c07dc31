/*
 * Holds one leaderboard entry read from the service JSON: a user's id, name, level and rank.
 * RankListItem shows it as a row.
 */
using DorvaDex.Data;

public class ServiceEventRankingData : ServiceData
{
	public readonly int userID;
	public readonly string name;
	public readonly int level;
	public readonly int rank;

	public ServiceEventRankingData() {}
	public ServiceEventRankingData(JSONObject json)
	{
		json.FieldValue("user_id", out userID);
		json.FieldValue("name", out name);
		json.FieldValue("level", out level);
		json.FieldValue("rank", out rank);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceEventRankingData(json);
	}
}

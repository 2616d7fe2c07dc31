/*
 * Holds the current player's rank and level, read from the "rank" and "level" fields of a service
 * response; Create lets the data framework build instances from JSON.
 */
using DorvaDex.Data;

public class ServiceEventCurrentPlayerRankingData : ServiceData
{
	public readonly int rank;
	public readonly int level;

	public ServiceEventCurrentPlayerRankingData() {}
	public ServiceEventCurrentPlayerRankingData(JSONObject json)
	{
		json.FieldValue("rank", out rank);
		json.FieldValue("level", out level);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceEventCurrentPlayerRankingData(json);
	}
}

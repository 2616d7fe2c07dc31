using DorvaDex.Data;

/// <summary>
/// One leaderboard reward: an item or hero fragment with an id and a number. The JSON constructor
/// reads "id" and "number", while ranking reward parsing sets the fields directly.
/// </summary>
public class ServiceRankingRewardItemData : ServiceData
{
    public ERewardType Type;
    public int ID;
    public double Number;

    public ServiceRankingRewardItemData() { }
	public ServiceRankingRewardItemData(JSONObject json)
	{
        json.FieldValue("id", out ID);
        json.FieldValue("number", out Number);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceRankingRewardItemData(json);
	}

    public enum ERewardType
    {
        Item,
        Fragment
    }

}

/*
 * Holds one achievement tier parsed from JSON: its Description, HCReward and target Value, each
 * defaulting to empty, 0 or 0f when absent.
 */
using DorvaDex.Data;

public class ServiceAchievementTierData : ServiceData
{
    public string Description;
    public int HCReward;
    public float Value;

    public ServiceAchievementTierData()
    {
    }

    public ServiceAchievementTierData(JSONObject json)
    {
        json.FieldValue("desc", out this.Description, string.Empty);
        json.FieldValue("hc", out this.HCReward, 0);
        json.FieldValue("value", out this.Value, 0f);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceAchievementTierData(json);
    }
}

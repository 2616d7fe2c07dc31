using DorvaDex.Data;

/// <summary>
/// A boost the player has: {id, value, end_time}. An EndTime of -1 is permanent (BoostManager).
/// </summary>
public class ServiceBoostData : ServiceData
{
    /// <summary>
    /// Boost IDs by what they raise. The ad boost doubles item production as well as sand dollars
    /// (AdsButton's offer), so items follow the same boost.
    /// </summary>
    public static class EffectTypes
    {
        public const int Item = Boosts.CASH_HEIST;
    }

    public int BoostID;
    public int Value;
    public long EndTime;

    public ServiceBoostData() { }

    public ServiceBoostData(JSONObject json)
    {
        json.FieldValue("id", out BoostID, 0);
        json.FieldValue("value", out Value, 0);
        json.FieldValue("end_time", out EndTime, 0);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceBoostData(json);
    }

    public bool IsActive()
    {
        return Value > 0 && (EndTime == -1 || EndTime > DorvaDex.AbstractManagers.GameTime.seconds);
    }
}

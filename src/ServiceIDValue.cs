using DorvaDex.Data;

/// <summary>
/// An ID with a value, e.g. a generator and its boost factor: {id, value}.
/// </summary>
public class ServiceIDValue : ServiceData
{
    public readonly int ID;
    public readonly double value;

    public ServiceIDValue() { }

    public ServiceIDValue(JSONObject json)
    {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("value", out value, 0d);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceIDValue(json);
    }
}

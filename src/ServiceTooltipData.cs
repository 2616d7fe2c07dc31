using DorvaDex.Data;

/// <summary>
/// The tooltip that server data may attach to an entry (a generator upgrade's "tooltip").
/// </summary>
public class ServiceTooltipData : ServiceData
{
    public ServiceTooltipData() { }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceTooltipData();
    }
}

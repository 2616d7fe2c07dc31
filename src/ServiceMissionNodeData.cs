/*
 * Data for one step on a mission route, read from JSON, with its factory for the base type.
 */
using DorvaDex.Data;

public class ServiceMissionNodeData : ServiceData
{
    public readonly string NodeName;
    public readonly int ItemID;
    public readonly int ItemAmount;
    public readonly int Health;

    public ServiceMissionNodeData() { }

    public ServiceMissionNodeData(JSONObject json)
    {
        // The JSON key "prefab" fills NodeName.
        json.FieldValue("prefab", out NodeName);
        json.FieldValue("item_id", out ItemID);
        json.FieldValue("amount", out ItemAmount);
        json.FieldValue("health", out Health);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceMissionNodeData(json);
    }
}

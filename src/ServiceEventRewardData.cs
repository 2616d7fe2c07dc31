/*
 * Holds one event reward entry, an item id and a unit id, read from the "item_id" and "unit_id"
 * JSON fields.
 */
using DorvaDex.Data;

public class ServiceEventRewardData : ServiceData
{
	public readonly int itemID;
	public readonly int unitID;

	public ServiceEventRewardData() {}
	public ServiceEventRewardData(JSONObject json)
	{
		json.FieldValue("item_id", out itemID);
		json.FieldValue("unit_id", out unitID);
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceEventRewardData(json);
	}
}

using DorvaDex.Data;

/// <summary>
/// Places one hero in a slot of a generator. The hero id is fixed, while generator and slot change
/// through the event's PlaceWorker and RemoveWorker; RemoveWorker sets both to -1. JSON fields
/// default to 0 when missing.
/// </summary>
public class ServiceEventWorkerPlacementData : ServiceData
{
    public readonly int heroID;
    public int generatorID;
    public int slotID;

    public ServiceEventWorkerPlacementData() { }
    public ServiceEventWorkerPlacementData(JSONObject json)
    {
        json.FieldValue("hero_id", out this.heroID, 0);
        json.FieldValue("generator_id", out this.generatorID, 0);
        json.FieldValue("slot_id", out this.slotID, 0);
    }

    public ServiceEventWorkerPlacementData(int heroID, int generatorID, int slotID)
    {
        this.heroID = heroID;
        this.generatorID = generatorID;
        this.slotID = slotID;

    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceEventWorkerPlacementData(json);
    }
}

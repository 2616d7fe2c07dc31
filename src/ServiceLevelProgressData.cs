/*
 * Holds one level-progress record read from the JSON fields "id", "title", "req" and "gold_bonus",
 * each falling back to zero or an empty string when absent. Create returns a new record parsed
 * from the given JSON.
 */
using DEF = GameDefinitions;
using DorvaDex.Data;

public class ServiceLevelProgressData : ServiceData
{
    public int ID;
    public string Title;
    public float XPReq;
    public float Bonus;

    public ServiceLevelProgressData()
    {

    }

    public ServiceLevelProgressData(JSONObject json)
    {
        json.FieldValue("id", out this.ID, 0);
        json.FieldValue("title", out this.Title, string.Empty);
        json.FieldValue("req", out this.XPReq, 0f);
        json.FieldValue("gold_bonus", out this.Bonus, 0f);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceLevelProgressData(json);
    }
}

/*
 * Holds the owned amount of one item, parsed from the id and number fields; Create builds
 * instances from JSON, and ToString prints, for example, 5 x3.
 */
using DorvaDex.Data;

public class ServiceUserItemData : ServiceData {
    public int ID;
    public double Number;

    public ServiceUserItemData() { }

    public ServiceUserItemData(JSONObject json) {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("number", out Number, 0f);
    }

    public override IServiceData Create(JSONObject json) {
        return new ServiceUserItemData(json);
    }

    public override string ToString() {
        return ID + " x" + Number;
    }
}

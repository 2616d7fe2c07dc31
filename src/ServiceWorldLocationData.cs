using DorvaDex.Data;

/// <summary>
/// A place on the world map: {id, name, player_level_req, currency_item_id, image_asset, mission}.
/// Event locations come with their event and have a currency item of their own.
/// </summary>
public class ServiceWorldLocationData : ServiceData
{
    public readonly int ID;
    public readonly string name;
    public readonly int requiredPlayerLevel;
    /// <summary>
    /// 0 for the hub locations, which use sand dollars.
    /// </summary>
    public readonly int currencyItemID;
    public readonly ServiceAssetPrefabData ImageAsset;
    /// <summary>
    /// The mission scene of the location: the scene name and its bundle.
    /// </summary>
    public readonly ServiceAssetPrefabData mission;

    public ServiceWorldLocationData() { }

    public ServiceWorldLocationData(JSONObject json)
    {
        json.FieldValue("id", out ID, 0);
        json.FieldValue("name", out name, string.Empty);
        json.FieldValue("player_level_req", out requiredPlayerLevel, 0);
        json.FieldValue("currency_item_id", out currencyItemID, 0);
        json.FieldValue("image_asset", out ImageAsset);
        json.FieldValue("mission", out mission);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceWorldLocationData(json);
    }

    public bool IsEventLocation
    {
        get { return currencyItemID > 0; }
    }
}

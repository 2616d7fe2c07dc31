using DorvaDex.Data;

/// <summary>
/// A named asset inside an asset bundle: {asset_name, bundle_id}.
/// </summary>
public class ServiceAssetPrefabData : ServiceData
{
    public readonly string assetName;
    public readonly int assetBundleID;

    public ServiceAssetPrefabData() { }

    public ServiceAssetPrefabData(string assetName, int assetBundleID)
    {
        this.assetName = assetName;
        this.assetBundleID = assetBundleID;
    }

    public ServiceAssetPrefabData(JSONObject json)
    {
        json.FieldValue("asset_name", out assetName, string.Empty);
        json.FieldValue("bundle_id", out assetBundleID, 0);
    }

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceAssetPrefabData(json);
    }

    /// <summary>
    /// An asset without a name counts as no asset, so callers fall back to their own default.
    /// </summary>
    public static implicit operator bool(ServiceAssetPrefabData data)
    {
        return (object)data != null && !string.IsNullOrEmpty(data.assetName);
    }
}

/*
 * Holds one image asset for a generator rank and upgrade pair, read from JSON with rank and
 * upgrade defaulting to 0; ServiceGeneratorData sorts its list of these by rank, then upgrade.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

// Wrapper class for Synergy services:
public class ServiceGeneratorRankAssetsData : ServiceData 
{
    public readonly int Rank;
    public readonly int Upgrade;
    public readonly ServiceAssetPrefabData ImageAsset;
    
    public ServiceGeneratorRankAssetsData() {}
    public ServiceGeneratorRankAssetsData(JSONObject json) 
    {
        json.FieldValue("rank", out Rank, 0);
        json.FieldValue("upgrade", out Upgrade, 0);
        json.FieldValue("image_asset", out ImageAsset);
    }
    
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGeneratorRankAssetsData(json);
    }
}

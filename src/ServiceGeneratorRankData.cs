/*
 * Holds one rank threshold, the level a generator must reach for that rank. GeneratorManager scans
 * a list of these in order to find ranks and progress.
 */
using DorvaDex.Data;
using UnityEngine;
using UnityEngine.UI;

// Wrapper class for Synergy services:
public class ServiceGeneratorRankData : ServiceData 
{
    public readonly int rank;
    public readonly int requiredLevel;
    
    public ServiceGeneratorRankData() {}

    public ServiceGeneratorRankData(JSONObject json) 
    {
        json.FieldValue("rank", out rank, 0);
        json.FieldValue("level_req", out requiredLevel, 0);
    }
    
    public override IServiceData Create(JSONObject json)
    {
        return new ServiceGeneratorRankData(json);
    }
}

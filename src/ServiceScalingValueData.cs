/*
 * Holds a base value, a growth amount and a growth type parsed from JSON, and computes a value for
 * a given level from them.
 */
using UnityEngine;
using DorvaDex.Data;

public class ServiceScalingValueData : ServiceData
{
    public float Base;
    public float Growth;
    public int GrowthType;
    const int GROWTH_TYPE_EXPONENTIAL = 0;
    const int GROWTH_TYPE_LINEAR = 1;
    const int GROWTH_TYPE_SEQUENCE = 2;

    public ServiceScalingValueData(JSONObject json) 
    {
        json.FieldValue("base", out Base, 0f);
        json.FieldValue("growth", out Growth, 0f);
        string type;
        json.FieldValue("type", out type, string.Empty);
        // Any type other than linear or sequence, including a missing one, means exponential.
        if (type == "linear")
            GrowthType = GROWTH_TYPE_LINEAR;
        else if (type == "sequence")
            GrowthType = GROWTH_TYPE_SEQUENCE;
        else
            GrowthType = GROWTH_TYPE_EXPONENTIAL;
    }

    public ServiceScalingValueData()
    {}

    public override IServiceData Create(JSONObject json)
    {
        return new ServiceScalingValueData(json);
    }

    /// <summary>
    /// With Base 10 and Growth 2 at level 3, exponential gives 10·2² = 40 and linear gives 10 + 2·2
    /// = 14. Sequence sums the linear values for levels 1 to 3, which is 3·(10 + 14)/2 = 36. Levels
    /// of 0 or below give 0.
    /// </summary>
    public float GetValue(int level)
    {
        if (level <= 0)
            return 0;
        switch( GrowthType )
        {
            case GROWTH_TYPE_EXPONENTIAL:
                return Base * Mathf.Pow(Growth, level - 1);

            case GROWTH_TYPE_SEQUENCE:
            {
                float intervalGrowth = Base + Growth * (level - 1);
                float triangle = level * (Base + intervalGrowth) / 2;
                return triangle;
            }

            case GROWTH_TYPE_LINEAR:
                return Base + Growth * (level - 1);
            default:
                Debug.LogError("ServiceScalingValueData.GetValue Unknown growth type=" + GrowthType);
                return 0;
        }
    }
}

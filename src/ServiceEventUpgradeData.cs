/*
 * Describes an event upgrade that boosts one generator. Its price, speed and amount grow
 * exponentially with its level. Description builds rich-text lines from the speed and amount
 * factors. After parsing, the level changes only through IncrementLevel, and the owning event
 * assigns the event id.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DorvaDex.Data;

public class ServiceEventUpgradeData : ServiceData
{
	public readonly int id;
	public readonly string name;
	public readonly double cost;
    public readonly double costGrowth;
	private readonly List<ServiceAssetPrefabData> imageAssets;
	public readonly int boostID;
	public readonly double speed;
    public readonly double amount;
    private int _level;

    public ServiceEventUpgradeData() {}
	public ServiceEventUpgradeData(JSONObject json)
	{
		json.FieldValue("name", out name);
        json.FieldValue("cost", out cost);
        json.FieldValue("id", out id);
        json.FieldValue("image_asset", ref imageAssets);
        json.FieldValue("level", out _level);
        json.FieldValue("cost_growth", out costGrowth);
        // Boost values come from a nested "boost" object holding the generator id and its speed
        // and amount factors.
        JSONObject boost = json.GetField("boost");
        boost.FieldValue("id", out boostID);
        boost.FieldValue("speed", out speed);
        boost.FieldValue("amount", out amount);
    }

    public ServiceAssetPrefabData ImageAsset { get { return imageAssets[0]; } }
    public ServiceAssetPrefabData GetImageAsset(int index)
    {
        return imageAssets[index];
    }

    public int eventID { get; private set; }
    public void SetEventID(int id)
    {
        this.eventID = id;
    }
    public int level { get {return _level;} }

    public double LeveledCost
    {
        get
        {
            // E.g. cost 100, growth 1.5 and level 2 give 225; growth 0 gives 0 at any level above
            // zero.
            return cost * Math.Pow(costGrowth, level);
        }
    }

    public double LeveledSpeed
    {
        get
        {
            // Only the factor raised to the level; e.g. speed 1.1 at level 2 gives 1.21.
            return Math.Pow(speed, level);
        }
    }

    public double LeveledAmount
    {
        get
        {
            return Math.Pow(amount, level);
        }
    }

    public string Description
    {
        get
        {
            ServiceGeneratorData generator = Managers.Generator.GetGenerator(boostID);

            StringBuilder sb = new StringBuilder();
            // A factor is shown as its excess over 1 in percent, so speed 1.25 reads "25%"; a
            // factor of 0 or less adds no line. When both lines appear, a line break separates
            // them.
            if(this.speed > 0)
                sb.AppendFormat("Speed up {1} production by <color=green>{0:0%}</color>", this.speed-1, (bool)generator ? generator.Name : String.Empty);

            if(this.amount > 0)
            {
                if (this.speed > 0)
                    sb.AppendLine();
                sb.AppendFormat("Increases {1} production by <color=green>{0:0%}</color>", this.amount-1, (bool)generator ? generator.Name : String.Empty);
            }

            return sb.ToString();
        }
    }


    public override IServiceData Create(JSONObject json)
	{
		return new ServiceEventUpgradeData(json);
	}

    public void IncrementLevel(int val=1)
    {
        this._level += val;
    }
}

using DorvaDex.Data;

/// <summary>
/// Server Data for a generator upgrade level
/// </summary>
public class ServiceGeneratorUpgradeLevelData : ServiceData
{
    /// <summary>
    /// Entries are looked up by their position in the list in GeneratorUpgradeManager, not by this
    /// field.
    /// </summary>
    public readonly int level;
    public readonly int costMultiplier;

    public ServiceGeneratorUpgradeLevelData()
    {
    }

	public ServiceGeneratorUpgradeLevelData(JSONObject json)
	{
        json.FieldValue("level", out level, 0);
        // The server's "cost" is a multiplier on each tier item count, not an item amount. It
        // defaults to 0.
        json.FieldValue("cost", out costMultiplier, 0);
    }

    /// <summary>
    /// Create a new ServiceGeneratorUpgradeLevelData object from the given JSON
    /// </summary>
    /// <param name="json">Child Data</param>.
    /// <returns>A new ServiceGeneratorUpgradeLevelData object with the given data</returns>
    public override IServiceData Create(JSONObject json)
    {
		return new ServiceGeneratorUpgradeLevelData(json);
	}
}

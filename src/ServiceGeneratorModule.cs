/// <summary>
/// Generator rank values.
/// </summary>
public static class ServiceGeneratorModule
{
    /// <summary>
    /// The rank of a generator not built yet (GeneratorManager.GetRankForLevel of level 0).
    /// </summary>
    public const int RANK_0 = 0;
}

/// <summary>
/// Boost IDs as the server numbers them.
/// </summary>
public static class Boosts
{
    /// <summary>
    /// The ad boost ("Coconut TV"): 2x sand dollars while it runs.
    /// </summary>
    public const int CASH_HEIST = 1;
}

/// <summary>
/// Item IDs by their use in the economy.
/// </summary>
public static class EItem
{
    /// <summary>
    /// The general currency, sand dollars.
    /// </summary>
    public const int General = ServiceItemData.ITEM_GOLD;
}

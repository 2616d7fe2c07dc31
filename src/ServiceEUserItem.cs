/// <summary>
/// Item IDs of the user's items, as the event upgrades name them.
/// </summary>
public static class ServiceEUserItem
{
    /// <summary>
    /// Gems are one item however they were obtained, so paid gems and gems share the ID.
    /// </summary>
    public enum EItemIDs
    {
        Gem = ServiceItemData.ITEM_GEMS,
        GemPaid = ServiceItemData.ITEM_GEMS,
    }
}

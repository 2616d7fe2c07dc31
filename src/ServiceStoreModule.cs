/// <summary>
/// Store sections; each shows the store items of its item type.
/// </summary>
public static class ServiceStoreModule
{
    public enum ESection
    {
        timeSkips = ServiceStoreItemData.ITEM_TYPE_TIME,
        Survivors = ServiceStoreItemData.ITEM_TYPE_HERO,
        Gems = ServiceStoreItemData.ITEM_TYPE_GEMS,
        Boosts = ServiceStoreItemData.ITEM_TYPE_BOOST,
        Special = ServiceStoreItemData.ITEM_TYPE_SPECIAL,
        EventCurrency = ServiceStoreItemData.ITEM_TYPE_EVENT_TIME,
        EventBoost = ServiceStoreItemData.ITEM_TYPE_EVENT_BOOST,
        EventSpecial = ServiceStoreItemData.ITEM_TYPE_EVENT_SPECIAL,
    }
}

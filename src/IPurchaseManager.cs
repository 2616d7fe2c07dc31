/*
 * Store contract: buy by identifier, refresh and list items, track pending transactions, check
 * unconsumed purchases and price bundles.
 */
using System.Collections.Generic;

public interface IPurchaseManager
{
    void Purchase( string identifier );
    bool CanMakePayments { get; }
    void RefreshItems();
    List<ServiceStoreItemData> Items { get; }
    bool IsTransactionPending { get; }
    void Reset();
    void CheckUnconsumedPurchases();
    string getBundleCost( string bundle_id );
}

namespace GooglePlayGames.BasicApi
{
    //// Google Play Game Services architecture and data sharing.
    ////
    //// The local database consists of records.
    ////
    //// Reading data from the service is accomplished by calling a read function.  If all requested records are available in the
    //// local database, these are returned immediately and the read call succeeds.  If records are missing, missing records are
    //// fetched from the network before the read call is succeeds.
    ////
    //// It is also possible to read data while explicitly forcing a network fetch.  In this case, ALL requested records are
    //// refetched (less in-flight records) and merged with the local databse, replacing all locally cached data.  This may cause
    //// a performance hit.
    ////
    //// Records from the service are applied to the local database on a per-record basis.  For a record that isn't already in
    //// a local database, the record is inserted.  For a record that is in the database, that record is updated with the new
    //// information.  This update is a per-field delta policy.
    ////
    //// On failure of a read call, no changes are made to the local database.
    ////
    //// Consider the read call:
    ////
    //// GetLeaderboard(DataSource.CacheOrNetwork, leaderboardId);
    ////
    //// In this call, leaderboard |leaderboardId| is requested from locale data cache or network.  If the leaderboard isn't in
    //// the local cache already, it is fetched from the network.  For fields of a leaderboard record that are already in the
    //// local cache, a non-empty value from the service supersedes the locally cached value on a per-field basis.

    /// <summary>
    /// The data source for a read could be a server which defeats caching.
    /// For accurate data, read from the server, but the caller assumes a
    /// delay since this network request is made on demand.
    /// 
    /// For faster read access, read from the cache which is populated by
    /// the latest information from the server after a sync.
    /// </summary>
    public enum DataSource
    {
        // The fetch operation will read first from the cached data on the
        // device.  If it doesn't exist, the value will be fetched from the
        // server.
        ReadCacheOrNetwork,

        // The fetch operation will always read from the network.  The
        // results will be added to the client side cache.
        ReadNetworkOnly
    }
}

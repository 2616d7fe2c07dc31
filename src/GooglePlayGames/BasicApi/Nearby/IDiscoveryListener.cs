namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Interface that a client can implement to receive notifications about
    /// available advertisers on the network.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Called when an advertising app is found.
        /// </summary>
        /// <param name="discoveredEndpoint">
        /// The advertiser's details (ID, name, app ID, and service ID).
        /// </param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Called when the advertiser can no longer be found.
        /// </summary>
        /// <param name="lostEndpointId">
        /// the ID of the lost advertiser.
        /// </param>
        void OnEndpointLost(string lostEndpointId);
    }
}

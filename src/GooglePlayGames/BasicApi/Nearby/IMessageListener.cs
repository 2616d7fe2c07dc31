namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Interface that a client can implement to receive realtime message
    /// notifications.
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        /// Method called when another client in the NearbyConnection has sent a message.
        /// </summary>
        /// <param name="remoteEndpointId">
        /// The advertiser's ID.
        /// </param>
        /// <param name="data">
        /// The data.
        /// </param>
        /// <param name="isReliableMessage">
        /// If set to <c>true</c> the message was delivered reliably and in
        /// order to the receiving client.
        /// </param>
        void OnMessageReceived(string remoteEndpointId, byte[] data,
                               bool isReliableMessage);

        /// <summary>
        /// Called when another client (remote endpoint) in the
        /// NearbyConnection has disconnected.
        /// </summary>
        /// <param name="remoteEndpointId">
        /// The advertiser's ID.
        /// </param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}

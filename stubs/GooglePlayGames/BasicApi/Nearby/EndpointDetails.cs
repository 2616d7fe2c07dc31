// Stand-in for GooglePlayGames.BasicApi.Nearby.EndpointDetails (Google Play Games plug-in): named by
// IDiscoveryListener under src/, never used.
namespace GooglePlayGames.BasicApi.Nearby
{
    public struct EndpointDetails
    {
    }
}

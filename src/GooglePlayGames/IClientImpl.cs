/*
 * Factory contract for the platform configuration and a token client that can optionally be reset.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.Native.PInvoke;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);
    }
}

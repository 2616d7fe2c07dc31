// Stand-in for GooglePlayGames.Native.PInvoke.PlatformConfiguration (Google Play Games plug-in):
// named by IClientImpl under src/, never used.
namespace GooglePlayGames.Native.PInvoke
{
    public abstract class PlatformConfiguration
    {
    }
}

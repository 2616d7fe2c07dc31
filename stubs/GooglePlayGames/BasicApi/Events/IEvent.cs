// Stand-in for GooglePlayGames.BasicApi.Events.IEvent (Google Play Games plug-in): named by
// IEventsClient under src/, never used.
namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

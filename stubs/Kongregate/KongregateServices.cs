// Stand-in for the user services of Kongregate.KongregateAPI (the Kongregate mobile SDK): a guest
// user (id 0, no auth token) until KongregateAPI.SimulateUserChange signs one in.
namespace Kongregate
{
    public class KongregateServices
    {
        long _userId;
        string _username = "Guest";
        string _authToken;

        internal void SetUser(long userId, string username, string authToken)
        {
            _userId = userId;
            _username = username;
            _authToken = authToken;
        }

        public long GetUserId()
        {
            return _userId;
        }

        public string GetUsername()
        {
            return _username;
        }

        public string GetGameAuthToken()
        {
            return _authToken;
        }

        public bool IsGuest()
        {
            return _userId == 0;
        }

        public int GetNotificationCount()
        {
            return 0;
        }

        public bool HasKongPlus()
        {
            return false;
        }
    }
}

// Stand-in for Kongregate.KongregateAPI (the Kongregate mobile SDK): a sign-in service that does not
// reach Kongregate. It is ready at start with a guest user. Its events reach the game as the SDK's
// do: the event name (e.g. "KONG_API_EVENT_READY") is sent by SendMessage to the method and object
// named in SetEventListener, on a later frame. Every SetEventListener gets a ready event.
using System.Collections.Generic;
using UnityEngine;

namespace Kongregate
{
    public class KongregateAPI
    {
        static KongregateAPI _api;

        string _listenerObject;
        string _listenerMethod;
        bool _ready;

        public KongregateAnalytics Analytics { get; private set; }
        public KongregateMobile Mobile { get; private set; }
        public KongregateServices Services { get; private set; }

        /// <summary>Set before Initialize; the stand-in keeps them and reads none.</summary>
        public static class Settings
        {
            public static bool ButtonCalcScreenCoordinates;
            public static string AutoAnalyticsMode;
            public static bool ManageLifecycle;
            public static bool Debug;
            public static bool AdXEnabledAndroid;
            public static string AdxId;
            public static string AdxQAUntil;
            public static string KeenProjectId;
            public static string KeenWriteKey;
            public static int SwrveAppId;
            public static string SwrveApiKey;
            public static Dictionary<string, object> SwrveConfig;
            public static string AdjustAppToken;
            public static string AdjustEnvironment;
            public static Dictionary<string, object> AdjustEventTokenMap;
            public static string[] SupportedPanelEvents;
        }

        /// <summary>The API of this run: made by the first call, the same one afterwards.</summary>
        public static KongregateAPI Initialize(long gameId, string apiKey)
        {
            if (_api == null)
            {
                _api = new KongregateAPI();
                _api.Analytics = new KongregateAnalytics();
                _api.Mobile = new KongregateMobile(_api);
                _api.Services = new KongregateServices();
            }
            return _api;
        }

        /// <summary>Null before Initialize.</summary>
        public static KongregateAPI GetAPI()
        {
            return _api;
        }

        public void SetEventListener(string objectName, string methodName)
        {
            _listenerObject = objectName;
            _listenerMethod = methodName;
            Send("KONG_API_EVENT_READY");
        }

        public bool IsReady()
        {
            return _ready;
        }

        /// <summary>The game hands each event back when handled; the stand-in needs nothing from it.</summary>
        public void MessageReceived(string message)
        {
        }

        public void OnPause()
        {
        }

        public void OnResume()
        {
        }

        /// <summary>
        /// Stand-in member (not SDK API), for tests: the player signs in to Kongregate as this user,
        /// as in the Kongregate window; the user and auth token change events follow.
        /// </summary>
        public void SimulateUserChange(long userId, string username, string authToken)
        {
            Services.SetUser(userId, username, authToken);
            Send("KONG_API_EVENT_USER_CHANGED");
            Send("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED");
        }

        /// <summary>Sends the event name to the listener on the next frame; dropped if it is not there.</summary>
        internal void Send(string eventName)
        {
            ServiceCallbacks.NextFrame(() =>
            {
                if (eventName == "KONG_API_EVENT_READY")
                {
                    _ready = true;
                }
                GameObject listener = _listenerObject == null ? null : GameObject.Find(_listenerObject);
                if (listener != null)
                {
                    listener.SendMessage(_listenerMethod, eventName, SendMessageOptions.DontRequireReceiver);
                }
            });
        }

        /// <summary>EngineLoop.Reset: the next Initialize starts a new API with a guest user.</summary>
        internal static void Reset()
        {
            _api = null;
        }
    }
}

/*
 * Configures and starts the Kongregate SDK when enabled, then relays lifecycle calls and SDK
 * events. Pause and resume are forwarded by hand because the SDK's own lifecycle handling is
 * switched off. HandleKongregateEvent caches user and token details and broadcasts
 * KONGREGATE_ACCOUNT_CHANGE, which Managers uses to stop waiting for login. A token change after
 * the managers are ready restarts the game. CommonPropertiesCallback supplies the player fields
 * attached to SDK analytics events.
 */
using Kongregate;
using UnityEngine;
using System.Collections.Generic;
using DorvaDex.Data;

public class KongregateGameObject : MonoBehaviour
{
    private string mAuthToken;
    private long mUserId;
    private string mUsername;
    private bool mHasKongPlus;
    private bool mGuest;
    /// <summary>
    /// Set when an account-change broadcast goes out. After that, a token change does not broadcast
    /// again, and a switch to a guest resets authentication sync.
    /// </summary>
    private bool _hasLogged;

    private void OnEnable()
    {
        KongregateAPI.Settings.ButtonCalcScreenCoordinates = false;
        KongregateAPI.Settings.AutoAnalyticsMode = "CLOUD";
        // With this off, OnApplicationPause must forward pause and resume to the API.
        KongregateAPI.Settings.ManageLifecycle = false;
        KongregateAPI.Settings.Debug = AppInfo.DevMode;
        
        // ADXe FIELDS
        KongregateAPI.Settings.AdXEnabledAndroid = true;
        KongregateAPI.Settings.AdxId = AppInfo.ClientID;
        if (AppInfo.DevMode)
        {
            KongregateAPI.Settings.AdxQAUntil = "3-31-2015";
        }

        // KEEN FIELDS
        KongregateAPI.Settings.KeenProjectId = AppInfo.KeenId;
        KongregateAPI.Settings.KeenWriteKey = AppInfo.KeenKey;
        
        // SWRVE FIELDS
        KongregateAPI.Settings.SwrveAppId = AppInfo.SwrveId;
        KongregateAPI.Settings.SwrveApiKey = AppInfo.SwrveKey;
        var config = new Dictionary<string, object>();
        config.Add("swrve.senderId", AppInfo.SwrveSenderID);
        config.Add("swrve.pushNotificationEvents", new string[]{"Kongregate.pushNotificationPermission"});
		KongregateAPI.Settings.SwrveConfig = config;

        // ADJUST FIELDS
        KongregateAPI.Settings.AdjustAppToken = AppInfo.AdjustAppToken;
        KongregateAPI.Settings.AdjustEnvironment = AppInfo.AdjustEnvironment;
        KongregateAPI.Settings.AdjustEventTokenMap = new Dictionary<string, object> {
            {"sale", AppInfo.AdjustSaleToken},
            {"session", AppInfo.AdjustSession},
            {"install", AppInfo.AdjustInstall}
        };

        // The empty array subscribes to no panel events.
        KongregateAPI.Settings.SupportedPanelEvents = new string[0];

        KongregateAPI api = KongregateAPI.Initialize(AppInfo.KongAppID, AppInfo.KongApiKey);
        api.Analytics.SetCommonPropsCallback(this.CommonPropertiesCallback);
        // Registers HandleKongregateEvent as the receiver of SDK event names.
        api.SetEventListener("Kongregate", "HandleKongregateEvent");
        api.Mobile.ButtonSetNativeRendering(false);
    }

    private void OnApplicationPause(bool pausing)
    {
        Debug.Log("OnApplicationPause: " + pausing);
        KongregateAPI api = KongregateAPI.GetAPI();
        if (pausing)
        {
            api.OnPause();
        }
        else
        {
            api.OnResume();
        }
    }

    private void HandleKongregateEvent(string eventName)
    {
        Debug.Log("HandleKongregateEvent: " + eventName);
        KongregateAPI api = KongregateAPI.GetAPI();

        switch (eventName)
        {
            case "KONG_API_EVENT_READY":
                Debug.Log("Kongregate API is ready");
                Debug.Log("Kongregate Auto props as JSON: " + api.Analytics.GetAutoPropertiesJSON());
                Debug.Log("app opened using deep link: " + api.Mobile.GetOpenURL());
                // On ready, it broadcasts only before the managers are ready and only when the
                // user is a guest or already has a game auth token.
                if (!DorvaDex.AbstractManagers.IsReady && (api.Services.IsGuest() || api.Services.GetGameAuthToken() != null))
                {
                    _hasLogged = true;
                    Messenger.Broadcast("KONGREGATE_ACCOUNT_CHANGE");
                }
                break;

            case "KONG_API_EVENT_USER_CHANGED":
                this.mUserId = api.Services.GetUserId();
                mUsername = api.Services.GetUsername();
                mGuest = api.Services.IsGuest();
                mHasKongPlus = api.Services.HasKongPlus();
                Debug.Log("user " + mUserId + " " + (mGuest ? "is" : "is not") + " a guest");
                if (_hasLogged && mGuest)
                {
                    Managers.Authentication.ResetSync();
                }
                break;

            case "KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED":
                this.mUserId = api.Services.GetUserId();
                mAuthToken = api.Services.GetGameAuthToken();
                mGuest = api.Services.IsGuest();
                Debug.Log("user " + mUserId + " " + (mGuest ? "is" : "is not") + " a guest");
                Debug.Log("game auth has changed");
                    
                // Once the managers are running, a new token restarts the whole game so it reloads
                // under that token.
                if (DorvaDex.AbstractManagers.IsReady)
                {
                    Managers.RestartGame();
                }
                // Before the managers are ready, the first token broadcast ends the login wait in
                // Managers.
                if (!_hasLogged && !DorvaDex.AbstractManagers.IsReady)
                {
                    _hasLogged = true;
                    Messenger.Broadcast("KONGREGATE_ACCOUNT_CHANGE");
                }

                break;

            case "KONG_API_EVENT_OPEN_DEEP_LINK":
                Debug.Log("app opened using deep link: " + api.Mobile.GetOpenURL());
                break;

            case "KONG_API_EVENT_OPENING_KONGREGATE":
                Debug.Log("Kongregate Window is opening - pausing logic and sound");
                break;

            case "KONG_API_EVENT_CLOSED_KONGREGATE":
                Debug.Log("Kongregate Window is closed - resuming logic and sound");
                break;

            case "KONG_API_EVENT_USER_INVENTORY":
                break;

            case "KONG_API_EVENT_SERVICE_UNAVAILABLE":
                Debug.Log("Kongregate Service Unavailable");
            break;

            case "KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED":
                break;                
            case "KONG_API_EVENT_SWRVE_RESOURCES_UPDATED":
            break;
            
            case "KONG_API_EVENT_NOTIFICATION_COUNT_UPDATED":
            
                Debug.Log("notification count updated: " + api.Services.GetNotificationCount());
		
            break;
        }

        // Every event, handled or not, is passed back to the API after the switch.
        api.MessageReceived(eventName);
    }

    /// <summary>
    /// Adds player_id when the authentication manager exists and player_age from PlayerPrefs (0 if
    /// unset). Then adds each analytics common field as a string, and sets client_version last so
    /// it overrides any common field of that name.
    /// </summary>
    public Dictionary<string, object> CommonPropertiesCallback()
    {
        var params_dict = new Dictionary<string, object>();
        if (Managers.Authentication != null) 
        {
            params_dict.Add("player_id", Managers.Authentication.UserID);
        }
        params_dict.Add("player_age", PlayerPrefs.GetInt("user_age"));

        if (Managers.Analytics != null && Managers.Analytics.CommonFields != null)
        {
            foreach (var key in Managers.Analytics.CommonFields.keys)
            {
                var value = JSONUtils.ToJSONString(Managers.Analytics.CommonFields, key, string.Empty);
                // The indexer lets a common field replace an earlier key without the exception Add
                // would throw.
                params_dict[key] = value;
            }
        }
        params_dict["client_version"] = AppInfo.CLIENT_VERSION;
        return params_dict;
    }

    /// <summary>
    /// Opens the SDK window only when the API exists and is ready; otherwise it does nothing.
    /// </summary>
    public static void OnButtonSelected()
    {
        var api = KongregateAPI.GetAPI();
        if (api != null && api.IsReady())
        {
            api.Mobile.OpenKongregateWindow();
        }
    }
}

/*
 * Drives game startup and the session lifecycle. Startup runs the service init coroutine.
 * OnStartupComplete either shows the API error or processes the response, stores the analytics
 * session id, marks the manager started and opens a session. Pausing ends the session for
 * analytics and performance tracking and schedules notifications; resuming opens a new session
 * unless one began under five seconds ago. ProcessData restarts the game when the server version
 * changes and prompts for an update when this build is older than the minimum received in
 * OnAPIResponse.
 */
using DorvaDex;
using DorvaDex.Data;
using UnityEngine;
using System;
using System.Collections;

public class InitializationManager : GameManager {

    /// <summary>
    /// NeedsUpdate turns true once more seconds than this have passed since the last reset; 3600 is
    /// one hour.
    /// </summary>
    public int UpdateSeconds = 3600;
    /// <summary>
    /// Set by OnAPIResponse from "client_version"; the value 0 turns off the update prompt in
    /// ProcessData.
    /// </summary>
    private int minimumClientVersion;

    private DateTime _sessionTimestamp;
    /// <summary>
    /// HandleNewSession ignores a repeat call within this many seconds, so a pause and resume
    /// inside five seconds count as one session.
    /// </summary>
    private readonly int _sessionInterval = 5;

    protected float _lastLocalUpdateTime;

    public string Version { get; private set; }
    public float StartTime { get; private set; }

    public int SecondsSinceLastUpdate
    {
        // Elapsed float seconds since the last reset, converted to an int by rounding.
        get { return Convert.ToInt32(Time.realtimeSinceStartup - _lastLocalUpdateTime); }
    }

    public bool NeedsUpdate
    {
        get
        {
            return (SecondsSinceLastUpdate > UpdateSeconds);
        }
    }

    public override void Startup()
    {
        _lastLocalUpdateTime = Time.realtimeSinceStartup;
        StartCoroutine(Service.InitGame(OnStartupComplete));
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    /// <summary>
    /// Acts only once more than UpdateSeconds have passed. It then resets both the local counter
    /// and StartTime, which session lengths are measured from; it fetches nothing here.
    /// </summary>
    public void Refresh()
    {
        if(NeedsUpdate) {
            Debug.Log("Refresh init data");

            // Reset our local counter
            _lastLocalUpdateTime = Time.realtimeSinceStartup;
            StartTime = Time.realtimeSinceStartup;
        }
	}

    public void ForceRefresh()
    {
        Debug.Log("Force Refresh init data");
        // Reset our local counter
        _lastLocalUpdateTime = Time.realtimeSinceStartup;
    }

    public void UpdateGame()
    {
        StartCoroutine(Service.UpdateGame());
    }

    protected void OnStartupComplete(APIResponse res)
    {
        Debug.LogWarning("****** OnStartupComplete ******");
        // A failed result with an empty message falls through and is processed like a success.
        if(res.Response.Result == false && !String.IsNullOrEmpty(res.Response.ResultMessage))
        {
            Debug.LogError("API error: " + res.Response.ResultMessage);
            Managers.ScreenMgr.Say(res.Response.ResultMessage);
            return;
        }
        
        Debug.LogWarning("****** ProcessData ******");
        ProcessData(res);
        
        // FieldValue writes straight into the analytics SessionID and leaves it empty when the
        // field is missing.
        res.jsonData.FieldValue("session_id", out Managers.Analytics.SessionID, string.Empty);
        _status = TManagerStatus.Started;
        
        Debug.LogWarning("****** HandleNewSession ******");
        HandleNewSession();

        Debug.LogWarning("****** OnStartupComplete Finished ******");
        Managers.Analytics.logCortexEvent("tutorial_step_ends","0", "10");
    }

    void OnApplicationPause( bool pause )
    {
        if (pause)
        {
            Managers.Analytics.KAPI_SendNavActionAborted();
            // Session length is the rounded seconds since StartTime. StartTime is then reset, so
            // the next report counts from this pause.
            Managers.Analytics.SendSessionEndData(Mathf.RoundToInt(Time.realtimeSinceStartup - StartTime));
            DorvaDex.SynapseBehaviourSingleton<PerformanceTracker>.Instance.EndReporting("full_session");
            StartTime = Time.realtimeSinceStartup;
            // With false, only the day-1 and day-3 reminders are scheduled; the boost, survivor,
            // energy and level-up reminders are scheduled only on quit.
            SetNotifications( false );
        }
        else
        {
            HandleNewSession();
        }
    }

    void OnApplicationQuit()
    {
        Managers.Analytics.SendSessionEndData(Mathf.RoundToInt(Time.realtimeSinceStartup - StartTime));
        DorvaDex.SynapseBehaviourSingleton<PerformanceTracker>.Instance.EndReporting("full_session");
        SetNotifications( true );
    }

    protected void OnInitialDataLoaded(APIResponse res)
    {
        Debug.LogWarning("****** OnInitialDataLoaded ******");
        ProcessData(res);

        Debug.LogWarning("****** Broadcasting INITIAL_DATA_UPDATED ******");
        //initialization 
        //key: init, value: 1
        //key: time_to_load, value: seconds to init mission map.
        Messenger.Broadcast("INITIAL_DATA_UPDATED");
        Hashtable eventData = new Hashtable();
        eventData.Add("init", "1");
        eventData.Add("time_to_load", Time.realtimeSinceStartup - StartTime);
        Managers.Analytics.logCortexEvent("app_event", eventData);
    }

    protected void OnDataUpdated(APIResponse res)
    {
        ProcessData(res);
    }

    private void HandleNewSession()
    {
        // _sessionTimestamp starts as DateTime.MinValue, so the first call always passes. A resume
        // 3 s after a session began returns here.
        if (DateTime.Now.Subtract(_sessionTimestamp).TotalSeconds < _sessionInterval)
            return;

        _sessionTimestamp = DateTime.Now;
        ForceRefresh();
        
        Debug.Log("New Session event");
        DorvaDex.SynapseBehaviourSingleton<PerformanceTracker>.Instance.BeginReporting( "full_session" );

        // Session count persists across launches in PlayerPrefs.
        int sessionCount = PlayerPrefs.GetInt("session_count", 0);
        sessionCount++;
        PlayerPrefs.SetInt("session_count", sessionCount);
    }

    public override void OnAPIResponse( JSONObject json )
    {
        json.FieldValue( "client_version", out minimumClientVersion, 0 );
    }

    private void ProcessData(APIResponse res)
    {
        CheckVersion(res.Response.Version);

        int clientVersion =AppInfo.CLIENT_VERSION;
        // Prompts only when the server set a positive minimum above this build's version, for
        // example a minimum of 12 against client 11.
        if(minimumClientVersion > 0 && minimumClientVersion > clientVersion){
            var popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmationPopup>();
            popup.Initialize("New Version", "A new update is available!  Please update now.", onClickUpdate, null,"OK", "Cancel");
            // With Cancel hidden, the only choice is OK, which runs onClickUpdate.
            popup.HideCancel();
        }
    }

    protected void OnVersionRetrieved(APIResponse response)
    {
        CheckVersion(response.Response.Version);
        Messenger.Broadcast("VERSION_UPDATED");
    }

    public void CheckVersion(string version)
    {
        // The first version seen is stored without a restart; any later, different version
        // restarts the game before it is recorded.
        if (!String.IsNullOrEmpty(Version) && Version != version)
        {
            Managers.RestartGame();
        }
        Version = version;
    }

    private void onClickUpdate(){
        // Opens the store page for the configured bundle id, then restarts the game.
        AppUtil.OpenURL("https://play.google.com/store/apps/details?id=" + Managers.App.GetConfigString("android_bundle_id", ""), "_blank");
        Managers.RestartGame();
    }

    private void onRefreshPage(){
    }

    /// <summary>
    /// These flags stop each of these two reminders from being scheduled twice for the life of this
    /// object.
    /// </summary>
    bool notificationAdBoost;
    bool notificationSurvivors;

    private void SetNotifications( bool applicationQuit )
    {
        if( applicationQuit )
        {
            // Only one branch runs. The boost reminder goes out if boost 1 has no positive value;
            // otherwise the idle-survivor reminder if its conditions hold; otherwise a warning
            // five minutes before the active boost ends.
            if( !notificationAdBoost && Managers.Boost.GetBoostValue(1, 0) <= 0 )
            {
            
                AppUtil.scheduleNotification( "ad_boost", 15, 
                        null,
                        "Hey Castaway, you forgot to trigger your Coconut TV Boost!" );
                        
                notificationAdBoost = true;
            }
            else if( !notificationSurvivors && !Managers.App.IsExploreMissionVersion && Managers.Hero.HasIdleHero() && Managers.World.IsLocationUnlocked(1) )
            {
                AppUtil.scheduleNotification( "idle_hero", 15, 
                null, 
                "You've got idle survivors! Don't forget to assign them to tasks." );
                       
                notificationSurvivors = true;

            }
            else
            {
                ServiceBoostData boost = Managers.Boost.GetBoost(1);
                
                if( boost != null )
                {
		            // A boost ending in 900 s schedules the reminder at 600 s; with under 300 s
		            // left the delay is zero or negative.
		            long remainingBoostSeconds = boost.EndTime - DorvaDex.AbstractManagers.GameTime.seconds;
	                AppUtil.scheduleNotification( "ad_boost_ending", remainingBoostSeconds - 60*5, 
	                null, 
	                "Your ad boost has almost run out!" );
                }
            }

            if( Managers.App.IsExploreMissionVersion )
            {
                int energyRefillTime = Managers.Hero.GetMaxRefillTime();
    
                if( energyRefillTime > 0 )
                {
		            AppUtil.scheduleNotification( "energy_refill", energyRefillTime, 
		            null, 
		            "Your heroes are fully rested! Send them out to explore!" );
                }
            }

            // A negative estimate schedules no level-up reminder.
            long timeToLevelUp = (long)Managers.Progression.GetApproximateTimeToLevelUp();
            
            if( timeToLevelUp >= 0 )
            {
                AppUtil.scheduleNotification( "level_up", timeToLevelUp, 
                null, 
                "You've leveled up!" );
            }
        }
    
    	// Scheduled on both pause and quit: one day later and three days later, in seconds.
    	AppUtil.scheduleNotification( "day1", 86400, 
    	null, 
    	"The other survivors miss you!" );

    	AppUtil.scheduleNotification( "day3", 3*86400,
        null,
    	"Your survivors are running out of supplies!" );
    }
}

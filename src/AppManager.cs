using System.Collections;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;

/// <summary>
/// Holds the server's config values (config_data), tells which variant of the game runs, and enters
/// the game once every manager is ready: it sets up the asset bundles, opens the Home screen, lets the
/// tutorials and quests run there, and welcomes the player back with the offline earnings.
/// </summary>
public class AppManager : GameManager
{
    /// <summary>
    /// Only a Kongregate web build waits for the web login; this is the Android player.
    /// </summary>
    public static bool IsKongWebBuild { get { return false; } }

    /// <summary>
    /// Null until the first config_data arrives; each one replaces the last.
    /// </summary>
    private JSONObject configData;

    private static readonly ScreenManager.ScreenLoadOptions kEnterGameOptions = new ScreenManager.ScreenLoadOptions { FlushPopups = false };

    /// <summary>
    /// Heroes go on explore missions instead of working village actions.
    /// </summary>
    public bool IsExploreMissionVersion
    {
        get { return GetConfigInt("explore_mission_version", 0) == 1; }
    }

    public bool IsDashboardVersion
    {
        get { return GetConfigInt("dashboard_version", 0) == 1; }
    }

    /// <summary>
    /// The quests hold from their start; they run only while the Home screen (the village and its
    /// HUD) is up.
    /// </summary>
    private bool questsRunning;

    public override void Startup()
    {
        _status = TManagerStatus.Started;
        Messenger.AddListener("SCREEN_NAVIGATING_AWAY", HoldQuests);
        Messenger.AddListener("SCREEN_LOADED", OnScreenLoaded);
        StartCoroutine(EnterGameWhenReady());
    }

    public override void Shutdown()
    {
        Messenger.RemoveListener("SCREEN_NAVIGATING_AWAY", HoldQuests);
        Messenger.RemoveListener("SCREEN_LOADED", OnScreenLoaded);
        HoldQuests();
        _status = TManagerStatus.Shutdown;
    }

    /// <summary>
    /// ScreenManager refuses navigation until it has seen the managers ready, so the Home screen is
    /// asked for until it accepts. The popups that the startup opened (a forced update) stay open
    /// over it; a restart has already closed the earlier ones.
    /// </summary>
    IEnumerator EnterGameWhenReady()
    {
        while (!AbstractManagers.IsReady)
            yield return null;

        AssetManager.Setup();

        while (!Managers.ScreenMgr.NavigateTo(TScreen.Home, kEnterGameOptions))
            yield return null;

        // The tutorials hold from their data load until the game is entered.
        while (Managers.ScreenMgr.CurrentScreen != TScreen.Home)
            yield return null;

        Managers.Tutorial.Pause(false);

        // Welcome back: what the island made while the player was away (RewardsManager), handed
        // over once; the popup offers to double it with an ad.
        if (Managers.Rewards.OfflineRewards.Count > 0)
        {
            var rewards = new List<ServiceRewardItemData>(Managers.Rewards.OfflineRewards);
            Managers.Rewards.OfflineRewards.Clear();
            ResourcePopup.StaticLoadAndOpenPopup<DoubleUpPopup>().Initialize(rewards, Managers.Rewards.TotalOfflineTime);
        }
    }

    /// <summary>
    /// The HUD starts with every element hidden; the Home screen shows the village's layout.
    /// </summary>
    void OnScreenLoaded()
    {
        if (Managers.ScreenMgr.CurrentScreen == TScreen.Home)
        {
            MainHUDController.Instance.ResetHUDElements();
        }

        if (!questsRunning && Managers.ScreenMgr.CurrentScreen == TScreen.Home)
        {
            questsRunning = true;
            Managers.Quests.Pause(false);
        }
    }

    void HoldQuests()
    {
        if (questsRunning)
        {
            questsRunning = false;
            Managers.Quests.Pause(true);
        }
    }

    public override void OnAPIResponse(JSONObject json)
    {
        JSONObject config = json.GetField("config_data");
        if (config)
        {
            configData = config;
            Messenger.Broadcast("CONFIG_DATA_UPDATED");
        }
    }

    /// <summary>
    /// The whole config object, or null before the server sent one.
    /// </summary>
    public JSONObject GetConfigData()
    {
        return configData;
    }

    public float GetConfigFloat(string key, float defaultValue = 0f)
    {
        float value;
        Config.FieldValue(key, out value, defaultValue);
        return value;
    }

    public int GetConfigInt(string key, int defaultValue)
    {
        int value;
        Config.FieldValue(key, out value, defaultValue);
        return value;
    }

    public string GetConfigString(string key, string defaultValue)
    {
        string value;
        Config.FieldValue(key, out value, defaultValue);
        return value;
    }

    /// <summary>
    /// Before any config arrives every value reads as its default.
    /// </summary>
    private JSONObject Config
    {
        get { return configData ?? new JSONObject(); }
    }
}

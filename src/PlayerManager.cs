/*
 * Keeps the player's server-side state. OnAPIResponse rebuilds the feature lock flags from any
 * feature_locks field and passes any user_data to UpdateUserData, which stores it with its flags
 * and user ID, records the level and broadcasts update messages. Feature checks, save data and the
 * reset flow then read what those responses stored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using System.Linq.Expressions;

public delegate void TCombatTypeCallback(int type);

public class PlayerManager : GameManager
{

    /// <summary>
    /// Maps a feature name to true when the feature is unlocked. It is null until a response with
    /// feature_locks arrives, and each such response replaces it as a whole.
    /// </summary>
    Dictionary<string, bool> featureLocks;

    protected float refreshTimer;
    protected bool needRefresh;

    public string UserID = string.Empty;

    public System.Action ResetRead;

    public ServiceUserData UserData { get; private set; }
    public ServiceUserFlagData Flags { get; private set; }
    public bool hasKongCreds { get; private set; }

    public int Level { get { return UserData == null ? 0 : UserData.Level; } }

    public int BoostLevel { get; set; }



    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }


    public override void OnAPIResponse(JSONObject json)
    {
        //update feature locks
        if ( json.HasField("feature_locks") )
        {
            featureLocks = new Dictionary<string, bool>();
            JSONObject jsonFeatLock = json.GetField("feature_locks");
            foreach (string key in jsonFeatLock.keys)
            {
                // A value above zero is stored as unlocked; any other value is stored as locked.
                featureLocks[key] = jsonFeatLock.ToJSONInt(key, (int)0) > 0;
            }
        }

        ServiceUserData newUserData;
        if ( json.FieldValue("user_data", out newUserData) )
        {
            bool suppressCelebration = false;
            if ( json.GetField("request").ToJSONString("message", string.Empty) == "init" )
                suppressCelebration = true;
            UpdateUserData(newUserData, suppressCelebration);
        }
    }


    public override void AppendSaveData(JSONObject saveData)
    {
        // Writes {"player":{"xp":...}} into saveData, so UserData must be set before saving.
        JSONObject player = new JSONObject(JSONObject.Type.OBJECT);
        player.AddField("xp", UserData.XP);
        saveData.AddField("player", player);
    }

    //feature lock
    public void setFeatureLock(string feature, bool locked)
    {
        featureLocks[feature] = !locked;
    }


    public bool isFeatureLocked(string feature)
    {
        // A null map and an unknown feature both count as locked.
        if (featureLocks == null)
            return true;

        bool result;
        if (!featureLocks.TryGetValue(feature, out result))
            return true;

        return !result;
    }



    public void UpdateUserData(ServiceUserData data, bool updateProgress = false)
    {
        UserData = data;
        if ( data != null )
        {
            UserID = UserData.UserID;
        }
        Flags = data != null ? data.Flags : null;
        Debug.Log("user data updated");

        // Null data clears UserData and Flags but keeps the previous UserID, and it returns before
        // recording the level or broadcasting anything.
        if (data == null)
            return;

        Managers.GameServices.recordVillageLevel(Level);
        Messenger.Broadcast("PLAYER_SETTING_UPDATED");
        Messenger.Broadcast("PLAYER_DATA_UPDATED");
    }



    //Get update for UserFlag sets
    void OnUserFlagSet(APIResponse response)
    {
        Messenger.Broadcast("PLAYER_SETTING_UPDATED");
    }

    public void SetCombatType(int combatType) {
        UserData.InjectTestData<int>(() => UserData.CombatType, combatType);
    }
    void OnSetCombatType(APIResponse inResponse)
    {
        inResponse.ReportErrors("Failed to set combat type.");
    }

    public void TriggerReset()
    {
        Managers.Item.ResetItems();
        Managers.Progression.HandleReset();
        Managers.Stats.IncrementStatistic("total_resets", 1);

        // The save string is built after the item, progression and stats resets, so the service
        // receives the post-reset state. MarkAsSaved then clears SaveManager's dirty time and
        // restarts its save timer.
        StartCoroutine(Service.TriggerReset(Managers.Save.GetSaveDataString()));
        Managers.Save.MarkAsSaved();
    }
}

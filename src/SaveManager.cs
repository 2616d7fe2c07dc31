/*
 * Saves game state through the service in three cases: more than 5 seconds after MarkDirty, once
 * kSaveDelay seconds have passed since the last save, and whenever the app pauses or quits.
 * GetSaveDataString serialises every manager's save data plus the items as Base64 of UTF-8 JSON.
 */
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

public class SaveManager : GameManager
{
    private float lastSaveTime;
    private float kSaveDelay = 30.0f;
    private float kSaveDirtyDelay { get { return 5.0f; } }

    /// <summary>
    /// Null or infinity means nothing is dirty; with infinity, the elapsed time is negative
    /// infinity and never exceeds the delay.
    /// </summary>
    private float? lastDirtyTime = float.PositiveInfinity;

    public bool IsSavingAllowed = true;

    public void MarkDirty()
    {
        lastDirtyTime = Time.realtimeSinceStartup;
    }

    public void MarkAsSaved()
    {
        lastDirtyTime = null;
        lastSaveTime = Time.realtimeSinceStartup;
    }

    public override void Startup()
    {
        _status = TManagerStatus.Started;

        lastSaveTime = Time.realtimeSinceStartup;

        Messenger.AddListener("CONFIG_DATA_UPDATED", OnConfigDataUpdated);
        OnConfigDataUpdated();
    }

    // Shutdown the manager safely
    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
        Messenger.RemoveListener("CONFIG_DATA_UPDATED", OnConfigDataUpdated);
    }

    // Update is called once per frame
    void Update ()
    {
        // && binds tighter than ||, so this reads as (dirty for more than 5 s) or (more than
        // kSaveDelay since the last save). If SaveState returns early, neither time is updated, so
        // the save is tried again every frame.
        if (lastDirtyTime.HasValue && (Time.realtimeSinceStartup - lastDirtyTime.Value) > kSaveDirtyDelay
            || (Time.realtimeSinceStartup - lastSaveTime) > kSaveDelay)
        {
            SaveState();
        }
    }

    void OnConfigDataUpdated()
    {
        // Replaces the initial 30 with the config value, defaulting to 45 seconds; Startup calls
        // this once so the config value applies from the start.
        kSaveDelay = Managers.App.GetConfigFloat("save_delay", 45.0f);
    }

    void OnApplicationPause( bool pause )
    {
        SaveState();
    }

    void OnApplicationQuit()
    {
        SaveState();
    }

    public string GetSaveDataString()
    {
        JSONObject saveData = new JSONObject(JSONObject.Type.OBJECT);
        AbstractManagers.GatherSaveData(saveData);
        saveData.AddField("items", Managers.Item.GetSaveData());

        string stringData = saveData.ToString();
        byte[] byteData = System.Text.Encoding.UTF8.GetBytes(stringData);
        return System.Convert.ToBase64String(byteData);
    }

    public void SaveState()
    {
        if ( Managers.Player.Status != TManagerStatus.Started )
            return;
        if (!IsSavingAllowed)
            return;

        MarkAsSaved();
        StartCoroutine(Service.SaveState(null));
    }
}

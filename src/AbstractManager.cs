/*
 * Base component for managers. Subclasses must supply PreInit, Startup and Shutdown, set _status
 * themselves, and may override the empty API-response and save-data hooks.
 */
using UnityEngine;
using DorvaDex.Data;

public enum TManagerStatus
{
    Uninitialized,
    Started,
    Initializing,
    Shutdown
}

public abstract class AbstractManager : MonoBehaviour, IManager
{
    protected TManagerStatus _status;

    public TManagerStatus Status { get { return _status; } }

    public abstract void PreInit();
    public abstract void Startup();
    public abstract void Shutdown();

    public virtual void OnAPIResponse(JSONObject json) { }

    public virtual void AppendSaveData(JSONObject saveData) { }
}

using UnityEngine;
using DorvaDex;
using DorvaDex.Data;

/// <summary>
/// Started comes before Initializing, so integer comparisons follow this order.
/// </summary>
public enum TManagerStatus
{
    Uninitialized,
    Started,
    Initializing,
    Shutdown
}

public interface IManager
{
    TManagerStatus Status { get; }
    void PreInit();
    void Startup();
    void Shutdown();
    void OnAPIResponse( JSONObject json );
    void AppendSaveData( JSONObject saveData );
}

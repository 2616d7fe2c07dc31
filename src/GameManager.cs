/*
 * Defines the manager contract and a MonoBehaviour base that gives every manager one shared
 * service client and keeps its credentials current. PreInit creates that client once for all
 * subclasses. Each instance listens for credential updates from Awake until OnDestroy and passes
 * the authenticated user ID and password to the client.
 */
using DorvaDex.Data;
using UnityEngine;
using kMessage = Message;

public interface IManager
{
    TManagerStatus Status { get; }
    void PreInit();
    void Startup();
    void Shutdown();
    void OnAPIResponse(JSONObject json);
    void AppendSaveData(JSONObject saveData);
}

public abstract class GameManager : MonoBehaviour, IManager
{
    protected TManagerStatus _status;

    /// <summary>
    /// Static, so all managers share one client, which stays null until some manager runs PreInit.
    /// </summary>
    private static GameService _service = null;
	protected static GameService Service {
		get {
			return _service;
		}
	}

    public TManagerStatus Status { get { return _status; } }

    // Allow the user to describe the manager in the Unity editor (use
    // property is not picked up by the game object inspector)
    public string DisplayName = "Manager";

    public GameManager()
	{
        _status = TManagerStatus.Uninitialized;
	}

    public virtual void PreInit()
    {
        if(_service == null)
        {
            _service = new GameService(AppInfo.SynapseServerUrl);
        }
    }

    public virtual void OnAPIResponse(JSONObject json)
    {
    }

    public virtual void AppendSaveData(JSONObject saveData)
    {
    }

    public abstract void Startup();
    public abstract void Shutdown();

    /// <summary>
    /// Subclasses that override Awake or OnDestroy must call the base version so the listener is
    /// added and removed in pairs.
    /// </summary>
    protected virtual void Awake()
    {
        Messenger.AddListener("CREDENTIALS_UPDATED", OnCredentialsUpdated);
    }

    protected virtual void OnDestroy()
    {
        Messenger.RemoveListener("CREDENTIALS_UPDATED", OnCredentialsUpdated);
    }

    protected virtual void OnCredentialsUpdated()
    {
        if(Service == null)
        {
            PreInit();
        }
        Service.SetCredentials(Managers.Authentication.UserID, Managers.Authentication.Password);
    }
}

/*
 * Popup shown when the connection drops. On start it chooses a message by whether the managers
 * were ready, then shuts them down. Retry pings the server URL. A reachable, non-empty reply
 * closes all popups and restarts the game; anything else restores the button.
 */
using System.Collections;
using DorvaDex;
using DorvaDex.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LostConnectionController : GenericPopup
{    
    private const string CONNECTION_LOST = "The cove has fallen off the grid. Not to worry, confirm your internet connection and reconnect.";
    private const string CONNECTION_NOT_FOUND = "We were unable to locate the cove. Not to worry, confirm your internet connection and reconnect.";
    private const string RECONNECTING = "Reconnecting...";
    private const string CONNECTED = "Connected!";
    private const string RECONNECT = "Reconnect";
    
    [Header("Lost Connection Controller")]
    public TextMeshProUGUI MessageText;
    public TextMeshProUGUI RetryText;
    public Button RetryButton;
    
    public static string ResourcePath { get { return "Popups/Reconnect Popup"; } }
    
    protected override void Start()
    {
        RetryText.text =  RECONNECT;
        if(DorvaDex.AbstractManagers.IsReady){
            MessageText.text = CONNECTION_LOST;
        }
        else{
            MessageText.text = CONNECTION_NOT_FOUND;
        } 
        // Shuts down every manager as soon as the popup starts, so play resumes only through the
        // restart in ConnectRoutine.
        DorvaDex.AbstractManagers.ForceShutdown();
    }
    
    public void OnRetry()
    {
        StartCoroutine(ConnectRoutine());
    }
    
    private IEnumerator ConnectRoutine()
    {
        // Disabling the button and its image blocks a second retry while a request is in flight.
        RetryButton.enabled = false;
        RetryButton.image.enabled = false;
        RetryText.text = RECONNECTING;
        
        // Waiting one frame lets "Reconnecting..." draw before the request starts.
        yield return null;
        
        // Check if we can pingback to our servers
        WWW www = new WWW(AppInfo.SynapseServerUrl);
        yield return www;
        
        // All three must hold: the device reports a network, the request has no error, and at
        // least one byte arrived.
        if (Application.internetReachability != NetworkReachability.NotReachable && string.IsNullOrEmpty(www.error) && www.bytesDownloaded > 0)
        {
            // Provide feedback
            RetryText.text = CONNECTED;
            
            // Close
            gameObject.SetActive(false);
            Managers.Canvas.FlushAllPopups();
            
            // Restart
            Startup.RestartGame();
        }
        else
        {
            RetryButton.enabled = true;
            RetryButton.image.enabled = true;
            RetryText.text =  RECONNECT;
        }
    }
}

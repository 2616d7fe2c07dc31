/*
 * Manages scene-based screens, the fade-to-black overlay and camera lookup. NavigateTo picks a
 * scene for a TScreen and starts LoadScreen, which fades to black, loads the scene and optionally
 * MainHUD, fades back and only then updates the current screen. _isLoading blocks further
 * navigation during that whole sequence, and also from Startup until all managers are ready. Fades
 * run as iTween value tweens that call back into this object by method name, and isFading stays
 * set until they finish. The remaining methods are popup, picking and canvas helpers.
 */
using UnityEngine;
using System.Collections;
using System;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalveLor;

public class ScreenManager : GameManager
{
    [SerializeField] private Image FadeToBlackBG;
    [SerializeField] private Animation transition;
    public WidgetTooltip Tooltip;

    private Camera _cam;
    /// <summary>
    /// Keeps a cached main camera and drops it when its object becomes inactive. It then falls back
    /// to Camera.main, and after that to the first scene camera that is neither UI-like nor the
    /// cached UI camera; it returns null when no camera qualifies.
    /// </summary>
    public Camera ActiveCamera 
    {
        get
        {
            if ( _cam != null && !_cam.gameObject.activeInHierarchy )
                _cam = null;
            if ( _cam == null )
                _cam = Camera.main;
            if ( _cam == null )
            {
                Camera[] camList = FindObjectsOfType<Camera>();
                foreach (Camera cam in camList)
                {
                    if ( !IsCameraUI(cam) && cam != _uiCamera )
                    {
                        _cam = cam;
                        break;
                    }
                }
            }
            return _cam; 
        }
    }

    /// <summary>
    /// UI-like means orthographic, active in the hierarchy and rendering the UI layer. If no layer
    /// is named UI, NameToLayer returns -1 and C# masks the shift count, so the test checks bit 31.
    /// </summary>
    private static bool IsCameraUI( Camera inCamera )
    {
        return inCamera.orthographic
            && inCamera.gameObject.activeInHierarchy
            && (( (1 << LayerMask.NameToLayer("UI")) & inCamera.cullingMask) != 0);
    }

    private Camera _uiCamera;
    /// <summary>
    /// Searches the active camera and its children first, so a UI camera placed under the main
    /// camera wins, and then every camera in the scene. The result is cached until its object
    /// becomes inactive.
    /// </summary>
    public Camera UICamera 
    {
        get
        {
            if ( _uiCamera != null && !_uiCamera.gameObject.activeInHierarchy )
                _uiCamera = null;
            if ( _uiCamera == null && ActiveCamera != null )
            {
                Camera[] camList = ActiveCamera.GetComponentsInChildren<Camera>();
                foreach (Camera cam in camList)
                {
                    if (IsCameraUI(cam))
                    {
                        _uiCamera = cam;
                        break;
                    }
                }
            }
            if ( _uiCamera == null )
            {
                Camera[] camList = FindObjectsOfType<Camera>();
                foreach (Camera cam in camList)
                {
                    if (IsCameraUI(cam))
                    {
                        _uiCamera = cam;
                        break;
                    }
                }
            }
            return _uiCamera;
        }
    }

    public TScreen CurrentScreen { get { return _curScreen; } }
    private bool isFading;
    public bool IsFading{ get { return isFading; } }

    public float ScreenWidth { get; private set; }
    public float ScreenHeight { get; private set; }
    public Dictionary<string, string> ScreenParams { get; set; }

    TScreen _curScreen;
    TScreen _nextScreen;

    bool _isLoading;

    KeyboardUtil keyboard;

    float LoadingFadeTime = 0.25f;

    bool _uiLocked;

    /// <summary>
    /// Per-navigation switches read by NavigateTo and LoadScreen. LoadSelf lets the current screen
    /// be reloaded, and IsAdditive is passed through to the scene load.
    /// </summary>
    public class ScreenLoadOptions
    {
        public bool IsAdditive = false;
        public bool LoadSelf = false;
        public bool ShowFade = true;
        public bool HideFade = true;
        public bool ShowHUD = true;
        public bool FlushPopups = true;
    }

    /// <summary>
    /// Shared instance used by the one-argument NavigateTo, so changing its fields changes every
    /// default navigation.
    /// </summary>
    static ScreenLoadOptions kDefaultScreenLoadOptions = new ScreenLoadOptions();


    protected override void Awake()
    {
        // Screen size is read once, from the camera's pixel size at Awake, and is not updated
        // afterwards.
        if ( ActiveCamera )
        {
            ScreenWidth = ActiveCamera.pixelWidth;
            ScreenHeight = ActiveCamera.pixelHeight;
        }

        if ( FadeToBlackBG )
        {
            // Starts fully transparent so that HideFadeToBlack finishes at once and the overlay
            // begins clear.
            FadeToBlackBG.color = FadeToBlackBG.color.WithAlpha(0.0f);
        }
    }

    public override void Startup()
    {
        // Sets _isLoading so NavigateTo refuses requests until WaitForReady clears it once all
        // managers report ready.
        ShowLoading();

        StartCoroutine(WaitForReady());
        _status = TManagerStatus.Started;

        keyboard = new KeyboardUtil();
    }

    void Update()
    {
        if ( keyboard != null )
            keyboard.Update();
    }

    public override void Shutdown()
    {
        _isLoading = false;

        isFading = false;
        _curScreen = TScreen.None;
        _nextScreen = TScreen.None;

        HideFadeToBlack();
        HideLoading();

        _status = TManagerStatus.Shutdown;
    }

    IEnumerator WaitForReady()
    {
        while (!AbstractManagers.IsReady)
            yield return 0;
        HideLoading();
    }

    public bool NavigateTo(TScreen inScreen)
    {
        return NavigateTo(inScreen, kDefaultScreenLoadOptions);
    }

    public bool NavigateTo(TScreen inScreen, ScreenLoadOptions inOptions)
    {
        if ( _isLoading || !AbstractManagers.IsReady )
            return false;

        // _nextScreen is assigned only after the loading/ready guard passes.
        _nextScreen = inScreen;
        
        // By this point _nextScreen already holds the requested screen, even when this same-screen
        // check then rejects the call.
        if ( !inOptions.LoadSelf )
        {
            if ( _curScreen == inScreen )
                return false;
        }
        else
        {
            // A reload unloads WorldMap before the switch, whatever the target screen is.
            SceneManager.UnloadScene("WorldMap");
        }

        // A TScreen value without a case loads nothing, yet the call still returns true.
        switch( _nextScreen )
        {
            case TScreen.Home:
                StartCoroutine(LoadScreen("WorldMap", inOptions));
                break;
            case TScreen.Intro:
                StartCoroutine(LoadScreen("intro", inOptions));
                break;
                
            case TScreen.SplashScreen:
                StartCoroutine(LoadScreen("SplashScreen", inOptions));
                break;
        }

        return true;
    }

    IEnumerator LoadScreen(string inSceneName, ScreenLoadOptions inOptions)
    {
        float startTime = Time.time;
        _isLoading = true;
        Messenger.Broadcast("SCREEN_NAVIGATING_AWAY");
        // Waits until the overlay is fully black so the scene swap happens behind it.
        if ( inOptions.ShowFade )
        {
            ShowFadeToBlack(false);
            while (isFading)
                yield return null;
        }
        while (!AbstractManagers.IsReady)
            yield return null;
        
        if ( inOptions.FlushPopups )
            Managers.Canvas.FlushAllPopups();

        // Loads the appropriate screen file.
        Scene screenScene = SceneManager.GetSceneByName(inSceneName);
        // A scene that is already loaded is not loaded again, whereas the HUD below is loaded
        // additively every time ShowHUD is set.
        if ( !screenScene.isLoaded )
            yield return AbstractManagers.AssetBundles.LoadScene(inSceneName, (int)BundleMode.Place, inOptions.IsAdditive);

        if ( inOptions.ShowHUD )
        {
            yield return AbstractManagers.AssetBundles.LoadScene("MainHUD", (int)BundleMode.Place, true);
        }

        if ( inOptions.HideFade )
        {
            HideFadeToBlack();

            while (isFading)
                yield return null;
        }

        Managers.Initialization.Refresh();
        Resources.UnloadUnusedAssets();
        // The current screen changes only after loading and the fade-out finish, and _isLoading is
        // set for the duration of this coroutine.
        _curScreen = _nextScreen;
        _nextScreen = TScreen.None;
        _isLoading = false;
        Messenger.Broadcast("SCREEN_LOADED");
        // Time.time is scaled time, so the logged duration depends on Time.timeScale.
        Debug.Log("Loading screen " + inSceneName + " took " + (Time.time - startTime) + " seconds");
    }

    /// <summary>
    /// Shows the loading cover.
    /// </summary>
    void ShowLoading()
    {
        _isLoading = true;
    }

    /// <summary>
    /// Hides the loading cover.
    /// </summary>
    void HideLoading()
    {
        _isLoading = false;
    }

    /// <summary>
    /// Shows fade to black.
    /// </summary>
    /// <param name='immediate'>
    /// If set to <c>true</c> immediate.
    /// </param>
    public void ShowFadeToBlack( bool immediate = false )
    {
        // Immediate mode jumps straight to alpha 1, so the check below completes the fade at once
        // without a tween.
        if(immediate == true) {
            FadeToBlackBG.gameObject.SetActive(true);
            FadeToBlackBG.color = FadeToBlackBG.color.WithAlpha(1);
        }

        if (FadeToBlackBG.color.a == 1) {
            FadeToBlackComplete();
        }
        else {
            isFading = true;
            FadeToBlackBG.gameObject.SetActive(true);
            // iTween calls FadeToBlackCallBack on each step and FadeToBlackComplete at the end, by
            // name on this object. Renaming either method stops the fade from updating or
            // finishing, and the tween always starts from alpha 0.
            Hashtable table = new Hashtable();
            table.Add("from", 0);
            table.Add("to", 1);
            table.Add("time", LoadingFadeTime);
            table.Add("onupdate", "FadeToBlackCallBack");
            table.Add("oncomplete", "FadeToBlackComplete");

            iTween.ValueTo(gameObject, table);
        }
    }

    /// <summary>
    /// Hides fade to black.
    /// </summary>
    public void HideFadeToBlack()
    {
        // An overlay that is already transparent or hidden finishes at once, which clears
        // isFading.
        if (FadeToBlackBG.color.a == 0 || !FadeToBlackBG.gameObject.activeInHierarchy) {
            FadeToBlackComplete();
        }
        else {
            isFading = true;
            FadeToBlackBG.gameObject.SetActive(true);
            Hashtable table = new Hashtable();
            table.Add("from", 1);
            table.Add("to", 0);
            table.Add("time", LoadingFadeTime);
            table.Add("onupdate", "FadeToBlackCallBack");
            table.Add("oncomplete", "FadeToBlackComplete");

            iTween.ValueTo(gameObject, table);
        }
    }

    /// <summary>
    /// Fades to black call back.
    /// </summary>
    /// <param name='newValue'>
    /// New value.
    /// </param>
    private void FadeToBlackCallBack(float newValue) {
        // Replaces the whole colour, so the overlay is black whatever colour the inspector gave
        // it.
        Color newColor = new Color(0, 0, 0, newValue);
        FadeToBlackBG.color = newColor;
    }

    /// <summary>
    /// Fades to black complete.
    /// </summary>
    private void FadeToBlackComplete() {
        isFading = false;

        // Only a fully transparent overlay is deactivated; after a fade to black it stays active.
        if (FadeToBlackBG.color.a == 0) {
            FadeToBlackBG.gameObject.SetActive(false);
        }
    }
    
    public void NavigateBack()
    {

        // Show a confirmation popup.
       ConfirmationPopup popup = ResourcePopup.StaticLoadAndOpenPopup<ConfirmationPopup>();
       // Cancel passes no callback; OK calls confirmQuit.
       popup.Initialize ("Quit", "Do you want to quit?", confirmQuit, null, "OK", "Cancel");
    }

    void confirmQuit()
    {
        Application.Quit();
    }

    #region Utility Functions
    
    /// <summary>
    /// Say the specified message.
    /// </summary>
    /// <param name='message'>
    /// Message.
    /// </param>
    public void Say( string message )
    {
        Say (string.Empty, message);
    }

    /// <summary>
    /// Say the specified title and message.
    /// </summary>
    /// <param name='title'>
    /// In title.
    /// </param>
    /// <param name='message'>
    /// In message.
    /// </param>
    public void Say( string title, string message )
    {
        Say (title, message, null);
    }

    /// <summary>
    /// Say the specified title, message and closeCallback.
    /// </summary>
    /// <param name='title'>
    /// In title.
    /// </param>
    /// <param name='message'>
    /// In message.
    /// </param>
    /// <param name='closeCallback'>
    /// In close callback.
    /// </param>
    public void Say( string title, string message, System.Action closeCallback )
    {
        MessagePopup popup = ResourcePopup.StaticLoadAndOpenPopup<MessagePopup>();
        // Every Say overload ends here, and the popup receives only the message and the callback.
        popup.Initialize ( message, closeCallback );
    }

    public static T PickComponent<T>(Vector2 screenPos, Camera camera = null) where T : Component
    {
        // Falls back to Camera.main when no camera is given.
        if (camera == null)
            camera = Camera.main;
        Ray cursorRay = camera.ScreenPointToRay(screenPos);
        RaycastHit[] hits = Physics.RaycastAll(cursorRay, Mathf.Infinity);
        T pickedObj = null;
        T nearestObj = null;
        float nearestDist = Mathf.Infinity;
        for (int i = 0; i < hits.Length; ++i)
        {
            RaycastHit thisHit = hits[i];
            // RaycastAll returns hits in no particular order, so the loop keeps the nearest hit
            // whose collider's own object has a T and skips the rest.
            pickedObj = thisHit.collider.GetComponent<T>();
            if (pickedObj != null && thisHit.distance < nearestDist)
            {
                nearestObj = pickedObj;
                nearestDist = thisHit.distance;
            }
        }

        return nearestObj;
    }

    public bool IsInputOverEventSystem()
    {
        // Checks both the mouse pointer and touch 0; EventSystem.current must exist.
        if (EventSystem.current.IsPointerOverGameObject() || EventSystem.current.IsPointerOverGameObject (0))
        {
            return true;
        }

        return false;
    }

    public void AttachCamerasToCanvases()
    {
        Canvas[] cams = FindObjectsOfType<Canvas>();
        
        foreach(Canvas c in cams)
        {
            // Every canvas in the scene gets Camera.main, not ActiveCamera.
            c.worldCamera = Camera.main;
        }
    }
    #endregion

}

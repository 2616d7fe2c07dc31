/*
 * Central registry that exposes game managers as static properties tagged with Manager attributes.
 * Stages 0–2 mark the priority managers, the rest start on first load, and IAP is built by
 * InitPlatformPurchaseManager. It adds a Kongregate login wait to the base login wait and clears
 * it when the account-change broadcast arrives. It routes Escape to quitting a mission, closing
 * the top popup or navigating back. It restarts the game by destroying all loaded root objects,
 * shutting managers down and loading a restart scene.
 */
using System;
using Kongregate;
using UnityEngine;
using DorvaDex;
using DorvaDex.Data;
using UnityEngine.SceneManagement;

public class Managers : AbstractManagers
{
    #region priority managers
    
    [Manager(InitStageArg = 0)]
    public static AppManager App { get; private set; }
    
    [Manager(InitStageArg = 0)]
    public static ScreenManager ScreenMgr { get; private set; }

    [Manager(InitStageArg = 0)]
    public static CanvasManager Canvas { get; private set; }

    [Manager(InitStageArg = 0)]
    public static AnalyticsManager Analytics { get; private set; }
    
    [Manager(InitStageArg = 1)]
    public static AuthenticationManager Authentication { get; private set; }

    [Manager(InitStageArg = 2)]
    public static InitializationManager Initialization { get; private set; }

    #endregion    

    #region on first load start managers

    [Manager]
    public static GameServicesManager GameServices { get; private set; }
    
    [Manager]
    public static PlayerManager Player { get; private set; }

    [Manager]
    public static ItemManager Item { get; private set; }

    [Manager]
    public static HeroManager Hero { get; private set; }

    [Manager]
    public static GeneratorUpgradeManager GeneratorUpgrade { get; private set; }

    [Manager]
    public static BuildingUpgradeManager BuildingUpgrade { get; private set; }

    [Manager]
    public static ActionManager Action { get; private set; }

    [Manager]
    public static GeneratorManager Generator { get; private set; }
    
    [Manager]
    public static StoreManager Store { get; private set; }

    [Manager]
    public static AudioManager Audio { get; private set; }

    [Manager]
    public static ExperimentManager Experiments { get; private set; }

    [Manager]
    public static SaveManager Save { get; private set; }

    [Manager]
    public static ProgressionManager Progression { get; private set; }
    
    [Manager]
    public static NotificationManager Notification { get; private set; }

    [Manager]
    public static TutorialManager Tutorial { get; private set; }
    
    [Manager]
    public static IronSourceManager Ads { get; private set; }

    [Manager]
    public static BoostManager Boost { get; private set; }

    [Manager]
    public static WorldMapManager World { get; private set; }

    [Manager]
    public static StatisticsManager Stats { get; private set; }

    [Manager]
    public static AchievementManager Achievement { get; private set; }

    [Manager]
    public static QuestManager Quests { get; private set; }

    [Manager]
    public static MissionManager Missions { get; private set; }
    
    [Manager]
    public static EventManager Events { get; private set; }

	[Manager]
    public static RewardsManager Rewards { get; private set; }

    [Manager(CustomHookup = "InitPlatformPurchaseManager")]
    public static IPurchaseManager IAP { get; private set; }

    /// <summary>
    /// Set by the mobile login paths, and on web only for Kong web builds; cleared by OnKongLogged
    /// or OnKongLoginFailed.
    /// </summary>
    private static bool isWaitingForKongLoginAttempt = false;
    
    /// <summary>
    /// OnKongLogged clears the wait when KongregateGameObject broadcasts KONGREGATE_ACCOUNT_CHANGE.
    /// </summary>
    void Start()
    {
        Messenger.AddListener("KONGREGATE_ACCOUNT_CHANGE", OnKongLogged);
    }
    
    void OnDestroy()
    {
        Messenger.RemoveListener("KONGREGATE_ACCOUNT_CHANGE", OnKongLogged);
    }
    
    protected override bool IsWaitingForLogins
    {
        // Login counts as pending while either the base logins or the Kongregate attempt are
        // outstanding.
        get { return base.IsWaitingForLogins || Managers.isWaitingForKongLoginAttempt; }
    }
    
    protected override string _UserID { get { return Managers.Authentication.UserID; } }
    protected override string _Password { get { return Managers.Authentication.Password; } }
    
    protected override void BeginLogin_iPhone()
    {
        base.BeginLogin_iPhone();

        isWaitingForKongLoginAttempt = true;
    }

    protected override void BeginLogin_Android()
    {
        base.BeginLogin_Android();

        isWaitingForKongLoginAttempt = true;
    }

    protected override void BeginLogin_Webplayer()
    {
        base.BeginLogin_Webplayer();

        if (AppManager.IsKongWebBuild == true)
        {
            isWaitingForKongLoginAttempt = true;
        }
    }

    /// <summary>
    /// Returns the IAPDroidManager component on this object as the purchase manager, or null if the
    /// component is absent.
    /// </summary>
    IPurchaseManager InitPlatformPurchaseManager()
    {
        IAPDroidManager iapDroidManager = GetComponent<IAPDroidManager>();
    
        return iapDroidManager as IPurchaseManager;
    }

    public void OnKongLogged()
    {
        isWaitingForKongLoginAttempt = false;
    }

    public void OnKongLoginFailed()
    {
        isWaitingForKongLoginAttempt = false;
    }
    
    // Catch the "back button" key
    void Update()
    {
        // Handled in priority order: an active mission, then the topmost popup, then back
        // navigation. The key is ignored while the tutorial shows.
        if (Input.GetKeyDown(KeyCode.Escape) == true && !Managers.Tutorial.isTutShowing)   // No "back out" during the tutorial.
        {
            if(Managers.Missions.IsMissionActive() == true)
            {
                DorvaDex.SynapseBehaviourSingleton<MissionMapController>.Instance.RequestQuit();
            }
            else if (Managers.Canvas.IsAnyPopupOpen() == true)
            {
                Managers.Canvas.TopMostPopup.OnClickExit();
            }
            else
            {
                Managers.ScreenMgr.NavigateBack();
            }
        }
    }
    
    /// <summary>
    /// A lost connection opens a canvas popup rather than loading a scene.
    /// </summary>
    protected override void LoadLostConnectionScene()
    {
        Canvas.OnLostConnection();
    }

    #endregion
    
    /// <summary>
    /// Does nothing before the managers are ready.
    /// </summary>
    public static void RestartGame()
    {
        if (AbstractManagers.IsReady)
        {
            (AbstractManagers.instance as Managers).Restart();
        }
    }
    
    [ContextMenu("Restart Game")]
    protected void Restart()
    {
        Debug.Log("Restarting Game");
        
        // Destroys the root objects of every loaded scene; Unity carries out Destroy at the end of
        // the frame.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.isLoaded)
            {
                var rootObjects = scene.GetRootGameObjects();
                foreach (GameObject obj in rootObjects)
                {
                    Destroy(obj);
                }
            }
        }
        
        // Destroy our managers
        ForceShutdown();
        
        // Unity applies LoadScene on the next frame, so ForceStartup runs before the scene switch
        // completes.
        SceneManager.LoadScene("RestartLoader");
        
        // Start managers
        ForceStartup();
    }
}

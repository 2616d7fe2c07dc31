/*
 * Reports player milestones to Unity's Social API, which Google Play Games backs once activated,
 * as achievement percentages and leaderboard scores. AuthenticateGooglePlayGames has to succeed
 * first, because recordProgress and recordScore send nothing while Social.localUser is
 * unauthenticated. Each public record method turns a game value into a percentage per achievement
 * and passes it through recordProgress. Leaderboard values pass through recordScore. Login state
 * carries across sessions in the PlayerPrefs key GPGStartup.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class GameServicesManager : GameManager
{
    private const string STAT_CHAPTER        = "chapter_stat";
    private const string STAT_PVP_RANK       = "pvp_stat";
    private const string STAT_COMBOS_RESEARCHED = "research_stat";
    private const string STAT_UPGRADE_LEVEL  = "upgrade_stat";
    private const string STAT_FUSION_LEVEL   = "fusion_stat";

    // Completed achievements
    private const string ACHIEVEMENT_BUILD_WELL         = "CgkIt8SPytwCEAIQAQ";
    private const string ACHIEVEMENT_BUILD_STORAGE      = "CgkIt8SPytwCEAIQAg";
    private const string ACHIEVEMENT_BUILD_RADIO        = "CgkIt8SPytwCEAIQAw";
    private const string ACHIEVEMENT_GARDEN_LV5         = "CgkIt8SPytwCEAIQBA";
    private const string ACHIEVEMENT_PIER_LV10          = "CgkIt8SPytwCEAIQBQ";
    private const string ACHIEVEMENT_GENERATE_LV15      = "CgkIt8SPytwCEAIQBg";
    private const string ACHIEVEMENT_SURVIVOR_1         = "CgkIt8SPytwCEAIQBw";
    private const string ACHIEVEMENT_SURVIVOR_5         = "CgkIt8SPytwCEAIQCA";
    private const string ACHIEVEMENT_SURVIVOR_10        = "CgkIt8SPytwCEAIQCQ";
    private const string ACHIEVEMENT_SURVIVOR_15        = "CgkIt8SPytwCEAIQCg";
    private const string ACHIEVEMENT_SURVIVOR_20        = "CgkIt8SPytwCEAIQCw";
    private const string ACHIEVEMENT_VILLAGE_LV5        = "CgkIt8SPytwCEAIQDA";
    private const string ACHIEVEMENT_VILLAGE_LV10       = "CgkIt8SPytwCEAIQDQ";
    private const string ACHIEVEMENT_VILLAGE_LV20       = "CgkIt8SPytwCEAIQDg";
    private const string ACHIEVEMENT_VILLAGE_LV30       = "CgkIt8SPytwCEAIQDw";
    private const string ACHIEVEMENT_SAND_100M          = "CgkIt8SPytwCEAIQEA";
    private const string ACHIEVEMENT_GREEN_100M         = "CgkIt8SPytwCEAIQEQ";
    private const string ACHIEVEMENT_BLUE_100M          = "CgkIt8SPytwCEAIQEg";
    private const string ACHIEVEMENT_REPAIRED_BOAT      = "CgkIt8SPytwCEAIQEw";
    
    private const string LEADERBOARD_PVE_LEVEL           = "unused";
    private const string LEADERBOARD_PVP_WINS            = "unused";

    #region Overriden Methods

    /// <summary>
    /// Only marks the manager started; login is requested separately through
    /// AuthenticateGooglePlayGames.
    /// </summary>
    public override void Startup()
    {
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _status = TManagerStatus.Shutdown;
    }

    #endregion

    #region Achievements

    /// <summary>
    /// Calls to this method are dropped at compile time unless UNITY_ANDROID is defined, so other
    /// builds never activate Play Games or log in from here.
    /// </summary>
    [Conditional("UNITY_ANDROID")]
    public void AuthenticateGooglePlayGames()
    {
        // GPGStartup holds the login state: 0 means never tried, 1 means an attempt started
        // without a successful reply, and 2 means the last attempt succeeded.
        var status = PlayerPrefs.GetInt("GPGStartup", 0);
        Debug.Log("GPG has logged: " + status);

        // Enable plugins
        GooglePlayGames.PlayGamesPlatform.Activate();

        // if no tutorial is showing and no earlier login attempt is left unanswered, attempt a log in
        if (!Managers.Tutorial.isTutShowing && status != 1)
        {
        // Status 1 blocks later automatic attempts, so a single failed or unanswered login stops
        // every later session from retrying, while status 2 lets a signed-in player authenticate
        // again at each launch.
        Debug.Log("GPG attempting to login...");
        // The flag is written before the asynchronous call, so a session that ends mid-login still
        // counts as an unanswered attempt.
        PlayerPrefs.SetInt("GPGStartup", 1);
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("GPG got login response: " + success + " - ID " + ((UnityEngine.SocialPlatforms.IUserProfile)Social.localUser).id);
            if (success)
            {
                PlayerPrefs.SetInt("GPGStartup", 2);
            }
        });
        }
    }

    /// <summary>
    /// IDs 1, 4 and 10 complete at once, and IDs 2, 6 and 9 scale the level against a target of 5,
    /// 10 or 15. Any other ID reports nothing. Example: ID 2 at level 3 gives 100 * (3 / 5f) = 60.
    /// </summary>
    public void recordGeneratorBought(int id, int level)
    {
        switch (id)
        {
            case 1:
                recordProgress(ACHIEVEMENT_BUILD_WELL, 100f);
                break;
            
            case 4:
                recordProgress(ACHIEVEMENT_BUILD_STORAGE, 100f);
                break;
            
            case 10:
                recordProgress(ACHIEVEMENT_BUILD_RADIO, 100f);
                break;
            
            case 2:
                recordProgress(ACHIEVEMENT_GARDEN_LV5, 100f * (level / 5f));
                break;
            
            case 6:
                recordProgress(ACHIEVEMENT_PIER_LV10, 100f * (level / 10f));
                break;
            
            case 9:
                recordProgress(ACHIEVEMENT_GENERATE_LV15, 100f * (level / 15f));
                break;
        }
    }

    /// <summary>
    /// The first achievement is sent as 100 on every call. With a total of 7 the others get 140,
    /// 70, about 46.7 and 35, and values past 100 are passed on as computed.
    /// </summary>
    public void recordSurvivorTotal(int total)
    {
        recordProgress(ACHIEVEMENT_SURVIVOR_1, 100f);
        recordProgress(ACHIEVEMENT_SURVIVOR_5, 100f * (total / 5f));
        recordProgress(ACHIEVEMENT_SURVIVOR_10, 100f * (total / 10f));
        recordProgress(ACHIEVEMENT_SURVIVOR_15, 100f * (total / 15f));
        recordProgress(ACHIEVEMENT_SURVIVOR_20, 100f * (total / 20f));
    }

    /// <summary>
    /// Level 12 yields 240, 120, 60 and 40.
    /// </summary>
    public void recordVillageLevel(int level)
    {
        recordProgress(ACHIEVEMENT_VILLAGE_LV5, 100f * (level / 5f));
        recordProgress(ACHIEVEMENT_VILLAGE_LV10, 100f * (level / 10f));
        recordProgress(ACHIEVEMENT_VILLAGE_LV20, 100f * (level / 20f));
        recordProgress(ACHIEVEMENT_VILLAGE_LV30, 100f * (level / 30f));
    }

    /// <summary>
    /// The division is done in double and only then cast to float. Example: 5e7 gives 50, 5e-9 and
    /// 5e-19.
    /// </summary>
    public void recordSoftCurrency(double currency)
    {
        recordProgress(ACHIEVEMENT_SAND_100M, (float)(100f * (currency / 100000000d)));
        recordProgress(ACHIEVEMENT_GREEN_100M, (float)(100f * (currency / 1.00e18d)));
        recordProgress(ACHIEVEMENT_BLUE_100M, (float)(100f * (currency / 1.00e28d)));
    }

    public void recordBoatRepaired()
    {
        recordProgress(ACHIEVEMENT_REPAIRED_BOAT, 100f);
    }

    /// <summary>
    /// Logs the attempt, then skips sending while no user is authenticated or the id is empty. The
    /// callback only logs the result, so a failed report is neither retried nor returned to the
    /// caller.
    /// </summary>
    private void recordProgress(string id, float progress)
    {
        Debug.Log("Attempting to record progress id=" + id + " progress=" + progress);
        if (Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(id))
        {
            Social.ReportProgress(id, progress, (bool success) =>
            {
                Debug.Log("Record progress id=" + id + " progress=" + progress + " success=" + success);
            });
        }
    }

    #endregion

    #region Leaderboards

    public void recordPveLeaderboard(int levelsCompleted)
    {
        this.recordScore(LEADERBOARD_PVE_LEVEL, levelsCompleted);
    }

    public void recordPvpLeaderboard(int wins)
    {
        this.recordScore(LEADERBOARD_PVP_WINS, wins);
    }

    /// <summary>
    /// Uses the same gate as recordProgress. Social.ReportScore takes the score, widened to long,
    /// before the board id.
    /// </summary>
    private void recordScore(string id, int score)
    {
        Debug.Log("Attempting to record score id=" + id + " score=" + score);
        if (Social.localUser != null && Social.localUser.authenticated && !string.IsNullOrEmpty(id))
        {
            Social.ReportScore(score, id, (bool success) =>
            {
                Debug.Log("Record score id=" + id + " score=" + score + " success=" + success);
            });
        }
    }

    #endregion

    #region Stats

    private void recordStatProgress(string id, int statProgress)
    {

    }

    #endregion
}

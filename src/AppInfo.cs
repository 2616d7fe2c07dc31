/*
 * Holds per-app configuration in one ScriptableObject asset and exposes it through static getters
 * that read the last enabled instance. Most settings come in Dev/Live pairs, and the getters
 * choose between them with DevMode. Since DevMode returns false, they always yield the live field.
 * Build metadata comes from a cloud build manifest text asset, which is parsed once into a cached
 * dictionary. Every getter in the lower region looks up one key there and falls back to a fixed
 * placeholder.
 */
using UnityEngine;
using System.Collections.Generic;
using DorvaDex;
using DorvaDex.Data;
public class AppInfo : ScriptableObject
{          

    #region Singleton
    /// <summary>
    /// Returned by every manifest getter when the key is absent, including when no manifest asset
    /// was found.
    /// </summary>
    const string _ucbMissingField = "???";
    /// <summary>
    /// Not serialized, so it is false each time the asset loads. Only EnableStagingMode changes it.
    /// </summary>
    bool stagingMode;

    #region serialized
    [SerializeField] int client_version;
    [SerializeField] string assetUrl;//this is the urls for the bundles themselves, amazon doesn't allow downloads from a random url
    [SerializeField] string devUrl;
    [SerializeField] string liveUrl;
    [SerializeField] string stagingUrl;

    /// <summary>
    /// Paired fields are picked by the static getters below: the Dev member when DevMode is true,
    /// otherwise the live member.
    /// </summary>
    [SerializeField] string iapAndroidPublicKeyDev;
    [SerializeField] string iapAndroidPublicKey;
    [SerializeField] string appleIdKeyDev;
    [SerializeField] string appleIdKeyLive;

    [SerializeField] string _clientID;

    [SerializeField] string keenWriteKeyDev;
    [SerializeField] string keenWriteKeyLive;
    [SerializeField] string keenProductIdDev;
    [SerializeField] string keenProductIdLive;

    [SerializeField] int swrveIdAndroidDev;
    [SerializeField] int swrveIdAndroidLive;
    [SerializeField] int swrveIdIosDev;
    [SerializeField] int swrveIdIosLive;
    [SerializeField] string swrveKeyAndroidDev;
    [SerializeField] string swrveKeyAndroidLive;
    [SerializeField] string swrveKeyIosDev;
    [SerializeField] string swrveKeyIosLive;
    [SerializeField] string swrveSenderID;


    [SerializeField] int kongAppIdDev;
    [SerializeField] int kongAppIdLive;
    [SerializeField] string kongApiKeyDev;
    [SerializeField] string kongApiKeyLive;
    [SerializeField] string hockeyAppAndroidDev;
    [SerializeField] string hockeyAppAndroidLive;
    [SerializeField] string hockeyAppIosDev;
    [SerializeField] string hockeyAppIosLive;

    [SerializeField] string adjustGoogleAppToken;
    [SerializeField] string adjustGoogleSaleToken;
    [SerializeField] string adjustGoogleSession;
    [SerializeField] string adjustGoogleInstall;
    [SerializeField] string adjustIosAppToken;
    [SerializeField] string adjustIosSaleToken;
    [SerializeField] string adjustIosSession;
    [SerializeField] string adjustIosInstall;

    [SerializeField]
    public string iosDevBundle;
    [SerializeField]
    public string iosLiveBundle;
    [SerializeField]
    public string kongBundle;
    [SerializeField]
    public string googleDevBundle;
    [SerializeField]
    public string googleBundle;
    [SerializeField]
    public string amazonBundle;
    [SerializeField]
    public string webBundle;

    [SerializeField] string adxDev;
    [SerializeField] string adxLive;
    [SerializeField]
    public string appName;
    [SerializeField] string keyName;
    /// <summary>
    /// Stored as int and cast to uint by SteamAppID. A negative value would wrap, for example -1
    /// becomes 4294967295.
    /// </summary>
    [SerializeField]
    int steamAppID = 480;

    [SerializeField]
    public string packetZoomAppID;
    [SerializeField]
    public string packetZoomApiKey;
    #endregion

    //debugging variables
    [SerializeField] SynDebug.LocalPref_bool debug_DevMode = new SynDebug.LocalPref_bool("debug_DevMode", true);


    /// <summary>
    /// Every static getter dereferences this, so the asset must have been enabled before any of
    /// them is read, or a NullReferenceException follows.
    /// </summary>
    static AppInfo _instance = null;

    static AppInfo instance { get { return _instance; } }

    /// <summary>
    /// Each enabled AppInfo overwrites the static reference, so with several assets loaded the last
    /// one enabled wins.
    /// </summary>
    void OnEnable()
    {
        _instance = this;
    }
    #endregion

    ///Returns true if this is an Amazon Build - if false then this is a Google build
    static public bool IsAmazonBuild { get { return false; } }    


    /// <summary>
    /// Fixed at false. Every DevMode-based choice resolves to its live branch, so AdjustLogLevel
    /// gives "info" and AdjustEnvironment gives "production".
    /// </summary>
    public static bool DevMode { get { return false; } }
    public static bool StagingMode { get { return instance.stagingMode; } }

    /// <summary>
    /// Affects SynapseServerUrl, which checks StagingMode before DevMode, so staging overrides both
    /// the dev and the live URL.
    /// </summary>
    public static void EnableStagingMode(bool enable)
    {
        instance.stagingMode = enable;
    }

    public static int CLIENT_VERSION { get { return instance.client_version; } }

    public static string AssetUrl { get { return instance.assetUrl; } }
    /// <summary>
    /// Fixed in code and not read from the asset, so the same value applies to every environment.
    /// </summary>
    public static string ImageUrl { get { return "https://cdn.example/havoc/images/"; } }

    static string DevUrl { get { return instance.devUrl; } }
    /// <summary>
    /// Instance member, unlike its siblings, so SynapseServerUrl reaches it through
    /// instance.LiveUrl.
    /// </summary>
    string LiveUrl { get { return liveUrl; } }
    static string StagingUrl { get { return instance.stagingUrl; } }

    public static string IAPAndroidPublicKey { get { return DevMode ? instance.iapAndroidPublicKeyDev : instance.iapAndroidPublicKey; } }
    /// <summary>
    /// Reads _instance directly, which is the same reference the instance property returns.
    /// </summary>
    public static string AppleIDKey { get { return DevMode ? _instance.appleIdKeyDev : _instance.appleIdKeyLive; } }
    public static string ClientID { get { return instance._clientID; } }


    public static string KeenKey { get { return DevMode ? instance.keenWriteKeyDev : instance.keenWriteKeyLive; } }

    public static string KeenId { get { return DevMode ? instance.keenProductIdDev : instance.keenProductIdLive; } }

    /// <summary>
    /// Reads only the Android pair. The Ios id and key fields are not consulted by these getters.
    /// </summary>
    public static int SwrveId { get { return DevMode ? instance.swrveIdAndroidDev : instance.swrveIdAndroidLive; } }

    public static string SwrveKey { get { return DevMode ? instance.swrveKeyAndroidDev : instance.swrveKeyAndroidLive; } }

    /// <summary>
    /// Returns the string typed as object.
    /// </summary>
    public static object SwrveSenderID { get { return instance.swrveSenderID; } }

    public static int KongAppID { get { return DevMode ? instance.kongAppIdDev : instance.kongAppIdLive; } }
    public static string KongApiKey { get { return DevMode ? instance.kongApiKeyDev : instance.kongApiKeyLive; } }

    public static string HockeyAppKeyLive { get { return instance.hockeyAppAndroidLive; } }
    public static string HockeyAppKeyDev { get { return instance.hockeyAppAndroidDev; } }

    public static string AdjustAppToken { get { return instance.adjustGoogleAppToken; } }
    public static string AdjustSession { get { return instance.adjustGoogleSession; } }
    public static string AdjustInstall { get { return instance.adjustGoogleInstall; } }
    public static string AdjustSaleToken { get { return instance.adjustGoogleSaleToken; } }
    public static string AdjustLogLevel { get { return DevMode ? "verbose" : "info"; } }
    public static string AdjustEnvironment { get { return DevMode ? "sandbox" : "production"; } }
 
    /// <summary>
    /// With IsAmazonBuild and DevMode both false, this returns the googleBundle field.
    /// </summary>
    public static string AppBundle
    {
        get
        {
            if (IsAmazonBuild)
                return instance.amazonBundle;
            return DevMode ? instance.googleDevBundle : instance.googleBundle;
        }
    }

    /// <summary>
    /// isamazon takes priority and ignores isdev, so (true, true) and (true, false) both return
    /// amazonBundle, while (false, true) returns googleDevBundle.
    /// </summary>
    public static string GetAppBundle(bool isdev, bool isamazon)
    {
        if (isamazon)
            return instance.amazonBundle;
        return isdev ? instance.googleDevBundle : instance.googleBundle;
    }

    /// <summary>
    /// Pairs iosDevBundle with kongBundle as its non-dev counterpart. GetAdxBundle applies the same
    /// choice with an explicit flag.
    /// </summary>
    public static string AdxBundle
    {
        get { return DevMode ? instance.iosDevBundle : instance.kongBundle; }
    }

    public static string GetAdxBundle(bool isdev)
    {
        return isdev ? instance.iosDevBundle : instance.kongBundle;
    }

    public static string AdxID
    {
        get { return DevMode ? instance.adxDev : instance.adxLive; }
    }

    public static string GetAdxID(bool isdev)
    {
        return isdev ? instance.adxDev : instance.adxLive;
    }
    public static string ProductName
    {
        get { return instance.appName; }
    }

    /// <summary>
    /// Appends " Dev" with a leading space, so appName "X" becomes "X Dev" and the live name is
    /// unchanged.
    /// </summary>
    public static string GetProductName(bool isdev)
    {
        return isdev ? instance.appName +" Dev" : instance.appName;
    }

    public static string KeyName
    {
        get { return instance.keyName; }
    }

    public static uint SteamAppID { get { return (uint)instance.steamAppID; } }

    public static string PacketZoomAppID { get { return instance.packetZoomAppID; } }
    public static string PacketZoomApiKey { get { return instance.packetZoomApiKey; } }



    /// <summary>
    /// The url of the game server
    /// the staging url when "StagingMode" is enabled, otherwise the dev or live url
    /// </summary>
    public static string SynapseServerUrl { get { return StagingMode ? StagingUrl : DevMode ? DevUrl : instance.LiveUrl; } }



    //*-*-*-*-*-*-*-*-*-*-*-UNITY CLOUD BUILD INFO*-*-*-*-*-*-*-*-*-*-*-*-*-*-*  
    static Dictionary<string, string> _UCBmanifest;
    /// <summary>
    /// Built lazily on first access and then reused. Even an empty result is cached, so a missing
    /// manifest is not looked up again.
    /// </summary>
    static Dictionary<string, string> UCBmanifest
    {
        get
        {
            if (_UCBmanifest == null)
            {
                // The "as" cast leaves textAsset null when the resource is missing or is not a
                // TextAsset, which leads to the empty dictionary below.
                var textAsset = Resources.Load("UnityCloudBuildManifest.json") as TextAsset;
                if (textAsset != null)
                {
                    JSONObject json = new JSONObject(textAsset.text);
                    _UCBmanifest = json.ToDictionary();
                    List<string> localBundles = new List<string>();
                    // Fills localBundles from the manifest's nested list so it can be stored as
                    // one string next to the flat entries.
                    json.FieldValue("assetBundles.localBundles", ref localBundles);
                    // Joins with a newline and tab, so ["a","b"] becomes "a\n\tb". Add throws if
                    // ToDictionary already produced this key.
                    _UCBmanifest.Add("assetBundles.localBundles", string.Join("\n\t", localBundles.ToArray()));
                }
                else
                    _UCBmanifest = new Dictionary<string, string>();
            }


            // Callers check ContainsKey before indexing, so an empty dictionary yields the
            // placeholder instead of an exception.
            return _UCBmanifest;
        }
    }

    ///The Current build git shorthash
    static public string Revision { get { return UCBmanifest.ContainsKey("scmCommitId") ? UCBmanifest["scmCommitId"] : _ucbMissingField; } }
    ///The branch name in the remote repository
    static public string Branch { get { return UCBmanifest.ContainsKey("scmBranch") ? UCBmanifest["scmBranch"] : _ucbMissingField; } }
    ///The build number
    static public string BuildNumber { get { return UCBmanifest.ContainsKey("buildNumber") ? UCBmanifest["buildNumber"] : _ucbMissingField; } }
    ///The time the build was started in ISO 8601 format
    static public string BuildDate { get { return UCBmanifest.ContainsKey("buildStartTime") ? UCBmanifest["buildStartTime"] : _ucbMissingField; } }
    ///The project unique ID
    static public string ProjectID { get { return UCBmanifest.ContainsKey("projectId") ? UCBmanifest["projectId"] : _ucbMissingField; } }
    ///The bundle ID of the target being built. For example, this is: com.unity3d.clouddiagnostics.ios
    static public string BundleID { get { return UCBmanifest.ContainsKey("bundleId") ? UCBmanifest["bundleId"] : _ucbMissingField; } }
    ///The current Unity version
    static public string UnityVersion { get { return UCBmanifest.ContainsKey("unityVersion") ? UCBmanifest["unityVersion"] : _ucbMissingField; } }
    ///The current Xcode version
    static public string XCodeVersion { get { return UCBmanifest.ContainsKey("xcodeVersion") ? UCBmanifest["xcodeVersion"] : _ucbMissingField; } }
    ///The selected build target. This is the value you set in the Cloud Build section of your project's Settings
    static public string CloudBuildTargetName { get { return UCBmanifest.ContainsKey("cloudBuildTargetName") ? UCBmanifest["cloudBuildTargetName"] : _ucbMissingField; } }
    ///List of AssetBundles found in the local file system and tagged for building. Lets you know whether your asset bundles were built and which ones were found
    static public string LocalAssetBundles { get { return UCBmanifest.ContainsKey("assetBundles.localBundles") ? UCBmanifest["assetBundles.localBundles"] : _ucbMissingField; } }    
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using DorvaDex;

/// <summary>
/// The framework's bundle manager (AbstractManagers.AssetBundles): bundles are registered by id,
/// downloaded from AppInfo.AssetUrl on first use, and then serve assets and scenes. A bundle id that
/// was never registered is fetched under the name "bundle" + id.
/// </summary>
public class AssetBundleManager : AbstractManager
{
	public static bool forceLoadLocalBundles = false;

	public static string PlatformNameForAssetBundles { get { return "Android"; } }

	private readonly Dictionary<int, ServiceAssetBundleData> _bundleData = new Dictionary<int, ServiceAssetBundleData>();
	private readonly Dictionary<int, AssetBundle> _loadedBundles = new Dictionary<int, AssetBundle>();
	private readonly HashSet<int> _requestedBundles = new HashSet<int>();

	/// <summary>
	/// Copies the bundles shipped with the app into the persistent data folder, where forced local
	/// loading finds them.
	/// </summary>
	public static void CopyBundlesFromStreamingAssetsToPersistentData()
	{
		string source = Path.Combine(Application.streamingAssetsPath, PlatformNameForAssetBundles);
		if (!Directory.Exists(source))
		{
			return;
		}
		string target = Path.Combine(Application.persistentDataPath, PlatformNameForAssetBundles);
		Directory.CreateDirectory(target);
		foreach (string file in Directory.GetFiles(source))
		{
			File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
		}
	}

	public override void PreInit()
	{
	}

	public override void Startup()
	{
		_status = TManagerStatus.Started;
	}

	public override void Shutdown()
	{
		_status = TManagerStatus.Shutdown;
	}

	public void setupBundle(ServiceAssetBundleData data)
	{
		_bundleData[data.id] = data;
		if (data.preload)
		{
			loadBundle(data.id, false, false);
		}
	}

	/// <summary>
	/// Starts downloading a bundle unless it is loaded or on its way.
	/// </summary>
	public void loadBundle(int bundleID, bool inBackground, bool isPriority)
	{
		if (_requestedBundles.Add(bundleID))
		{
			StartCoroutine(DownloadBundle(bundleID));
		}
	}

	public bool isBundleLoaded(int bundleID)
	{
		return _loadedBundles.ContainsKey(bundleID);
	}

	/// <summary>
	/// Every stand-in bundle can serve any asset, so an asset without a known bundle comes from the
	/// first registered one (0 when none is registered: the caller then uses Resources).
	/// </summary>
	public int GetBundleIndex(string assetName)
	{
		foreach (int bundleID in _bundleData.Keys)
		{
			return bundleID;
		}
		return 0;
	}

	public IEnumerator LoadScene(string sceneName, int bundleMode, bool isAdditive)
	{
		yield return SceneManager.LoadSceneAsync(sceneName, isAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
	}

	public void LoadAsset<T>(string assetName, int bundleID, Action<T> callback) where T : UnityEngine.Object
	{
		StartCoroutine(WhenLoaded(bundleID, bundle => callback(bundle.LoadAsset<T>(assetName))));
	}

	public void loadAsset(string assetName, int bundleID, SynapseBundle.CallbackAsset callback)
	{
		StartCoroutine(WhenLoaded(bundleID, bundle => callback(assetName, Instantiate(bundle.LoadAsset<GameObject>(assetName)).transform)));
	}

	private IEnumerator WhenLoaded(int bundleID, Action<AssetBundle> action)
	{
		loadBundle(bundleID, false, false);
		while (!isBundleLoaded(bundleID))
		{
			yield return null;
		}
		action(_loadedBundles[bundleID]);
	}

	private IEnumerator DownloadBundle(int bundleID)
	{
		ServiceAssetBundleData data;
		if (!_bundleData.TryGetValue(bundleID, out data))
		{
			data = new ServiceAssetBundleData { id = bundleID, name = "bundle" + bundleID, version = 1 };
		}

		WWW www = AbstractManagers.WWW.LoadFromCacheOrDownload(AppInfo.AssetUrl + data.name, data.version);
		yield return www;
		_loadedBundles[bundleID] = www.assetBundle;
		Messenger<int>.Broadcast("ASSET_LOADING_PROGRESS", _loadedBundles.Count * 100 / _requestedBundles.Count);
	}
}

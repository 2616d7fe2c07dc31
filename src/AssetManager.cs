/*
 * Loads assets from numbered asset bundles through the AssetBundles service, substituting
 * serialized placeholders when a unit model or portrait is missing. Setup registers each bundle id
 * with a platform-prefixed name, and the loaders then look bundles up by id. Each loader asks the
 * service to load the bundle, requests the named asset and hands the result to a callback. Only
 * sprites are cached, in loadedSprites, where a null entry marks a load that has not finished yet;
 * unit models, portraits and effects are requested again on every call.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DorvaDex;
using static DorvaDex.AbstractManagers;

public class AssetManager : SynapseBehaviourSingleton<AssetManager>
{
	[SerializeField] private GameObject placeholderUnitModel;
	[SerializeField] private Sprite placeholderUnitPortrait;
	
	/// <summary>
	/// Bundle ids passed to AssetBundles; the constants in the 4000s are starting ids, and Setup
	/// registers only 4000 itself, under the town map name.
	/// </summary>
	public const int kPreloadedAssets   = 1;
	public const int kControlScenesBundleID = 2;
	public const int kDebugScenesBundleID = 99;
	public const int kAscensionAssets   = 500;

	public const int kUnitsBundleID     = 1000;
    public const int kTutorBundleID     = 2000;
	public const int kIconsBundleID     = 3000;
	public const int kGeneratorsBundleID = 3001;
	public const int KMapBundlesStartingID = 4000;
	public const int KMissionBundlesStartingID = 4100;
	public const int kEffectsBundle     = 5000;
    public const int kStoreBundleID     = 7000;

	/// <summary>
	/// Sprite cache keyed by bundle id followed by asset name; Setup clears it.
	/// </summary>
	private Dictionary<string, Sprite> loadedSprites = new Dictionary<string, Sprite>();

	/// <summary>
	/// Static, but it works through Instance, so the singleton must exist before this is called.
	/// </summary>
	public static void Setup()
	{
		Instance.loadedSprites.Clear();
		var platformName = AssetBundleManager.PlatformNameForAssetBundles;

		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = kControlScenesBundleID,
				name = Path.Combine(platformName, "control_scenes"),
				version = 1,
				preload = false
			}
		);
		
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kPreloadedAssets,
				name = Path.Combine(platformName, "preloaded_assets"),
				version = 1,
				preload = false
			}
		);
		
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kDebugScenesBundleID,
				name = Path.Combine(platformName, "debug_scenes"),
				version = 1,
				preload = false
			}
		);
		
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kTutorBundleID,
				name = Path.Combine(platformName, "tutorial"),
				version = 1,
				preload = false
			}
		);
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kAscensionAssets,
				name = Path.Combine(platformName, "almoc"),
				version = 1,
				preload = false
			}
		);
        AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kIconsBundleID,
				name = Path.Combine(platformName, "icons"),
				version = 1,
				preload = false
			}
		);
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kGeneratorsBundleID,
				name = Path.Combine(platformName, "generators"),
				version = 1,
				preload = false
			}
		);
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.KMapBundlesStartingID,
				name = Path.Combine(platformName, "map_town"),
				version = 1,
				preload = false
			}
		);	
		AssetBundles.setupBundle(
			new ServiceAssetBundleData()
			{
				id = AssetManager.kEffectsBundle,
				name = Path.Combine(platformName, "effects"),
				version = 1,
				preload = false
			}
		);

        AssetBundles.setupBundle(
            new ServiceAssetBundleData()
            {
                id = AssetManager.kStoreBundleID,
                name = Path.Combine(platformName, "store"),
                version = 1,
                preload = false
            }
        );
	}
	
	public void LoadAsset<T>(ServiceAssetPrefabData assetData, Action<T> OnLoaded) where T : UnityEngine.Object
	{
		LoadAsset<T>(assetData.assetName, assetData.assetBundleID, OnLoaded);	
	}
	
	public void LoadAsset<T>(string name, int bundleID, Action<T> OnLoaded) where T : UnityEngine.Object
	{
		// Unlike the other loaders here, this passes true as the third loadBundle argument, and no
		// placeholder is substituted for a missing asset.
		AssetBundles.loadBundle (bundleID, true, true);
		
		AssetBundles.LoadAsset<T>(name, bundleID, OnLoaded);
	}
	
	/// <summary>
	/// Goes through LoadHero rather than the cache, so each call requests the model again and, with
	/// instantiate left true, the callback gets a new instance of the model or of
	/// placeholderUnitModel.
	/// </summary>
	public void LoadUnitModel(string name, int id, Action<GameObject> OnLoaded, int bundle = 1000, bool instantiate = true)
	{
        LoadHero(placeholderUnitModel, id, name, bundle, OnLoaded, instantiate);
	}
	
	public void LoadUnitPortrait(string name, Action<Sprite> OnLoaded, int bundle = kUnitsBundleID)
	{
		AssetBundles.loadBundle (bundle, true, false);

		// A missing portrait is replaced by placeholderUnitPortrait; nothing is cached.
		AssetBundles.LoadAsset<Sprite>(name, bundle, x => {
			OnLoaded(x ?? this.placeholderUnitPortrait);
		});
	}
	
	public void LoadEffect(string name, Action<GameObject> OnLoaded)
	{
		AssetBundles.loadBundle (kEffectsBundle, true, false);
		
		// Every call makes a new copy of the effect prefab; nothing here destroys it, so the
		// caller owns it.
		AssetBundles.LoadAsset<GameObject>(name, kEffectsBundle, x => {
			OnLoaded(Instantiate(x) as GameObject);			
		});
	}
	
	public void LoadSprite(string name, int bundleID, Action<Sprite> OnLoaded)
	{
		// Sprites have no placeholder, so a missing sprite is not cached and is passed to the
		// callback as null.
		GetOrLoadAsset(null, loadedSprites, name, bundleID, OnLoaded);
	}
	
	/// <summary>
	/// The key is the bundle id and name joined as one string, e.g. bundle 3000 and "coin" give
	/// "3000coin". When instantiate is true the single instance is cached, and every later caller
	/// receives that same object.
	/// </summary>
	private void GetOrLoadAsset<T>(T placeholderAsset, Dictionary<string,T> dictionary, string name, int bundleID, Action<T> OnLoaded, bool instantiate = false) where T : UnityEngine.Object
    {
		string key = bundleID + name;
		
		T asset = null;
		if (dictionary.TryGetValue (key, out asset)) {
			if (asset != null) {
				OnLoaded (asset);
			} else {
				StartCoroutine (WaitForOtherLoadCallToComplete(dictionary, key, OnLoaded));
			}
		} else {
			// The key is reserved before the load is requested, so calls that arrive before the
			// callback runs wait on this load instead of starting another.
			dictionary.Add (key, null);
		
			AssetBundles.loadBundle (bundleID, true, false);
			
			AssetBundles.LoadAsset<T>(name, bundleID, x => {
				if(x == null){
					x = placeholderAsset;
				}
				if(instantiate){
					asset = Instantiate(x);
				}else{
					asset = x;
				}
				// When both the asset and the placeholder are null, the entry is dropped so that a
				// later call retries the load, and any waiting coroutines end with null.
				if (asset == null) {
					dictionary.Remove (key);
				} else {
					dictionary[key] = asset;
				}
				OnLoaded(asset);
			});
		}
	}

    /// <summary>
    /// Same load and placeholder path as GetOrLoadAsset, but with no cache: each call requests the
    /// asset again and, if instantiate is true, makes a new instance.
    /// </summary>
    private void LoadHero<T>(T placeholderAsset, int id, string name, int bundleID, Action<T> OnLoaded, bool instantiate = false) where T : UnityEngine.Object
    {
        T asset = null;

        AssetBundles.loadBundle(bundleID, true, false);

        AssetBundles.LoadAsset<T>(name, bundleID, x =>
        {
            if (x == null)
            {
                x = placeholderAsset;
            }
            if (instantiate)
            {
                asset = Instantiate(x);
            }
            else
            {
                asset = x;
            }
            
            OnLoaded(asset);
        });
        
    }

	/// <summary>
	/// Polls once per frame until the in-flight load fills the entry. If that load removed the
	/// entry because the asset and placeholder were both missing, this passes null.
	/// </summary>
	private IEnumerator WaitForOtherLoadCallToComplete<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, Action<TValue> OnLoaded)
	{
		TValue value;
		while (dictionary.TryGetValue (key, out value) && value == null) {
			yield return null;
		}
		OnLoaded (value);
	}
}

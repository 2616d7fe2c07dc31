/*
 * Keeps at most one loaded prefab instance as a child of this object, fetched either from an asset
 * bundle or from Resources. LoadAsset records the name it expects, and OnLoadAsset attaches a
 * result only when its name still matches, destroying any arrival that is out of date. Once
 * attached, the instance is given this object's position, unit scale and no rotation, and the
 * registered callback runs.
 */
using UnityEngine;

public class AssetPrefab : MonoBehaviour
{
	private GameObject prefab;
	
	private string expectedAssetName;
	private string currentAsset;
	private System.Action callback;
	
	public void ResetAsset()
	{
		ClearAsset();
		expectedAssetName = string.Empty;
		currentAsset = null;
		callback = null;
	}

	public void SetCallback(System.Action callback)
	{
		this.callback = callback;
	}

	public void ClearAsset()
	{
		if(prefab != null)
		{
			prefab.transform.parent = null;
			prefab.SetActive(false);
			GameObject.Destroy(prefab);
		
			prefab = null;
			currentAsset = null;
		}
	}

	/// <summary>
	/// currentAsset is set only once an instance is attached, so this is false while a load is
	/// still pending.
	/// </summary>
	public bool	IsAssetLoaded( string assetName ) { return currentAsset == assetName; }

	public void LoadAsset(string assetName, int bundleID, string localPrefix="")
	{
		// Asking again for the name that is already attached does nothing, and the callback does
		// not run again.
		if(currentAsset == assetName)
		{
			return;
		}
		
		ClearAsset();

		expectedAssetName = assetName;
		
		// A bundleID of 0 means look the bundle up by name, and a result that is not positive
		// falls back to Resources.
		if (bundleID == 0) {
			bundleID = DorvaDex.AbstractManagers.AssetBundles.GetBundleIndex(assetName);
		}
		if (bundleID > 0)
		{
			DorvaDex.AbstractManagers.AssetBundles.loadBundle(bundleID, false, false );
			DorvaDex.AbstractManagers.AssetBundles.loadAsset(assetName, bundleID, new SynapseBundle.CallbackAsset(OnLoadAsset));
		}
		else
		{
			// assets not sent over from server
			Object preObject = Resources.Load(localPrefix + assetName, typeof(Transform));
			Transform t = (Transform) Instantiate(preObject, transform.position, transform.rotation);
			OnLoadAsset(assetName, t);
		}
	}

	private void OnLoadAsset( string assetName, Transform t)
	{
		if (assetName == expectedAssetName)
		{
			// Cleared again because another instance may have been attached after this load
			// started.
			ClearAsset();

			prefab     = t.gameObject;
			
			t.parent           = transform;
			t.localPosition    = Vector3.zero;
			t.localScale        = Vector3.one;
			t.localRotation     = Quaternion.identity;
			
			currentAsset = assetName;
			
			if(callback != null)
			{
				callback();
			}
		}else{
			// The caller has since asked for a different name, so this instance is thrown away.
			Destroy(t.gameObject);
		}
	}
}

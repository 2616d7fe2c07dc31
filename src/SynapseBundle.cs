using UnityEngine;

/// <summary>
/// Callback types of AssetBundleManager.
/// </summary>
public static class SynapseBundle
{
	/// <summary>
	/// Receives a fresh instance of the asset that was asked for by name.
	/// </summary>
	public delegate void CallbackAsset(string assetName, Transform asset);
}

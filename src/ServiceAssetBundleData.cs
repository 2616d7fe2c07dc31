using System.IO;
using DorvaDex.Data;

/// <summary>
/// Service asset bundle data. Contains the service for AssetBundles, inclduing their name, version, and preload flag.
/// The JSON structure for this service is documented on <see cref="ServiceData"/>
/// </summary>
public class ServiceAssetBundleData : ServiceData
{
	public ServiceAssetBundleData()
	{}

	public ServiceAssetBundleData(JSONObject json)
	{
		id = JSONUtils.ToJSONInt(json, "id", 0);
		name = JSONUtils.ToJSONString(json, "bundle_name", "bundle1.unity3d");
		version = JSONUtils.ToJSONInt(json, "version", 1);
		// Only the value 1 counts as preload; a missing key defaults to 1 and so means true.
		preload = JSONUtils.ToJSONInt(json, "preload", 1) == 1;

		if (AssetBundleManager.forceLoadLocalBundles)
		{
			var nameWithoutExtension = name.Split('_');
			// With local bundles forced, the last four underscore-separated parts are dropped and
			// the rest is placed under the platform folder. For example, "a_b_c_d_e_f" becomes
			// "a_b" inside the platform folder. A name with fewer than four underscores makes the
			// count negative, and Join throws.
			name = Path.Combine(AssetBundleManager.PlatformNameForAssetBundles, string.Join("_", nameWithoutExtension, 0, nameWithoutExtension.Length - 4));
		}
	}

	public int id {
		get;
		set;
	}

	public string name {
		get;
		set;
	}

	public int version {
		get;
		set;
	}

	public bool preload {
		get;
		set;
	}

	public override IServiceData Create(JSONObject json)
	{
		return new ServiceAssetBundleData(json);
	}
}

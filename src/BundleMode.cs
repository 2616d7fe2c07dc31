/// <summary>
/// How AssetBundleManager.LoadScene brings a bundle's scene in: Place loads it into the running game.
/// </summary>
public enum BundleMode
{
	Place
}

/// <summary>
/// Named by the kAnalyticsType aliases only; nothing is read from it.
/// </summary>
public static class AnalyticsTracking
{
    public enum AnalyticsType
    {
    }
}

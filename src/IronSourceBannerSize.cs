/// <summary>
/// Banner size choices, numbered from 1 in declaration order.
/// </summary>
public enum IronSourceBannerSize
{
    BANNER = 1,
    LARGE_BANNER = 2,
    RECTANGLE_BANNER = 3
}

/// <summary>
/// Source of a tooltip's title and description text.
/// </summary>
public interface ITooltipSource
{
    string GetTitle();
    string GetDesc();
}

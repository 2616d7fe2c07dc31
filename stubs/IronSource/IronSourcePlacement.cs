// Stand-in for the IronSource ad SDK's IronSourcePlacement and IronSourceError: the placement of a
// rewarded video with its reward, and an SDK error.
public class IronSourcePlacement
{
    readonly string _placementName;
    readonly string _rewardName;
    readonly int _rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        _placementName = placementName;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getPlacementName()
    {
        return _placementName;
    }

    public string getRewardName()
    {
        return _rewardName;
    }

    public int getRewardAmount()
    {
        return _rewardAmount;
    }
}

public class IronSourceError
{
    readonly int _code;
    readonly string _description;

    public IronSourceError(int code, string description)
    {
        _code = code;
        _description = description;
    }

    public int getCode()
    {
        return _code;
    }

    public string getDescription()
    {
        return _description;
    }
}

using System;
using UnityEngine;

/// <summary>
/// The ads manager (Managers.Ads): rewarded videos, whose completion handler runs only when the ad
/// network reports the reward, and the offerwall, through the IronSource SDK.
/// </summary>
public class IronSourceManager : GameManager
{
    [SerializeField] string appKey;

    Action _rewardCallback;

    protected override void Awake()
    {
        base.Awake();
        IronSourceEvents.onRewardedVideoAdRewardedEvent += OnRewardedVideoRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent += OnRewardedVideoClosed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        IronSourceEvents.onRewardedVideoAdRewardedEvent -= OnRewardedVideoRewarded;
        IronSourceEvents.onRewardedVideoAdClosedEvent -= OnRewardedVideoClosed;
    }

    public override void Startup()
    {
        IronSource.Agent.init(appKey);
        _status = TManagerStatus.Started;
    }

    public override void Shutdown()
    {
        _rewardCallback = null;
        _status = TManagerStatus.Shutdown;
    }

    void OnApplicationPause(bool isPaused)
    {
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// Shows a rewarded video for the placement; onRewarded runs once the reward is granted. Nothing
    /// runs when no video is available.
    /// </summary>
    public void StartRewardVideo(string placement, Action onRewarded)
    {
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            _rewardCallback = onRewarded;
            IronSource.Agent.showRewardedVideo(placement);
        }
    }

    public void ShowOfferwall()
    {
        if (IronSource.Agent.isOfferwallAvailable())
        {
            IronSource.Agent.showOfferwall();
        }
    }

    void OnRewardedVideoRewarded(IronSourcePlacement placement)
    {
        if (_rewardCallback != null)
        {
            _rewardCallback();
        }
        _rewardCallback = null;
    }

    void OnRewardedVideoClosed()
    {
        _rewardCallback = null;
    }
}

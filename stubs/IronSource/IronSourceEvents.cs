// Stand-in for the IronSource ad SDK's events (IronSourceEvents): the static events a rewarded-video
// and offerwall manager listens to, raised by the IronSource stand-in on the main loop.
using System;

public class IronSourceEvents
{
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onOfferwallClosedEvent;

    /// <summary>Never raised here (the stand-in's offerwall always shows), so no handler is kept.</summary>
    public static event Action<IronSourceError> onOfferwallShowFailedEvent
    {
        add { }
        remove { }
    }

    internal static void RaiseAvailabilityChanged(bool available)
    {
        onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
    }

    internal static void RaiseRewardedAndClosed(IronSourcePlacement placement)
    {
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void RaiseOfferwallClosed()
    {
        onOfferwallClosedEvent?.Invoke();
    }

    internal static void Reset()
    {
        onRewardedVideoAvailabilityChangedEvent = null;
        onRewardedVideoAdRewardedEvent = null;
        onRewardedVideoAdClosedEvent = null;
        onOfferwallClosedEvent = null;
    }
}

// Stand-in for the IronSource ad SDK's agent (IronSource.Agent): an ad network that does not reach
// IronSource. A rewarded video is always available; showing one records and prints
// "[device] Rewarded video <placement>", then on the next frame raises the rewarded event and then
// the closed event (IronSourceEvents). The offerwall prints "[device] Offerwall" and raises its
// closed event. Member names follow the callers' needs; where unsure the plainest name was chosen.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSource
{
    static IronSource _agent = new IronSource();

    /// <summary>Stand-in member (not SDK API): what was shown, e.g. "Rewarded video doubleup", "Offerwall".</summary>
    public static readonly List<string> Shown = new List<string>();

    public static IronSource Agent { get { return _agent; } }

    /// <summary>Rewarded videos are available from here on.</summary>
    public void init(string appKey)
    {
        ServiceCallbacks.NextFrame(() => IronSourceEvents.RaiseAvailabilityChanged(true));
    }

    public void onApplicationPause(bool isPaused)
    {
    }

    public bool isRewardedVideoAvailable()
    {
        return true;
    }

    public void showRewardedVideo(string placementName)
    {
        Show("Rewarded video " + placementName);
        ServiceCallbacks.NextFrame(() => IronSourceEvents.RaiseRewardedAndClosed(new IronSourcePlacement(placementName, "Reward", 1)));
    }

    public bool isOfferwallAvailable()
    {
        return true;
    }

    public void showOfferwall()
    {
        Show("Offerwall");
        ServiceCallbacks.NextFrame(IronSourceEvents.RaiseOfferwallClosed);
    }

    static void Show(string ad)
    {
        Shown.Add(ad);
        Console.WriteLine("[device] " + ad);
    }

    /// <summary>EngineLoop.Reset: nothing shown, no event handlers.</summary>
    internal static void Reset()
    {
        Shown.Clear();
        IronSourceEvents.Reset();
    }
}

// Stand-in for the IronSource mediation SDK (ads; a service that cannot be had here). It fills as a
// live ad network would: an interstitial is ready once loaded, a rewarded video is available and
// watched to its end (unless a test's own call takes that fill away), a banner loads. A shown ad then
// raises the events the SDK raises, in the SDK's order, on the next frames (as the SDK calls back on
// the main thread).
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IronSourceIAgent
{
    void init(string appKey, params string[] adUnits);
    void onApplicationPause(bool pause);
    void loadInterstitial();
    bool isInterstitialReady();
    bool isInterstitialPlacementCapped(string placementName);
    void showInterstitial(string placementName);
    bool isRewardedVideoAvailable();
    bool isRewardedVideoPlacementCapped(string placementName);
    void showRewardedVideo(string placementName);
    void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position);
    void destroyBanner();
}

public static class IronSourceAdUnits
{
    public static string REWARDED_VIDEO = "rewardedvideo";
    public static string INTERSTITIAL = "interstitial";
    public static string BANNER = "banner";
}

public enum IronSourceBannerPosition { TOP, BOTTOM }

public class IronSourceBannerSize
{
    public static IronSourceBannerSize BANNER = new IronSourceBannerSize();
}

public class IronSourceError
{
    private readonly int m_code;
    private readonly string m_description;
    public IronSourceError(int errorCode, string errorDescription) { m_code = errorCode; m_description = errorDescription; }
    public int getErrorCode() => m_code;
    public string getDescription() => m_description;
}

public class IronSourcePlacement { }

public class IronSource : IronSourceIAgent
{
    private const int NO_FILL = 509;
    private static IronSource s_agent;
    private bool m_interstitialReady, m_videoReady = true, m_videoCompletes = true;

    public static IronSourceIAgent Agent => s_agent ??= new IronSource();

    /// <summary>
    /// The stand-in agent, for a test's own calls.
    /// </summary>
    public static IronSource TestAgent => (IronSource)Agent;

    /// <summary>
    /// For a test's own call: whether a rewarded video is ready; completes says whether the player
    /// watches it to the end.
    /// </summary>
    public void SetRewardedVideoReadyForTest(bool ready, bool completes = true)
    {
        m_videoReady = ready;
        m_videoCompletes = completes;
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAvailabilityChangedEvent != null) IronSourceEvents.onRewardedVideoAvailabilityChangedEvent(ready); });
    }

    /// <summary>
    /// Forgets all test settings (a fresh device).
    /// </summary>
    public static void ResetForTest() => s_agent = null;

    public void init(string appKey, params string[] adUnits) { }
    public void onApplicationPause(bool pause) { }

    public void loadInterstitial()
    {
        m_interstitialReady = true;
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onInterstitialAdReadyEvent != null) IronSourceEvents.onInterstitialAdReadyEvent(); });
    }

    public bool isInterstitialReady() => m_interstitialReady;
    public bool isInterstitialPlacementCapped(string placementName) => false;

    public void showInterstitial(string placementName)
    {
        if (!m_interstitialReady)
        {
            IronSourceEvents.Raise(() => { if (IronSourceEvents.onInterstitialAdShowFailedEvent != null) IronSourceEvents.onInterstitialAdShowFailedEvent(new IronSourceError(NO_FILL, "No ads to show")); });
            return;
        }
        m_interstitialReady = false;
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onInterstitialAdOpenedEvent != null) IronSourceEvents.onInterstitialAdOpenedEvent(); });
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onInterstitialAdShowSucceededEvent != null) IronSourceEvents.onInterstitialAdShowSucceededEvent(); });
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onInterstitialAdClosedEvent != null) IronSourceEvents.onInterstitialAdClosedEvent(); });
    }

    public bool isRewardedVideoAvailable() => m_videoReady;
    public bool isRewardedVideoPlacementCapped(string placementName) => false;

    public void showRewardedVideo(string placementName)
    {
        if (!m_videoReady)
        {
            IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdShowFailedEvent != null) IronSourceEvents.onRewardedVideoAdShowFailedEvent(new IronSourceError(NO_FILL, "No ads to show")); });
            return;
        }
        bool completes = m_videoCompletes;
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdOpenedEvent != null) IronSourceEvents.onRewardedVideoAdOpenedEvent(); });
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAvailabilityChangedEvent != null) IronSourceEvents.onRewardedVideoAvailabilityChangedEvent(false); });
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdStartedEvent != null) IronSourceEvents.onRewardedVideoAdStartedEvent(); });
        if (completes)
        {
            IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdEndedEvent != null) IronSourceEvents.onRewardedVideoAdEndedEvent(); });
            IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdRewardedEvent != null) IronSourceEvents.onRewardedVideoAdRewardedEvent(new IronSourcePlacement()); });
        }
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAdClosedEvent != null) IronSourceEvents.onRewardedVideoAdClosedEvent(); });
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onRewardedVideoAvailabilityChangedEvent != null) IronSourceEvents.onRewardedVideoAvailabilityChangedEvent(m_videoReady); }); // the next one is loaded
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        IronSourceEvents.Raise(() => { if (IronSourceEvents.onBannerAdLoadedEvent != null) IronSourceEvents.onBannerAdLoadedEvent(); });
    }

    public void destroyBanner() { }
}

/// <summary>
/// The SDK's event holder: the game adds it to an object, and it raises queued events one a frame.
/// </summary>
public class IronSourceEvents : MonoBehaviour
{
    private static readonly Queue<Action> s_queue = new Queue<Action>();

    public static Action onInterstitialAdReadyEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static Action onInterstitialAdClickedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;
    public static Action onBannerAdLoadedEvent;
    public static Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static Action onBannerAdClickedEvent;
    public static Action onBannerAdScreenPresentedEvent;
    public static Action onBannerAdScreenDismissedEvent;
    public static Action onBannerAdLeftApplicationEvent;
    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdStartedEvent;
    public static Action onRewardedVideoAdEndedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void Raise(Action a) => s_queue.Enqueue(a);

    private void Update()
    {
        if (s_queue.Count > 0) s_queue.Dequeue()();
    }
}

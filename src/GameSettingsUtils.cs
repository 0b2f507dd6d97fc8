/*
 * Decides whether an interstitial ad may be shown and schedules local push notifications while the
 * app is paused. The ad decision combines server-provided ad settings, saved per-mode game
 * counters, the saved session count and three in-memory epoch-millisecond timestamps: the last
 * challenge interstitial, the last endless interstitial and the last reward ad. Callers record a
 * shown interstitial through the two setter methods, which also reset that mode's saved counter.
 * Reward-ad times arrive through the event subscribed in Init. CanShowInterstitialAtLocation adds
 * a per-location switch on top of CanShowAnyInterstitial.
 */
using UnityEngine;
using Core.Utils;

public class GameSettingsUtils : MonoSingleton<GameSettingsUtils>
{
    public const string INTERSTITIAL_BEFORE_GAME_OVER_POPUP = "interstitial_before_game_over_popup";
    public const string INTERSTITIAL_GAME_OVER_RETRY = "interstitial_game_over_retry";
    public const string INTERSTITIAL_GAME_OVER_HOME = "interstitial_game_over_home";
    public const string INTERSTITIAL_BEFORE_GAME_OVER = "interstitial_before_game_over";
    public const string INTERSTITIAL_PAUSE_RETRY = "interstitial_pause_retry";
    public const string INTERSTITIAL_PAUSE_QUIT = "interstitial_pause_quit";
    public const string INTERSTITIAL_NEXT_LEVEL = "interstitial_next_level";
    public const string INTERSTITIAL_ENDLESS_ROUND = "endless_round";

    const string INTERSTITIAL_START_DELAY = "interstitial_start_delay";
    const string BANNER_REFRESH_TIMER = "banner_refresh_timer";
    public const string GAMES_SINCE_LAST_INTERSTITIAL = "games_since_last_interstitial";
    public const string CHALLENGES_SINCE_LAST_INTERSTITIAL = "challenges_since_last_interstitial";

    /// <summary>
    /// These start at 0 and are not persisted, so until set, elapsed time is measured from the
    /// epoch and each cooldown check passes unless its cooldown is larger than that.
    /// </summary>
    long m_timeSinceLastChallengeInterstitial;
    long m_timeSinceLastEndlessInterstitial;
    long m_timeSinceLastRewardAd;

    protected override void Init()
    {
        // Keeps m_timeSinceLastRewardAd current so interstitials honour the reward-ad cooldown.
        Core.Events.AdEvents.RewardAdShown += UpdateLastRewardAdTime;
    }

    /// <summary>
    /// Resetting the saved counter to 0 means the challenge count requirement has to be met again
    /// before the next interstitial.
    /// </summary>
    public void SetInterstialTimeChallenges(long time)
    {
        m_timeSinceLastChallengeInterstitial = time;
        MonoSingleton<SaveHelpers>.Instance.SetChallengeGamesSinceInterstitial(0);
    }

    public void SetInterstialTimeEndless(long time)
    {
        m_timeSinceLastEndlessInterstitial = time;
        MonoSingleton<SaveHelpers>.Instance.SetEndlessGamesSinceInterstitial(0);
    }

    public bool CanShowAnyInterstitial()
    {
        PlinkoServerObject.PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        int sessionCount = SaveDataManager.GetInt("session_count", 0);
        long milli = Date.GetEpochTimeMills();
        // realtimeSinceStartup is in seconds; scaling by 1000 puts it in the same milliseconds as
        // the delay settings, measured from app launch rather than from the epoch.
        long gameSessionTime = (long)(Time.realtimeSinceStartup * 1000);

        int gamesSinceLastInterstitial = MonoSingleton<SaveHelpers>.Instance.GetEndlessGamesSinceInterstitial();
        int challengesSinceLastInterstitial = MonoSingleton<SaveHelpers>.Instance.GetChallengeGamesSinceInterstitial();

        //Play games before showing an interstitial
        bool gameCountRequirementMet = gamesSinceLastInterstitial >= settings.adSettings.maxGamesBetweenInterstitials;
        // The endless counter applies only in endless mode and this challenge counter only
        // otherwise.
        bool challengeCountRequirementMet = challengesSinceLastInterstitial >= settings.adSettings.maxChallengesBetweenInterstitials;

        //The time that the game has to be open before playing any ads
        bool gameSessionRequirementMet = gameSessionTime > settings.adSettings.interstitialStartDelay && (sessionCount > 1 || gameSessionTime > settings.adSettings.firstTimeInterstitialStartDelay);
        // In the session requirement above, later sessions (count above 1) need only
        // interstitialStartDelay, while the first also needs firstTimeInterstitialStartDelay. With
        // 30000 and 120000, a first session at 60000 ms fails but a second session at 60000 ms
        // passes.
        bool challengeRequireMet = (milli - m_timeSinceLastChallengeInterstitial) > settings.adSettings.minTimeBetweenInterstitialChallenges;
        bool rewardedCooldownPassed = (milli - m_timeSinceLastRewardAd) > settings.adSettings.rewardAdInterstitialCooldown;

        // Taking the later timestamp makes the global cooldown count from whichever mode showed an
        // interstitial most recently: with challenge at 1000 and endless at 5000, it counts from
        // 5000.
        long timeSinceLastGame = System.Math.Max(m_timeSinceLastChallengeInterstitial, m_timeSinceLastEndlessInterstitial);
        bool timeSinceLastGamePassed = (milli - timeSinceLastGame) > settings.adSettings.interstitialGlobalCooldown;

        // Endless mode skips the challenge-only minimum time; every other game type needs the
        // challenge counter and minTimeBetweenInterstitialChallenges.
        if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
            return timeSinceLastGamePassed && gameSessionRequirementMet && gameCountRequirementMet && rewardedCooldownPassed;
        else return timeSinceLastGamePassed && gameSessionRequirementMet && challengeCountRequirementMet && challengeRequireMet && rewardedCooldownPassed;
    }

    public bool CanShowInterstitialAtLocation(string location)
    {
        if (CanShowAnyInterstitial())
        {
            PlinkoServerObject.PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();
            if (settings.interstitialLocations != null)
            {
                for (int i = 0; i < settings.interstitialLocations.Length; i++)
                {
                    // A matching entry with canShow false does not end the search, so a later
                    // entry with the same location can still allow it; with no match the result is
                    // false.
                    if (settings.interstitialLocations[i].location == location)
                    {
                        if (settings.interstitialLocations[i].canShow) return true;
                    }
                }
            }
        }
        return false;
    }

    public void OnApplicationPause(bool paused)
    {
        PlinkoServerObject.PlinkoGameSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        // On pause, a non-empty endless save selects the in-progress notification set; otherwise
        // the general set is scheduled, if present.
        if (paused)
        {
            var gameSave = MonoSingleton<SaveHelpers>.Instance.GetEndlessSave();
            if (!string.IsNullOrEmpty(gameSave))
            {
                if (settings.inProgressPushNotificationInfos != null)
                {
                    for (int i = 0; i < settings.inProgressPushNotificationInfos.Length; i++)
                    {
                        // Title and message are localisation keys resolved through TextManager
                        // before scheduling.
                        Core.LocalPushNotification.SendLocalPushNotification(settings.inProgressPushNotificationInfos[i].timeInMilliSeconds, Core.Localisation.TextManager.Get(settings.inProgressPushNotificationInfos[i].title), Core.Localisation.TextManager.Get(settings.inProgressPushNotificationInfos[i].message), "");
                    }
                }
            }
            else if (settings.pushNotificationInfos != null)
            {
                for (int i = 0; i < settings.pushNotificationInfos.Length; i++)
                {
                    Core.LocalPushNotification.SendLocalPushNotification(settings.pushNotificationInfos[i].timeInMilliSeconds, Core.Localisation.TextManager.Get(settings.pushNotificationInfos[i].title), Core.Localisation.TextManager.Get(settings.pushNotificationInfos[i].message), "");
                }
            }
        }
        else
        {
            // Resuming cancels everything scheduled at pause, so those notifications only fire
            // while the app stays in the background.
            Core.LocalPushNotification.CancelAllLocalNotifications();
        }
    }

    public void UpdateLastRewardAdTime()
    {
        m_timeSinceLastRewardAd = Date.GetEpochTimeMills();
    }
}

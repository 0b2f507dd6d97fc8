/*
 * Starts the app's shared systems in a fixed order during Awake: the debugger, an optional class
 * found by reflection, the Facebook SDK, text, server, save and menu singletons, the analytics
 * handler keyed by the stored player id, ads, products, the theme, the root canvas, levels and the
 * splash screen. The same object then passes app pause and resume on to game events, analytics,
 * the server queue and ads, and turns the Escape key into a system back event. Facebook's hide
 * callback freezes and restores game time.
 */
using System;
using Core;
using Core.Analytics;
using Core.Ads;
using Core.Debugging;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Facebook.Unity;
using Evrario;
using Evrario.Market;
using UI;
using UnityEngine;

public class Bootstrap : MonoSingleton<Bootstrap>
{
    [SerializeField] private GameObject m_themeManager;
    [SerializeField] private Canvas m_canvas;

    #region MonoSingleton Handlers

    protected override void Init()
    {
    }

    protected override void Awake()
    {
        base.Awake();

        // The 60 fps target is set only on the iPhone player; other platforms keep Unity's
        // default.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 60;
        }

        Debugger.Init(typeof(SharedSystems.Systems), null);

        // Type.GetType with a bare name returns null when no such type is found, so the instance
        // is created only if the class exists. The created object is not kept.
        Type unversionedClassType = Type.GetType("UnversionedClass");

        if (unversionedClassType != null)
        {
            Activator.CreateInstance(unversionedClassType);
        }

        // FB.Init is called only when the SDK is not yet initialised; otherwise the app is
        // activated directly, which is also what the init callback does on success.
        if (!FB.IsInitialized)
        {
            FB.Init(FBInitCallback, FBOnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }

        TextManager.Initialize();

        PlinkoServer.Instance.Touch();
        PlinkoGameSettingsManager.Instance.Touch();
        PlinkoSaveData.Instance.Touch();

        MenuObserver.Instance.Touch();
        PlayerHandler.Instance.Touch();
        RateAppManager.Instance.Touch();
        CrossPromotionManager.Instance.Touch();
        BankManager.Instance.Touch();

        AppDelegateLoudspeaker.Instance.SetReadyForMessages();

        CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds(CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS);
        CrossPromotionBanner.ConfigureCrossPromotionBannerAds(CrossPromotionLocations.BANNER);

        // A null or empty player id passes null to the analytics handler; any other id is passed
        // through unchanged.
        if (string.IsNullOrEmpty(PlinkoServer.Instance.AuthDetails.authPlayerId))
        {
            //logged out
            Handler.Initialize(null);
        }
        else
        {
            //logged on or in guest mode
            Handler.Initialize(PlinkoServer.Instance.AuthDetails.authPlayerId);
        }

        AssignEventsToAnalyticsHandler();

        LocalPushNotification.CancelAllLocalNotifications();

        PopupTracker.Instance.Touch();
        S3Manager.Instance.Touch();

        AdsManager.Instance.Touch();
        // Whether an interstitial may show at a location is decided by the game settings method
        // given here.
        AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(GameSettingsUtils.Instance.CanShowInterstitialAtLocation);

        ProductManager.Instance.RegisterProducts(new PlinkoProducts());

        DeviceSettingsManager.Instance.Touch();

        AppsFlyerSetup.Instance.Touch();

        //Init the theme Manager
        if (m_themeManager != null)
        {
            GameObject.Instantiate(m_themeManager);
        }

        ScreenManager.Instance.SetRootCanvas(m_canvas);

        LevelManager.Instance.FetchLevels();

        GameManager.Instance.ShowSplashScreen();

        AdsManager.Instance.SetBannerPosition(IronSourceBannerPosition.BOTTOM);
        // Banners are enabled only when the slow-device check returns false.
        AdsManager.Instance.EnableBannerAds(!SlowDeviceCheck.IsSlowDevice());

        AdsManager.Instance.LoadInterstitial();
    }

    protected override void Start()
    {
        base.Start();
    }

    #endregion

    #region Analytics Helpers

    private void AssignEventsToAnalyticsHandler()
    {
    }

    #endregion

    #region App Life Cycle

    public void OnApplicationPause(bool paused)
    {
        //Notify onPause Event
        GameEvents.SendPauseEvent(paused);

        // Pausing flushes the analytics session and the server queue. Resuming reactivates
        // Facebook only if it is initialised, then asks the ads manager to lock the screen.
        if (paused)
        {
            //Send analytics data
            Handler.FlushSession();

            //Flush the server queue
            Server.Instance.FlushQueue();
        }
        else
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }

            //Try to lock screen ad if needed
            AdsManager.Instance.LockScreen();
        }
    }

    #endregion

    #region FB Initialise Callback

    /// <summary>
    /// Runs after FB.Init finishes. On failure it only logs and does not retry.
    /// </summary>
    void FBInitCallback()
    {
        // Once FB is initialized, activate the app
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    //To Pause the game when the game is minimized
    void FBOnHideUnity(bool isGameShown)
    {
        // A timeScale of 0 stops scaled game time while hidden, and 1 restores normal speed.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    #endregion

    #region Update

    protected override void Update()
    {
        base.Update();

        // Unity reports the Android back button as KeyCode.Escape, so this check covers that
        // button too.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GeneralEvents.SendSystemBackPressedEvent();
        }
    }

    #endregion
}

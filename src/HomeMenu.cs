/*
 * Runs the home screen. Start subscribes to the country-code, back-button and ad-availability
 * events, then fills the button labels and best-level text, keeps the ranking widget hidden, tries
 * a boot cross-promotion interstitial, places at most one cross-promotion and starts menu music if
 * the music channel is silent. The game-settings flag isChallengeMainGameMode decides which of the
 * two main buttons opens the challenge menu and which starts an endless game, so the labels in
 * SetUpHome and the two press handlers must stay in step. OnDestroy removes each handler that
 * Start added. The ranking button chains a Facebook publish login and a read login, then
 * reconciles the local best endless level with the leaderboard before the widget fetches its data.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Debugging;
using Core.Events;
using Core.Facebook;
using Core.Localisation;
using Core.Utils;
using Core.XP;
using Evrario;
using Evrario.Market;
using EvrarioObjects;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class HomeMenu : XPBarScreen
{
    [SerializeField]
    private Text m_bestScore;
    [SerializeField]
    private Text m_TopButtonText;
    [SerializeField]
    private Text m_BottomButtonText;
    [SerializeField]
    private GameObject m_Settings;
    [SerializeField]
    private RankingScreen m_rankingWidget;
    [SerializeField]
    private GameObject m_ratingPopUp;
    [SerializeField]
    private GameObject m_noAdsButton;

    [SerializeField]
    private GameObject m_crossPromoAmbientContainer;
    [SerializeField]
    private GameObject m_crossPromoAmbientModel;
    [SerializeField]
    private GameObject m_crossPromoFeatureContainer;
    [SerializeField]
    private GameObject m_crossPromoFeatureModel;

    [SerializeField]
    private GameObject m_logo;
    public const string CROSS_PROMOLOCATION = "home_screen";
    public const string CROSS_PROMOLOCATION_FEATURE = "home_screen_feature";

    private const float CROSS_PROMO_AMBIENT_LOGO_SCALE = 0.7f;
    private const string ONE_LINK = "http://onelink.to/czbe2a";


    /// <summary>
    /// Static permission list passed to LoginRead by both OnRankingPressed and
    /// WaitForFBInitAndLogin, and shared by every instance of the menu.
    /// </summary>
    private static List<string> m_fbPermissions = new List<string>() { "user_friends", "publish_actions" };
    #region Unity Functions
    protected override void Start()
    {
        base.Start();

        // These are static events reached through their type names, so each subscription here must
        // keep its matching removal in OnDestroy, or the destroyed menu would still be called.
        DeviceSettings.RecievedCountryCodeNetwork += HandleRecievedCountryCodeNetwork;
        GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;
        AdEvents.AdsAvailability += HandleAdsAvailability;

        SetUpHome();
        // The ranking widget stays inactive until OnRankingPressed activates it.
        m_rankingWidget.gameObject.SetActive(false);
       
        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();

        GenerateCrossPromotion();
        

        // Hides the no-ads button when it has already been bought; HandleAdsAvailability and
        // NoAdsFinished check the same purchase state again later.
        if (MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds())
        {
            m_noAdsButton.SetActive(false);
        }

        
        // Menu music starts only when the music channel's source is idle, so coming back home
        // while the track is playing does not restart it.
        if ( !(MonoSingleton<AudioManager>.Instance.GetChannel((int)CHANNELS.MUSIC).GetAudioSource().isPlaying))
        {
            MonoSingleton<AudioManager>.Instance.Play(AudioClips.BALL_BLAST_MENU_BG, (int)CHANNELS.MUSIC );
        }
    }

    protected override void OnEnable ()
    {
    }


    /// <summary>
    /// Example: the top label always reads Play; the bottom one reads Endless in challenge-main
    /// mode and Challenges otherwise, which matches where OnChallengeModePressed sends the player.
    /// </summary>
    private void SetUpHome()
    {
        var gmSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        if (gmSettings.isChallengeMainGameMode)
        {
            m_TopButtonText.text = TextManager.Get("HomeMenu.Play");
            m_BottomButtonText.text = TextManager.Get("HomeMenu.Endless");
        }
        else
        {
            m_TopButtonText.text = TextManager.Get("HomeMenu.Play"); // endless button
            m_BottomButtonText.text = TextManager.Get("HomeMenu.Challenges");
        }

        // The stored banned flag is written by HandleRecievedCountryCodeNetwork, so it reflects
        // the last country code received.
        if (MonoSingleton<SaveHelpers>.Instance.GetIsFBBanned())
        {
            m_rankingWidget.gameObject.SetActive(false);
        }

        int bestLevel = MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel();

        // A stored best of 0 or lower counts as no endless run and is shown as a dash; a best of
        // 12 is formatted into the localised text.
        if (bestLevel <= 0)
        {
            m_bestScore.text = " - ";
        }
        else
        {
            m_bestScore.text = string.Format(TextManager.Get("HomeScreen.EndlessBest"), bestLevel);
        }

        m_rankingWidget.gameObject.SetActive(false);

       
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy();

        DeviceSettings.RecievedCountryCodeNetwork -= HandleRecievedCountryCodeNetwork;
        GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;

        AdEvents.AdsAvailability -= HandleAdsAvailability;
    }
    #endregion
    #region Events
    /// <summary>
    /// Back only closes the settings popup, and plays the back sound, when that popup is showing in
    /// the hierarchy; otherwise this handler does nothing.
    /// </summary>
    private void AndroidBackButtonPressed()
    {
        if (m_Settings.activeInHierarchy)
        {
            m_Settings.SetActive(false);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioManager.CHANNEL_MASTER);
        }
    }

    /// <summary>
    /// The availability flag is only logged; whether the no-ads button shows depends solely on
    /// whether no-ads has been bought.
    /// </summary>
    private void HandleAdsAvailability(bool available)
    {
        Debugger.Log("HandleAdsAvailability: " + available, (int)DebugTags.GENERAL);
        m_noAdsButton.SetActive(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
    }

    /// <summary>
    /// The code is upper-cased before comparison, so lower-case input matches too. A match with
    /// either listed code hides the ranking widget and stores the banned flag; any other code
    /// clears it.
    /// </summary>
    private void HandleRecievedCountryCodeNetwork(string code)
    {
        if (code.ToUpper() == "CN" || code.ToUpper() == "CHN")
        {
            m_rankingWidget.gameObject.SetActive(false);
            MonoSingleton<SaveHelpers>.Instance.SetIsFBBanned(true);
        }
        else
        {
            MonoSingleton<SaveHelpers>.Instance.SetIsFBBanned(false);
        }
    }
    #endregion
    #region mm-state-stuff
    /// <summary>
    /// Music is stopped before control passes to GameManager, and the play event is sent
    /// afterwards.
    /// </summary>
    private void StartEndlessGame()
    {
        MonoSingleton<AudioManager>.Instance.Stop((int)CHANNELS.MUSIC);       
        MonoSingleton<GameManager>.Instance.PlayFromHome();
        Dispatcher.SendEvent("play_pressed");
    }

    private void OpenChallengeMenu()
    {
        Dispatcher.SendEvent("adventure_pressed");
        MonoSingleton<GameManager>.Instance.ShowChallengeMenu();
    }
    #endregion
    #region On Button Pressed functions

    /// <summary>
    /// Top button: in challenge-main mode it opens the challenge menu, otherwise it starts an
    /// endless game. OnChallengeModePressed does the reverse.
    /// </summary>
    public void OnPlayPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START, (int)CHANNELS.UI);
        var gmSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        if (gmSettings.isChallengeMainGameMode)
        {
            OpenChallengeMenu();
        }
        else
        {
            StartEndlessGame();
        }
        
    }

    public void OnChallengeModePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START, (int)CHANNELS.UI);
        var gmSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        if (gmSettings.isChallengeMainGameMode)
        {
            StartEndlessGame();

        }
        else
        {
            OpenChallengeMenu();
        }
    }

    public void OnSettingsbuttonPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, (int)CHANNELS.UI);
        // The settings object is activated before Init is called on its SettingsPopUp, so the
        // popup is set up again each time it opens.
        m_Settings.SetActive(true);
        SettingsPopUp settingspopup = m_Settings.GetComponent<SettingsPopUp>();
        settingspopup.Init();
        Dispatcher.SendEvent("settings_opened");
    }
		
    public void OnNoAdsPressed()
    {
        // With no connection a popup is shown and no purchase is attempted.
        bool hasInternet = (Application.internetReachability != NetworkReachability.NotReachable);
        if (!hasInternet)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, (int)CHANNELS.UI);
        // The purchase result comes back later through NoAdsFinished, not from this call.
        MonoSingleton<ProductManager>.Instance.BuyNoAds(NoAdsFinished);
        Dispatcher.SendEvent("no_ads_pressed");
    }

    /// <summary>
    /// On success AdsManager is told first, and the button is hidden only if ProductManager now
    /// reports the purchase. Any other result is logged and the button stays.
    /// </summary>
    private void NoAdsFinished(Product product, ProductManager.PurchaseResult result)
    {
        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            MonoSingleton<AdsManager>.Instance.OnPurchasedNoAds();

            if (MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds())
            {
                m_noAdsButton.SetActive(false);
            }
        }
        else
        {
            Debugger.Error("Purchase failure");
        }
    }

    public void OnHideSettings()
    {
        m_Settings.SetActive(false);
    }

    public void OnRateUsPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, (int)CHANNELS.UI);
        var gmSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

        // When the flag is false, the in-game rating popup opens and SetDestroyOnRate(false) keeps
        // it after rating. When it is true, the store link for Android or iPhone opens, or the
        // general link on any other platform. The analytics event is sent only in the store
        // branch.
        if (!gmSettings.rateUsGoesToAppStore)
        {
            m_ratingPopUp.SetActive(true);
            RatingWidget rateWidget = m_ratingPopUp.GetComponent<RatingWidget>();
            rateWidget.Init();
            rateWidget.SetDestroyOnRate(false);
        }
        else //if it does go to the appstore, just go to the app store
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                Application.OpenURL(gmSettings.links.appstoreAndroidURL);
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Application.OpenURL(gmSettings.links.appstoreIOSURL);
            }
            else
            {
                Application.OpenURL(gmSettings.links.appstoreURL);
            }
            Dispatcher.SendEvent("rate_us_home_pressed");

        }

    }

    public void OnRankingPressed()
    {
        // The widget is shown at once. If the player is not logged in, a publish login runs, then
        // a read login with m_fbPermissions, then the logged-in flag is saved and the player's own
        // leaderboard score is read. A failure at either login only logs an error and leaves the
        // widget shown without fetched data.
        m_rankingWidget.gameObject.SetActive(true);

        if (!FacebookHelper.IsLoggedIn())
        {
            // The local best is captured at press time, so the callbacks below compare against
            // that value.
            int highScore = MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel();

            FacebookHelper.LoginPublish(() =>
            {
                //login fail. Just show the ranking widget
                Debugger.Error("FB login error");
            },
            () =>
            {
                FacebookHelper.LoginRead(() =>
                {
                    //login fail. Just show the ranking widget
                    Debugger.Error("FB login error");
                },
                () =>
                {
                    MonoSingleton<SaveHelpers>.Instance.SetIsFBLoggedIn(true);
                    //Checks if current highscore is online highscore first
                    FacebookHelper.GetMyLeaderboardScore((string score) =>
                    {
                        var data = JsonUtility.FromJson<FBLeaderboardData>(score);
                        // Example: with 15 online and 10 locally, the best text shows 15 and the
                        // widget fetches. With 10 against 10, or an empty result, the local 10 is
                        // posted and the fetch waits until the post completes.
                        if (data.data != null && data.data.Length > 0 && data.data[0].score > highScore)
                        {
                            m_bestScore.text = data.data[0].score.ToString();
                            m_rankingWidget.FetchData();
                        }
                        else
                        {
                            FacebookHelper.PostLeaderboardScore(highScore, () =>
                            {
                                m_rankingWidget.FetchData();
                            });
                        }
                    }, () => //no score, set it as higscore
                    {
                        // When no score could be read, the local best is posted and the widget
                        // fetches only after the post completes.
                        FacebookHelper.PostLeaderboardScore(highScore, () =>
                        {
                            m_rankingWidget.FetchData();
                        });
                    });//end get lead score
                }, m_fbPermissions);//end login read
            });//end loginpublish
        } // end non login
        else
        {
            // Already logged in: the widget fetches straight away and scores are not reconciled.
            m_rankingWidget.FetchData();
        }

    }

    /// <summary>
    /// Waits until Facebook reports it is initialised, then runs a read login with empty callbacks
    /// only if the player is not already logged in.
    /// </summary>
    private IEnumerator WaitForFBInitAndLogin()
    {
        yield return new WaitUntil(FacebookHelper.IsInitialized);

        if (!FacebookHelper.IsLoggedIn())
        {
            FacebookHelper.LoginRead(() =>
               {

               },
            () =>
            {

            }, m_fbPermissions);
        }
    }

    /// <summary>
    /// Pushes the customisation screen and passes OnCustomiseClosed, so HideXPBar(false) runs when
    /// that screen closes.
    /// </summary>
    public void OnCustomisePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, (int)CHANNELS.UI);
        UI.Screen screen = PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN);
        CustomiseScreen customiseScreen = screen.GetComponent<CustomiseScreen>();
        customiseScreen.Config(OnCustomiseClosed);
    }

    private void OnCustomiseClosed()
    {
        HideXPBar(false);
    }

    /// <summary>
    /// Places at most one promotion. The feature slot wins when its model is assigned and the
    /// manager allows that location, and it gets the logo as a visual dependency. Otherwise the
    /// ambient slot is used under the same two checks, and the logo shrinks to 0.7 of its size.
    /// </summary>
    private void GenerateCrossPromotion()
    {
        bool featureableAvalaible = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURE);

        // The logo starts from full scale; only the ambient branch shrinks it.
        m_logo.transform.localScale = Vector3.one;

        if (m_crossPromoFeatureModel != null && featureableAvalaible)
        {
            List<CrossPromotion.VisualDependency> visualDependencies = new List<CrossPromotion.VisualDependency>();
            visualDependencies.Add(new CrossPromotion.VisualDependency(false, m_logo));

            GameObject crossPromoFeature = Instantiate(m_crossPromoFeatureModel, m_crossPromoFeatureContainer.transform);
            crossPromoFeature.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.FEATURE, CROSS_PROMOLOCATION_FEATURE, visualDependencies);
        }
        else
        {
            bool ambientAvalaible = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);
            
            if (m_crossPromoAmbientModel != null && ambientAvalaible)
            {
                m_logo.transform.localScale = Vector3.one * CROSS_PROMO_AMBIENT_LOGO_SCALE;
                GameObject crossPromoAmbient = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
                crossPromoAmbient.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION);
            }
            
        }
    }

    #endregion
}

/*
 * Shows the game-over popup for an endless run. Initialise displays the current and best score and
 * handles a new high score (a delayed banner, the times-beaten counter and a menu trigger). It
 * also gets the XP award from LevelManager, passes it to XPManager after half a second and tries a
 * special offer. Each exit button first makes sure the pending XP grant has happened through
 * CheckXPCoroutine, then interrupts the XP bar and continues in its callback. Start separately
 * places an ambient cross-promotion when one is allowed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using Core.XP;
using Core.Analytics;
using Core.Localisation;
using Core.Ads;
using Evrario;
using Evrario.Market;

public class LevelFinished : PopupBase
{
    [SerializeField]
    private Text m_currentScore;
    [SerializeField]
    private Text m_bestScore;
    [SerializeField]
    private GameObject m_newHighScoreObject;
    [SerializeField]
    private DoubleXPButton m_doubleXPButton;
    [SerializeField]
    private GameObject m_crossPromoAmbientContainer;
    [SerializeField]
    private GameObject m_crossPromoAmbientModel;

    private const float XP_WAIT_TIME = 0.5f;
    private const float SFX_WAIT_TIME = 0.3f;
    public const string CROSS_PROMOLOCATION = "endless_game_over";

    /// <summary>
    /// Set by Initialise; every button handler calls InterruptBar on it, so Initialise must run
    /// before any press.
    /// </summary>
    private XPBar m_xpBar;

    private int m_xpToGive;
    /// <summary>
    /// Non-null only while the delayed grant is pending; GiveXP and CheckXPCoroutine both clear it,
    /// so the XP is granted once.
    /// </summary>
    private Coroutine m_giveXPCoroutine;

    protected override void Start ()
    {
        base.Start();
        GenerateCrossPromotion();
    }

    public void Initialise(int currentScore, int previousHighScore, XPBar xpBar)
    {     
        // The best text first shows the previous high score. Example: current 20 against previous
        // 15 rewrites it to 20, shows the banner after 1 second and increments the saved counter.
        m_bestScore.text = string.Format(TextManager.Get("GameOver.BestScore"), previousHighScore);
        m_currentScore.text = string.Format(TextManager.Get("GameOver.CurrentScore"), currentScore);
        m_xpBar = xpBar;

        if (currentScore > previousHighScore)
        {            
            m_bestScore.text = string.Format(TextManager.Get("GameOver.BestScore"), currentScore);

            StartCoroutine(ShowTopScore());

            // Reads, increments and saves the counter, then passes the new value to the menu
            // trigger.
            int timesBeanted = MonoSingleton<SaveHelpers>.Instance.GetTimesBeaten();
            timesBeanted++;
            MonoSingleton<SaveHelpers>.Instance.SetTimesBeaten(timesBeanted);

            MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, timesBeanted);
        }

        // The amount returned by AwardEndlessXP is used both for the double-XP button and for the
        // delayed grant.
        m_xpToGive = MonoSingleton<LevelManager>.Instance.AwardEndlessXP(currentScore);
        m_doubleXPButton.Config(m_xpToGive, AwardDoubleXp);
        m_giveXPCoroutine = StartCoroutine(GiveXP());

        MonoSingleton<SpecialOfferManager>.Instance.TryShowSpecialOfferAtLocation("location_endless_game_over");
    }

    private IEnumerator GiveXP()
    {
        yield return new WaitForSeconds(XP_WAIT_TIME);
        MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
        m_giveXPCoroutine = null;
    }

    private void AwardDoubleXp()
    {
    }

    private IEnumerator ShowTopScore ()
    {
        yield return new WaitForSeconds(1f);
        m_newHighScoreObject.SetActive(true);
    }

    /// <summary>
    /// If the grant is still waiting, it is stopped and the XP is given now, so leaving before 0.5
    /// seconds loses nothing. If the grant has already run, nothing happens.
    /// </summary>
    private void CheckXPCoroutine()
    {
        if (m_giveXPCoroutine != null)
        {
            StopCoroutine(m_giveXPCoroutine);
            m_giveXPCoroutine = null;
            MonoSingleton<XPManager>.Instance.GiveXP(m_xpToGive);
        }
    }

    public void OnRetryLevelPressed()
    {
        StartCoroutine(OnRetryLevelPressedCoroutine());
    }

    private IEnumerator OnRetryLevelPressedCoroutine()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1f);
        // The sound plays first, then a 0.3-second wait comes before analytics and leaving.
        yield return new WaitForSeconds(SFX_WAIT_TIME);
        MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "retry");
        CheckXPCoroutine();
        m_xpBar.InterruptBar(() =>
        {
            // The interstitial is given RestartLevel as its follow-up; the interstitial time is
            // recorded only when an ad actually played.
            bool didPlayAd = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_game_over_retry", MonoSingleton<GameManager>.Instance.RestartLevel);
            if(didPlayAd == true)
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(Date.GetEpochTimeMills());
        }
        , false);
    }

    public void OnQuitPressed()
    {
        StartCoroutine(OnQuitPressedCoroutine());
    }

    private IEnumerator OnQuitPressedCoroutine()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK, AudioManager.CHANNEL_MASTER, 1f);
        yield return new WaitForSeconds(SFX_WAIT_TIME);
        MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "home");
        CheckXPCoroutine();
        m_xpBar.InterruptBar(() =>
           {
               // Same flow as retry, but the follow-up returns to the main menu.
               bool didPlayAd = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_game_over_home", MonoSingleton<GameManager>.Instance.PopBackToMainMenu);
               if (didPlayAd == true)
                   MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(Date.GetEpochTimeMills());
           }
        , false);
    }

    /// <summary>
    /// Unlike retry and quit, there is no wait after the sound; the customisation screen is pushed
    /// once the bar has been interrupted.
    /// </summary>
    public void OnCustomisePressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1f);
        MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "game_over", "cosmetics");
        CheckXPCoroutine();
        m_xpBar.InterruptBar(() => 
        {
            PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.CUSTOMIZATION_SCREEN);
        }
        , false);
    }

    /// <summary>
    /// An ambient promotion is created only when its model is assigned and the manager allows the
    /// ambient location.
    /// </summary>
    private void GenerateCrossPromotion()
    {
        bool ambientAvalaible = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.AMBIENT);

        if (m_crossPromoAmbientModel != null && ambientAvalaible)
        {
            GameObject crossPromoAmbient = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
            crossPromoAmbient.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION);
        }
    }
}

/*
 * Offers a power-up selection from a button that works only while cannon input is allowed. For
 * no-ads buyers, where settings allow, a press opens the selection directly. Offline, it shows a
 * no-connection popup. Otherwise it blocks cannon input and goes through a one-time watch-video
 * confirmation and a rewarded ad. A finished ad, a no-internet result or an unavailable ad all
 * open the selection popup; any other result just re-enables input. The popup reports a picked
 * type or a cancel, after which it is destroyed and the delegate removes this power-up.
 */
using Core.Utils;
using Evrario.Market;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpAvailable : BaseBehaviour
{
    #region Constants

    private const string ANIM_INTRO = "Intro";
    private const string ANIM_DEFAULT = "Default";

    private const string ENDLESS_POWER_UP_AD = "endless_power_up";

    #endregion

    #region Variables

    /// <summary>
    /// True from opening the selection popup until it is used or cancelled; read through
    /// IsPowerUpSelectionOnScreen.
    /// </summary>
    private bool m_powerUpOnScreen = false;

    [SerializeField]
    private GameObject m_prefabVideoConfirm = null;

    [SerializeField]
    private GameObject m_prefabPowerUpSelectionSpinner = null;

    [SerializeField]
    private GameObject m_prefabPowerUpSelectionRandomiser = null;
    
    [SerializeField]
    private Button m_powerUpButton = null;

    /// <summary>
    /// Told to remove the power-up once the selection popup closes, whether a power-up was picked
    /// or not.
    /// </summary>
    private IDelegate m_delegate;

    /// <summary>
    /// Set only while the watch-video confirmation popup exists; both of its answers destroy it and
    /// clear this.
    /// </summary>
    private WatchVideoForPowerUp m_watchVideoForPowerUp;
    private PowerUpSelection m_powerUpSelection = null;

    #endregion

    #region Interfaces

    public interface IDelegate
    {
        void RemovePowerUp();
    }

    #endregion

    #region Methods

    public void Initialise(IDelegate myDelegate)
    {
        m_delegate = myDelegate;
        
        Dispatcher.SendEvent("powerup_appeared");
    }

    private bool ShouldNoAdsGivePowerUp()
    {
        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        var powerUpSetting = gameSettings.powerUpSettings;

        return powerUpSetting.noAdForPowerupIfPurchasedNoAds;
    }

    public bool IsPowerUpSelectionOnScreen()
    {
        return m_powerUpOnScreen;
    }

    /// <summary>
    /// Button Pressed
    /// </summary>
    public void OnUsePowerUpPressed()
    {
        //proceed to choose power up if interaction with cannon is allowed
        if (!MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed())
        {
            // Presses are ignored while cannon input is blocked, which also stops repeat presses
            // during the ad flow because ShowPowerUpAdvert blocks input first.
            return;
        }

        bool hasPurchasedNoAds = MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds();
        // No-ads buyers skip the ad only when the settings flag allows it; the selection then
        // opens without the connectivity check.
        if (hasPurchasedNoAds && ShouldNoAdsGivePowerUp())
        {
            RewardAdvertCallback();
        }
        else
        {
            bool connection = Application.internetReachability != NetworkReachability.NotReachable;

            if(!connection)
            {
                // Input stays blocked while the popup shows; OnNoConnectionClosed re-enables it
                // whichever button closes it.
                MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", OnNoConnectionClosed);
            }
            else
            {
                ShowPowerUpAdvert();
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.POWERUP_BUTTON_PRESSED, AudioManager.CHANNEL_SFX);
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_powerUpButton != null)
        {
            // Polled every frame so the button greys out whenever cannon input is blocked.
            m_powerUpButton.interactable = MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed();
        }
    }

    #region Handlers

    private void ShowPowerUpAdvert()
    {
        if (MonoSingleton<GameManager>.Instance.GetCannonInteractionAllowed())
        {
            MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);

            // The confirmation is asked for only until the player accepts once; the saved flag
            // sends later presses straight to the ad.
            if (!MonoSingleton<SaveHelpers>.Instance.GetConfirmedWatchVideoForPowerUp())
            {
                ShowConfirmWatchVideo();
            }
            else
            {
                ShowRewardAdvertForPowerUp();
            }
        }
    }

    private void ShowConfirmWatchVideo()
    {
        GameObject videoConfirm = Instantiate(m_prefabVideoConfirm);
        videoConfirm.transform.SetParent(MonoSingleton<GameManager>.Instance.GetCanvas().transform, false);
        m_watchVideoForPowerUp = videoConfirm.GetComponent<WatchVideoForPowerUp>();
        m_watchVideoForPowerUp.Initialise(WatchVideoConfirmed, WatchVideoCancelled);
    }

    private void WatchVideoConfirmed()
    {
        MonoSingleton<SaveHelpers>.Instance.SetConfirmedWatchVideoForPowerUp(true);

        GameObject.Destroy(m_watchVideoForPowerUp.gameObject);
        m_watchVideoForPowerUp = null;

        ShowRewardAdvertForPowerUp();
        Dispatcher.SendEvent("powerup_pressed", "choice", "yes");
    }

    private void WatchVideoCancelled()
    {
        // Cancelling undoes the block set in ShowPowerUpAdvert, so the button works again.
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);

        GameObject.Destroy(m_watchVideoForPowerUp.gameObject);
        m_watchVideoForPowerUp = null;

        Dispatcher.SendEvent("powerup_pressed", "choice", "no");
    }

    private void OnNoConnectionClosed(int buttonIndex)
    {
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
    }

    private void ShowRewardAdvertForPowerUp()
    {
        // When no ad can be shown, the selection opens anyway.
        if (MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd(ENDLESS_POWER_UP_AD))
        {
            MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((result) =>
            {
                switch (result)
                {
                    case AdsManager.VideoResult.Finished:
                        {
                            //show reward
                            RewardAdvertCallback();
                            break;
                        }
                    case AdsManager.VideoResult.FailedNoInternet:
                        {
                            //give power up if no internet
                            RewardAdvertCallback();
                            break;
                        }
                    // Any other result, such as a skip, gives nothing and re-enables cannon input
                    // so the button can be pressed again.
                    default:
                        {
                            //player skipped the video, re-enable the power up
                            MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
                            break;
                        }
                }
            }, ENDLESS_POWER_UP_AD);
        }
        else
        {
            //Fallback to giving reward when no ads
            RewardAdvertCallback();
        }
    }

    private void RewardAdvertCallback()
    {
        ShowPowerUpSelection();
    }

    private void ShowPowerUpSelection()
    {
        m_powerUpOnScreen = true;

        var gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();
        var powerUpSetting = gameSettings.powerUpSettings;

        // The settings choose between the spinner and the randomiser popup.
        GameObject prefabPowerUpSelection = powerUpSetting.useSpinner
            ? m_prefabPowerUpSelectionSpinner
            : m_prefabPowerUpSelectionRandomiser;
        
        GameObject objectPowerUpSelection = Instantiate(prefabPowerUpSelection);
        objectPowerUpSelection.transform.SetParent(MonoSingleton<GameManager>.Instance.GetCanvas().transform, false);

        m_powerUpSelection = objectPowerUpSelection.GetComponent<PowerUpSelection>();
        // Initialise runs before the counter below is raised, so the popup sees the count of
        // earlier uses: the first ever use reads 0 and then stores 1.
        m_powerUpSelection.Initialise(PowerUpSelected, PowerUpCancelled);

        int numberOfUses = SaveDataManager.GetInt("power_up_num_uses", 0);
        ++numberOfUses;
        SaveDataManager.SetInt("power_up_num_uses", numberOfUses);
    }

    #endregion

    public void PlayIntro(bool playIntro)
    {
        Animator anim = GetComponent<Animator>();

        if(playIntro)
        {
            anim.Play(ANIM_INTRO);
        }
        else
        {
            anim.Play(ANIM_DEFAULT);
        }
    }

    private void PowerUpCancelled()
    {
        m_powerUpOnScreen = false;

        GameObject.Destroy(m_powerUpSelection.gameObject);
        m_powerUpSelection = null;

        // The power-up is removed even when the player cancels.
        m_delegate.RemovePowerUp();
    }

    private void PowerUpSelected(GameManager.PowerUpType powerUpType)
    {
        m_powerUpOnScreen = false;

        GameObject.Destroy(m_powerUpSelection.gameObject);
        m_powerUpSelection = null;

        // Save data for the total number of powerups used
        SaveDataManager.SetInt("POWERUPS_USED_COUNT", SaveDataManager.GetInt("POWERUPS_USED_COUNT", 0) + 1);

        //Need to send new event to signal the power up has been selected.
        GameEvents.SendPowerUpSelectedEvent(powerUpType);

        m_delegate.RemovePowerUp();
    }

    #endregion
}

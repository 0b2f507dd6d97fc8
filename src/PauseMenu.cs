/*
 * Runs the in-game pause popup. On creation it syncs the audio icons with the audio manager and
 * blocks cannon input. Closing it, by button or by the system back event, re-allows input and
 * unpauses. Retry and quit each send a game-over analytic and run the restart or navigation inside
 * the callback given to TryToShowInterstitial. They store the interstitial time when an ad was
 * shown. A single confirmation popup, held in m_areYouSureMenu, guards retry in endless games
 * only.
 */
using System;
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using Core.Events;
using PlinkoCore;
using UnityEngine;

/// <summary>
/// Pause menu class, handles displaying
/// a pause menu for the game.
/// </summary>
public class PauseMenu : PlinkoBaseBehaviour
{
    #region Variables

    /// <summary>
    /// Prefab instantiated by CreateAreYouSure for the restart confirmation; it must carry an
    /// AreYouSureMenu component.
    /// </summary>
    [SerializeField]
    private GameObject m_prefabAreYouSure = null;

    /// <summary>
    /// The object to show when the audio is off
    /// </summary>
    [SerializeField]
    private GameObject m_audioOffObject = null;

    /// <summary>
    /// The object to show when the audio is on
    /// </summary>
    [SerializeField]
    private GameObject m_audioOnObject = null;

    /// <summary>
    /// Current confirmation popup, or null when none is open; CreateAreYouSure only builds one
    /// while this is null, and RemoveAYS clears it.
    /// </summary>
    private AreYouSureMenu m_areYouSureMenu = null;

    #endregion

    #region Life Cycle

    protected override void Awake()
    {
        base.Awake();

        // Creating the menu drops the power-up hand hint and blocks cannon input; closing it
        // re-enables input through SetCannonInteractionAllowedFromPause.
        MonoSingleton<FTUEManager>.Instance.RemovePowerUpHandFTUE();
        SetVolume();
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
    }
    
    protected override void Start()
	{
		base.Start();

		// The back event closes the pause like the close button; OnDestroy unsubscribes so the
		// handler is not left attached to a destroyed menu.
		GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;
	}

    private void AndroidBackButtonPressed()
    {
        OnPauseClosedPressed();

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Repeats the Awake setup, so calling it refreshes the icons to the current audio state and
    /// blocks cannon input again.
    /// </summary>
    public void Init()
    {
        SetVolume();
        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(false);
    }

    /// <summary>
    /// Set the volume icon 
    /// </summary>
    private void SetVolume()
    {
        if(MonoSingleton<AudioManager>.Instance.AudioEnabled)
        {
            m_audioOffObject.SetActive(false);
            m_audioOnObject.SetActive(true);
        }
        else
        {
            m_audioOffObject.SetActive(true);
            m_audioOnObject.SetActive(false);
        }
    }

    public void OnRetryPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_START);

        // Only endless games ask for confirmation before restarting; every other game type
        // restarts at once.
        if(MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
        {
            // The popup gets the text key and ConfirmRestart as its confirm action; CancelAYS, its
            // cancel action, only closes it.
            CreateAreYouSure("AreYouSureMenu.Restart", ConfirmRestart);
        }
        else
        {
            ConfirmRestart();
        }
    }

    public void OnQuitPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);

        // Quitting skips the confirmation popup in every game type.
        ConfirmQuit();
    }

    /// <summary>
    /// Toggle the game music
    /// </summary>
    public void OnSoundPress()
    {
        if (MonoSingleton<AudioManager>.Instance.AudioEnabled)
        {
            // The toggle clip is played before audio is switched off, and the icons are set here
            // directly rather than through SetVolume.
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_OFF);
            MonoSingleton<AudioManager>.Instance.SetAudioEnable(false, true);

            m_audioOffObject.SetActive(true);
            m_audioOnObject.SetActive(false);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_TOGGLE_ON);
            MonoSingleton<AudioManager>.Instance.SetAudioEnable(true, true);

            m_audioOffObject.SetActive(false);
            m_audioOnObject.SetActive(true);
        }

        // Reports the state after the toggle, e.g. true when audio was just turned on.
        Dispatcher.SendEvent("pause_menu_sound", "enabled", MonoSingleton<AudioManager>.Instance.AudioEnabled);
    }

    /// <summary>
    /// Closes the pause popup
    /// </summary>
    public void OnPauseClosedPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.MENU_BACK);

        MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowedFromPause(true);
        MonoSingleton<GameManager>.Instance.UnPauseGame();
    }

    private void CreateAreYouSure(string confirmKey, Action confirmCallback)
    {
        if(m_areYouSureMenu == null)
        {
            GameObject obj = GameObject.Instantiate<GameObject>(m_prefabAreYouSure);
            // Parented to the pause menu's parent rather than the menu itself, keeping the
            // prefab's local layout values.
            obj.transform.SetParent(transform.parent, false);

            m_areYouSureMenu = obj.GetComponent<AreYouSureMenu>();
            m_areYouSureMenu.Initialise(confirmKey, confirmCallback, CancelAYS);
        }
    }

    private void RemoveAYS()
    {
        if(m_areYouSureMenu != null)
        {
            // Nulling the reference lets a later CreateAreYouSure build a fresh popup.
            GameObject.Destroy(m_areYouSureMenu.gameObject);
            m_areYouSureMenu = null;
        }
    }

    private void CancelAYS()
    {
        RemoveAYS();
    }

    private void ConfirmRestart()
    {
        MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "pause", "retry");
        // The restart happens in this callback, which also closes any confirmation popup; the
        // returned flag only decides whether the interstitial time is stored.
        bool interstitialShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_pause_retry", () =>
        {
            RemoveAYS();
            MonoSingleton<GameManager>.Instance.RestartLevel();
        });
        if (interstitialShown)
        {
            // Challenge games store the time under the challenge setting; every other game type,
            // not only endless, stores it under the endless one.
            if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
            {
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
            }
            else
            {
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(Date.GetEpochTimeMills());
            }
        }
    }

    private void ConfirmQuit()
    {
        MonoSingleton<GameManager>.Instance.SendGameOverEventAnalytic("failed", "pause", "home");
        bool interstitialShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("interstitial_pause_quit", () =>
        {
            RemoveAYS();
            // Any showing FTUE is removed before leaving; challenge games return to the challenge
            // screen, all others to the main menu.
            if (MonoSingleton<FTUEManager>.Instance.IsFTUEShowing())
            {
                MonoSingleton<FTUEManager>.Instance.RemoveFTUES();
            }
            if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
            {
				MonoSingleton<GameManager>.Instance.PopBackToChallenge();
            }
            else
            {
                MonoSingleton<GameManager>.Instance.PopBackToMainMenu();
            }
        });
        if (interstitialShown)
        {
            if (MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.CHALLENGE)
            {
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges(Date.GetEpochTimeMills());
            } else
            {
                MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeEndless(Date.GetEpochTimeMills());
            }
        }
    }

    #endregion
}

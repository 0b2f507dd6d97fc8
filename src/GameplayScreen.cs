/*
 * Runs the in-game HUD: the level or round number, the power-up slot, the pause button and a
 * running tally of play time. Start subscribes to game, ad and system events, and OnDestroy
 * unsubscribes. Play time is kept as a sum of finished stretches in milliseconds plus an epoch
 * mark for the current stretch. Each pause or game over adds now minus the mark to the sum.
 * Initialise creates m_saveState, which ShowPowerUpWon and RemovePowerUpAvailable then write into.
 * In endless mode the duration is saved and restored under the SESSION_SAVED_PLAYING_DURATION key.
 */
using Core.Ads;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using UI;
using UnityEngine;

public class GameplayScreen : XPBarScreen, PowerUpAvailable.IDelegate {
	#region Classes
	/// <summary>
	/// Only the power-up flag is persisted. FillFromLevel ignores its level argument and just
	/// clears the flag.
	/// </summary>
	[System.Serializable]
	public class SaveState {
		public bool m_powerUpAvailable;

		public void FillFromLevel(PlinkoServerObject.Level level) {
			m_powerUpAvailable = false;
		}
	}
	#endregion Classes

	#region Fields / Serialized
	[SerializeField] private LevelNumberPanel m_levelNumberPanel;

	[SerializeField] private RectTransform m_powerUpContainer;

	[SerializeField] private GameObject m_prefabPowerUpAvailable;

    [SerializeField] private RectTransform m_pauseTransform;
	[SerializeField] private RectTransform m_buttonsContainerTransform;
	#endregion

	#region Fields / Private
	/// <summary>
	/// Null while no power-up is shown. It is created from m_prefabPowerUpAvailable and destroyed
	/// again in RemovePowerUpAvailable.
	/// </summary>
	PowerUpAvailable m_powerUpAvailable;
	private float m_gameTimer;

	private SaveState m_saveState;

    /// <summary>
    /// Epoch milliseconds at which the current unsummed stretch of play began.
    /// </summary>
    private long m_startLevelPlayingTime;
	/// <summary>
	/// Total milliseconds of finished play stretches. GetPlayingDuration returns this value.
	/// </summary>
	private long m_pausedPlayingDuration;

	/// <summary>
	/// Set when an ad starts and cleared by the next unpause event, so the pause event that follows
	/// an ad does not open the pause menu.
	/// </summary>
	private bool m_interstitialPlaying;

	#endregion

	#region Instance methods

	/// <summary>
	/// Handlers are added before SendPowerUpWonEvent is raised, so HandlePowerUpWon receives the
	/// always-on power-up in endless mode.
	/// </summary>
	protected override void Start() {
		base.Start();
		AddEventHandlers();

		HideXPBar(true);

		if (MonoSingleton<GameManager>.Instance.IsPowerUpAlwaysOn() && MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS)
			GameEvents.SendPowerUpWonEvent();
	}

    public XPBar GetXPBar()
    {
        return m_XPBarGO;
    }

	protected override void OnDestroy() {
		base.OnDestroy();
		RemoveEventHandlers();
	}

	/// <summary>
	/// A null saveState gives a fresh state with the power-up flag false. A restored power-up is
	/// shown without its intro.
	/// </summary>
	public void Initialise( SaveState saveState ) {
		if ( saveState != null ) {
			m_saveState = saveState;
		}
		else {
			m_saveState = new SaveState();
		}

        if ( MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS ) {
            m_levelNumberPanel.SetLevelNumber( MonoSingleton<GameManager>.Instance.GetRoundNumber(), false );
        }
        else {
            // Levels are zero-based, so current level 0 is shown as 1.
            m_levelNumberPanel.SetLevelNumber( MonoSingleton<LevelManager>.Instance.GetCurrentLevel() + 1, false );
        }

		if ( m_saveState.m_powerUpAvailable ) {
			ShowPowerUpWon( false );
		}

		HideXPBar( true );

        // Endless mode resumes the saved total (default 0). In other modes the field keeps its
        // current value.
        if( MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS )
			m_pausedPlayingDuration = SaveDataManager.GetLong( "SESSION_SAVED_PLAYING_DURATION", 0 );

        // Resetting the mark here keeps time spent before Initialise out of the total.
        m_startLevelPlayingTime = Date.GetEpochTimeMills();
    }

    public void SetupHUDPositions( Vector3 worldPosition )
    {
        Vector3 buttonsPosition = m_buttonsContainerTransform.position;
        // Only the height is aligned with the world position. The container keeps its x and z.
        buttonsPosition.y = worldPosition.y;
        m_buttonsContainerTransform.position = buttonsPosition;
    }

	/// <summary>
	/// Example: with the mark at 10000 and now at 25000, 15000 ms is added and the mark moves to
	/// 25000. Endless mode also persists the total so Initialise can read it back.
	/// </summary>
	public void SaveDurationOnPause()
	{
        m_pausedPlayingDuration += Date.GetEpochTimeMills() - m_startLevelPlayingTime;
        m_startLevelPlayingTime = Date.GetEpochTimeMills();

		if( MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS )
			SaveDataManager.SetLong( "SESSION_SAVED_PLAYING_DURATION", m_pausedPlayingDuration );
    }

	private void OnApplicationPause( bool pause ) {
        // On resume the mark restarts, so time spent in the background is not counted. Going into
        // pause adds nothing here.
        if ( !pause ) {
            m_startLevelPlayingTime = Date.GetEpochTimeMills();
        }
	}

	private void HandleChallengeGameOver( bool won ) {
		// Passing !won shows the XP bar on a win and hides it on a loss. The final stretch is then
		// added without moving the mark.
		HideXPBar( !won );
		ShowXPBarOnTop();
        m_pausedPlayingDuration += Date.GetEpochTimeMills() - m_startLevelPlayingTime;
    }

	private void HandleEndlessGameOver() {
        m_pausedPlayingDuration += Date.GetEpochTimeMills() - m_startLevelPlayingTime;
    }

    public long GetPlayingDuration() {
        return m_pausedPlayingDuration;
    }
	
	public void ShowXPBarOnTopOfUI() {
		HideXPBar( false );
		ShowXPBarOnTop();
	}

	private void AddEventHandlers() {
		GameEvents.ChallengeGameOver += HandleChallengeGameOver;
		GameEvents.EndlessGameOver += HandleEndlessGameOver;
		GameEvents.PowerUpWon += HandlePowerUpWon;
		GameEvents.PauseEvent += HandlePause;

		AdEvents.AdStartedShow += HandleAdStartedShow;
		GameEvents.IngamePause += HandleIngamePause;

		GeneralEvents.SystemBackPressed += AndroidBackButtonPressed;



    }

	private void RemoveEventHandlers() {
		GameEvents.ChallengeGameOver			-= HandleChallengeGameOver;
		GameEvents.EndlessGameOver					-= HandleEndlessGameOver;
		GameEvents.PowerUpWon					-= HandlePowerUpWon;
		GameEvents.PauseEvent					-= HandlePause;

        AdEvents.AdStartedShow -= HandleAdStartedShow;
        GameEvents.IngamePause -= HandleIngamePause;

        GeneralEvents.SystemBackPressed -= AndroidBackButtonPressed;

    }

	/// <summary>
	/// The back button only opens the pause menu when the game is not already paused.
	/// </summary>
	private void AndroidBackButtonPressed() {
        if ( !MonoSingleton<GameManager>.Instance.IsPaused() ) {

            OnPausePressed();
        }

    }

	private void HandleAdStartedShow() {
		m_interstitialPlaying = true;
	}

	/// <summary>
	/// While the power-up selection is on screen, the pause menu is not triggered.
	/// </summary>
	private void HandlePause( bool isPaused ) {
		if ( m_powerUpAvailable == null ) {
			TryShowPause( isPaused );
		}
		else {
			if ( !m_powerUpAvailable.IsPowerUpSelectionOnScreen() ) {
				TryShowPause( isPaused );
			}
		}

		if ( !isPaused ) {
			m_interstitialPlaying = false;
		}
	}

	private void TryShowPause( bool isPaused ) {
		// PauseGame runs only when the event carries false, no ad has started since the last
		// unpause, and the game is not over.
		if ( !m_interstitialPlaying && !isPaused && !MonoSingleton<GameManager>.Instance.IsGameOver() ) {
			MonoSingleton<GameManager>.Instance.PauseGame();
		}
	}

	private void HandlePowerUpWon() {
        ShowPowerUpWon( true );
	}

    /// <summary>
    /// Pausing adds the current stretch and moves the mark. Unpausing only moves the mark, which
    /// drops the paused time.
    /// </summary>
    private void HandleIngamePause( bool pause ) {
        if ( pause ) {
			m_pausedPlayingDuration += Date.GetEpochTimeMills() - m_startLevelPlayingTime;
            m_startLevelPlayingTime = Date.GetEpochTimeMills();
        }
        else {
            m_startLevelPlayingTime = Date.GetEpochTimeMills();
        }
    }

	public void OnPausePressed() {
		if ( !MonoSingleton<GameManager>.Instance.IsGameOver() ) {
            MonoSingleton<AudioManager>.Instance.PlayOneShot( AudioClips.MENU_SELECT, AudioManager.CHANNEL_MASTER, 1 );
			MonoSingleton<GameManager>.Instance.PauseGame();
		}
	}

    public bool IsTouchDownPositionOnButton( Vector2 touchPos )
    {
        if ( RectTransformUtility.RectangleContainsScreenPoint( m_pauseTransform, touchPos, Camera.main ) )
        {
            return true;
        }
        // The power-up area counts as a button only while a power-up exists.
        if ( m_powerUpAvailable != null && 
            RectTransformUtility.RectangleContainsScreenPoint( m_powerUpContainer, touchPos, Camera.main ) )
            return true;
        return false;
    }

	public void StartNextRound() {
        if ( MonoSingleton<GameManager>.Instance.GetGameType() == GameManager.GameType.ENDLESS ) {
            m_levelNumberPanel.SetLevelNumber( MonoSingleton<GameManager>.Instance.GetRoundNumber(), true );
        }
	}

	/// <summary>
	/// The instance is created once, and repeat calls skip creation. The tutorial still shows until
	/// it has been seen, and cannon input stays off until PowerUpFTUE continues.
	/// </summary>
	private void ShowPowerUpWon( bool playIntro ) {
		if ( m_powerUpAvailable == null ) {
			GameObject powerUpAvailable = Object.Instantiate( m_prefabPowerUpAvailable );
			m_powerUpAvailable = powerUpAvailable.GetComponent<PowerUpAvailable>();
			m_powerUpAvailable.transform.SetParent( m_powerUpContainer, false );
			m_powerUpAvailable.Initialise( this );
			m_powerUpAvailable.PlayIntro( playIntro );

			m_saveState.m_powerUpAvailable = true;
		}

		if ( !MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE() ) {
            MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed( false );
			MonoSingleton<FTUEManager>.Instance.CreatePowerUpFTUE();
		}

		if ( playIntro )
			MonoSingleton<AudioManager>.Instance.PlayOneShot( AudioClips.B_BUCKET_APPEARS, AudioManager.CHANNEL_SFX, 1 );
	}

	private void RemovePowerUpAvailable() {
		if ( m_powerUpAvailable != null ) {
			Object.Destroy( m_powerUpAvailable.gameObject );
			m_powerUpAvailable = null;

			m_saveState.m_powerUpAvailable = false;
		}
	}

	/// <summary>
	/// Returns the live object, not a copy, so later changes to the power-up flag show up in it.
	/// </summary>
	public SaveState GenerateSaveState() {
		return m_saveState;
	}
	#endregion Instance methods

	#region PowerUpAvailable.IDelegate
	/// <summary>
	/// Called back by PowerUpAvailable through IDelegate to drop the power-up from the HUD.
	/// </summary>
	public void RemovePowerUp() {
		RemovePowerUpAvailable();
	}
    
	#endregion PowerUpAvailable.IDelegate
}

/*
 * Holds the state of one play session and drives its lifecycle: starting endless, challenge or
 * tutorial play, pausing, the round cycle, game over and the end screens. Starting play goes
 * through SetupForPlayLevel (endless, resumed from saved JSON when there is some) or
 * LoadChallengeLevel (built from a server level object). Both tear down the previous play with
 * RemoveAll, create a Level, and initialise the gameplay screen, level and peg spawner from one
 * SaveState. Each round starts only once both the cannon and the basket report ready. Game over
 * then waits on a coroutine before showing a continue offer, a level-finished screen or a
 * challenge result. The game type field selects the branch in restart, saving and analytics, so
 * the order in which it is set matters.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Audio;
using Core.Utils;
using UI;
using Core.Ads;
using Core.Analytics;
using Core.Facebook;

/// <summary>
/// Game manager is to hold persistant state data for a game run.
/// For anything that is a game level specific, it should be
/// reset or moved elsewhere.
/// </summary>
public class GameManager : MonoSingleton<GameManager>
{
	/// <summary>
	/// Seconds between game over and the level-finished or challenge-lost screen. WaitForSeconds
	/// runs on scaled time, so these waits stall while Time.timeScale is 0.
	/// </summary>
	private const float	GAME_OVER_SCREEN_DISPLAY_DELAY = 1f;
	/// <summary>
	/// Seconds before the rewarded-video continue offer appears after game over.
	/// </summary>
	private const float GAME_OVER_VIDEO_FOR_CONTINUE_DELAY = 0.5f;
	/// <summary>
	/// Seconds given for pegs to fall after the player turns down a continue, before the
	/// level-finished screen appears.
	/// </summary>
	private const float GAME_OVER_PEG_FALL_DELAY = 1.5f;

	/// <summary>
	/// Level key used for endless play; the per-level continue flags are stored under this key.
	/// </summary>
	public const string ENDLESS_LEVEL_TEMP = "ENDLESS";

	/// <summary>
	/// Server level for the current challenge; SetupForPlayLevel sets it back to null, so it is
	/// only set while a challenge is loaded.
	/// </summary>
	private PlinkoServerObject.Level m_currentChallengeLevelObject = null;

	/// <summary>
	/// Chooses the endless or challenge branch in RestartLevel, SaveProgress, SetupForLevelFinished
	/// and the analytics methods.
	/// </summary>
	private GameType m_currentGameType;

	/// <summary>
	/// FTUE is only set by InitFTUELevel; every check in this class treats it as non-endless.
	/// </summary>
	public enum GameType
	{
		ENDLESS,
		CHALLENGE,
		FTUE
	}

	//Canvas can be null
	[SerializeField]private Canvas m_canvas = null;

	//Base transform for level root
	[SerializeField]private Transform	m_levelsRoot = null;

	//Game characters and player parent
	[SerializeField]private Transform	m_playerRoot = null;

	// balls root
	[SerializeField]private Transform	m_ballCont = null;

	//Prefabs
	[SerializeField]private GameObject m_prefabHUD = null;
	[SerializeField]private GameObject m_prefabPauseMenu = null;
	[SerializeField]private GameObject m_prefabHomeMenu = null;
	[SerializeField]private GameObject m_prefabChallenge = null;
	[SerializeField]private GameObject m_prefabGameOverOpportunityMenu = null;
	[SerializeField]private GameObject m_prefabGameOverChallenge = null;
	[SerializeField]private GameObject m_prefabChallengeWon = null;
	[SerializeField]private GameObject m_prefabLevelFinished = null;
	[SerializeField]private GameObject m_prefabLevel = null;
	[SerializeField]private GameObject m_prefabTutorial = null;

	//Objects
	[SerializeField]private PlayerCamera m_playerCamera = null;
	[SerializeField]private PegSpawner m_pegSpawner = null;
	[SerializeField]private GameObject m_ratePopUpPrefab = null;

	[SerializeField]
	private UI.Screen m_loadingScreenPrefab = null;

	//Level based UI
	private HomeMenu			m_mainMenu = null;
	private GameplayScreen		m_gameplayScreen = null;
	private PauseMenu			m_pauseMenu = null;
	private Tutorial			m_tutorial = null;
	private Level				m_level = null;
	private LevelFinished		m_levelFinished = null;
	private GameOverVideoOpportunityMenu	m_gameOverVideoOpportunityMenu = null;
	private GameOverChallenge	m_gameOverChallenge = null;
	private ChallengeWonMenu	m_wonChallengeMenu = null;
	
	/// <summary>
	/// Key for the per-level continue-offered and continue-used flags; set to ENDLESS_LEVEL_TEMP by
	/// SetupForPlayLevel.
	/// </summary>
	private string				m_CurrentLevel = string.Empty;
	private bool				m_cannonInteractionAllowed = false;

	/// <summary>
	/// Highest endless level read at the start of endless play, before this run can raise it;
	/// passed to the level-finished screen for comparison.
	/// </summary>
	private int					m_previousHighScore;

	/// <summary>
	/// Single handle for whichever game-over delay is running, so restart and return-to-menu can
	/// stop it before it builds a screen over the new state.
	/// </summary>
	private Coroutine			m_gameOverTimerCoroutine = null;

	/// <summary>
	/// Serializable with JsonUtility, so only these public fields make it into the endless save
	/// JSON.
	/// </summary>
	[System.Serializable]
	public class SaveState
	{
		public Level.SaveState m_levelSaveState = null;
		public PegSpawner.SaveState m_pegSpawnerSaveState = null;
		public GameplayScreen.SaveState m_gameplayScreenSaveState = null;
		/// <summary>
		/// Round counter; a new SaveState starts at 1, while FillFromLevel sets it to 0 for
		/// challenge levels.
		/// </summary>
		public int m_currentLevelScore = 1;

		public SaveState()
		{
		}

		/// <summary>
		/// Replaces all three sub-states with fresh ones filled from the server level, then sets
		/// the counter to 0.
		/// </summary>
		public void FillFromLevel(PlinkoServerObject.Level level)
		{
			m_levelSaveState = new Level.SaveState();
			m_pegSpawnerSaveState = new PegSpawner.SaveState();
			m_gameplayScreenSaveState = new GameplayScreen.SaveState();
			m_currentLevelScore = 0;

			m_levelSaveState.FillFromLevel(level);
			m_pegSpawnerSaveState.FillFromLevel(level);
			m_gameplayScreenSaveState.FillFromLevel(level);
		}
	}

	/// <summary>
	/// Null until a play starts; GetRoundNumber, SaveProgress and IsPowerUpAvailable read it with
	/// no null check.
	/// </summary>
	private GameManager.SaveState m_saveState = null;


	/// <summary>
	/// Subscribes to the global events here and unsubscribes in OnDestroy, so a destroyed instance
	/// gets no callbacks.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		GameEvents.ShowRateApp += HandleShowRateApp;
		GameEvents.PowerUpSelected += HandlePowerUpSelected;
	}

	protected override void Init ()
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy ();

		GameEvents.ShowRateApp -= HandleShowRateApp;
		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
	}

	/// <summary>
	/// Passing false to SetParent keeps the prefab's local layout under the canvas rather than its
	/// world position.
	/// </summary>
	private void HandleShowRateApp()
	{
		GameObject ratePopUp = Object.Instantiate(m_ratePopUpPrefab);
		RatingWidget ratingWidget = ratePopUp.GetComponent<RatingWidget>();


		ratePopUp.transform.SetParent(m_canvas.transform, false);
		ratingWidget.Init();
	}

	/// <summary>
	/// Shows the power-up description only the first time the player picks that power-up type.
	/// </summary>
	public void HandlePowerUpSelected( PowerUpType powerUp )
	{
		// show power up FTUE stuff

		if ( MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE(powerUp) == false )
		{
			// show power up description here
			MonoSingleton<FTUEManager>.Instance.CreatePowerUpDescFTUE(powerUp);
		}
	}
	/// <summary>
	/// Splash screen is sometimes delayed in launch as we have many things to load up.
	/// And the unity splash screen displays for only 1 second, so we used a blank one.
	/// </summary>
	public void ShowSplashScreen()
	{
		// Pushes a blank loading screen onto the screen stack; false is passed through to the
		// screen manager unchanged.
		PlinkoScreenManager.PushScreen(PlinkoScreenManager.Screen.LOADING_SCREEN , false);
	}

	/// <summary>
	/// Inits the FTUE level.
	/// </summary>
	private void InitFTUE(bool isChallengeMainGameMode)
	{
		// Goes through the singleton instance instead of calling InitFTUELevel on this object
		// directly.
		MonoSingleton<GameManager>.Instance.InitFTUELevel(isChallengeMainGameMode);		
	}

	/// <summary>
	/// Player chooses to play from the main menu (endless FTUE or proper gameplay). 
	/// </summary>
	public void PlayFromHome()
	{
		SetupForPlayLevel();
	}

	//------------------------------------------------------------------------------
	public void InitFTUELevel(bool isChallengeMainGameMode)
	{
		// In endless mode the tutorial play is a normal endless setup; in challenge mode it loads
		// challenge level index 0 and makes it current.
		if ( isChallengeMainGameMode == false )
		{
			// We must do this here so that our first level in the series is not index 1. The 0 index level is designed to FTUE
			// the core gameplay.
			SetupForPlayLevel();
		}
		else
		{
			MonoSingleton<LevelManager>.Instance.SetCurrentLevel( 0 );
			LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevelFromIndex(0));
		}

		// SetupForPlayLevel sets ENDLESS and LoadChallengeLevel sets CHALLENGE, so FTUE has to be
		// assigned after either call or it is overwritten.
		m_currentGameType = GameType.FTUE; // this must be after SetupForPlayLevel
	}

	public GameType GetGameType()
	{
		return m_currentGameType;
	}

	/// <summary>
	/// Restart current level
	/// </summary>
	public void RestartLevel()
	{
		// Clears the spawner's game-over flag and stops any pending game-over screen, so it cannot
		// appear over the restarted level.
		m_pegSpawner.SetGameOver(false);

		if ( m_gameOverTimerCoroutine != null )
		{
			StopCoroutine( m_gameOverTimerCoroutine );
			m_gameOverTimerCoroutine = null;
		}

		// Endless clears its save first, so SetupForPlayLevel starts at a fresh state instead of
		// resuming. Any other type reloads the level at LevelManager's current index.
		if ( m_currentGameType == GameType.ENDLESS )
		{
			MonoSingleton<SaveHelpers>.Instance.ClearEndlessSaveLevel();
			SetupForPlayLevel();
		}
		else
		{
			//this will call setup for the current setted level, since the popback to challenge, doesn't restart the level
			LoadChallengeLevel(MonoSingleton<LevelManager>.Instance.GetLevels()[MonoSingleton<LevelManager>.Instance.GetCurrentLevel()]);
		}
	}

	/// <summary>
	/// Pops back to main menu screen.
	/// </summary>
	public void PopBackToMainMenu()
	{
		// Stops the pending game-over coroutine so it cannot build a screen over the main menu.
		if ( m_gameOverTimerCoroutine != null )
		{
			StopCoroutine( m_gameOverTimerCoroutine );
			m_gameOverTimerCoroutine = null;
		}

		SetupForMainMenu();
	}

	public void PopBackToChallenge()
	{
		if ( m_gameOverTimerCoroutine != null )
		{
			StopCoroutine( m_gameOverTimerCoroutine );
			m_gameOverTimerCoroutine = null;
		}
		// Clears the play objects and balls before replacing the top screen with level select.
		RemoveAll();
		RemoveAllBalls();
		PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.LEVEL_SELECT_SCREEN , false);
	}

	/// <summary>
	/// Determines whether or not the touch started on top of any visual Canvas element e.g. HUD or UI button
	/// </summary>
	/// <returns><c>true</c> if touch down position is on any canvas button; otherwise, <c>false</c>.</returns>
	public bool IsTouchDownPositionOnAnyCanvasButton(Vector2 touchPos)
	{
		// Returns false when no gameplay screen exists yet, so touches before the first play count
		// as not being on a button.
		if ( m_gameplayScreen != null )
		{
			return m_gameplayScreen.IsTouchDownPositionOnButton(touchPos);
		}

		return false;
	}

	/// <summary>
	/// Disable game and show pause menu.
	/// </summary>
	public void PauseGame()
	{
		// The null check stops a second pause from stacking menus. Time.timeScale 0 also freezes
		// the game-over WaitForSeconds delays.
		if (m_pauseMenu == null)
		{
			Time.timeScale = 0f;

			GameObject pauseScreen = Object.Instantiate(m_prefabPauseMenu);
			pauseScreen.transform.SetParent(m_canvas.transform, false);
			m_pauseMenu = pauseScreen.GetComponent<PauseMenu>();
			m_pauseMenu.Init();

			GameEvents.SendInGamePausedEvent(true);
		}
	}

	/// <summary>
	/// Determines whether this instance is paused.
	/// </summary>
	/// <returns><c>true</c> if this instance is paused; otherwise, <c>false</c>.</returns>
	public bool IsPaused()
	{
		// Paused means a pause menu exists; UnPauseGame and RemoveAll both destroy it and null the
		// field.
		return m_pauseMenu != null;
	}

	/// <summary>
	/// Unpause game and remove pause menu.
	/// </summary>
	public void UnPauseGame()
	{
		if (m_pauseMenu != null)
		{
			// Restores normal time and removes the menu; it does nothing when no pause menu
			// exists.
			Time.timeScale = 1f;

			Object.Destroy(m_pauseMenu.gameObject);
			m_pauseMenu = null;

			GameEvents.SendInGamePausedEvent(false);
		}
	}

	/// <summary>
	/// Award extra ball.
	/// </summary>
	public void AwardNewGameBall()
	{
		m_level.AwardNewGameBall();
	}

	/// <summary>
	/// SetPowerUpInteraction from pause menu
	/// </summary>
	public void SetCannonInteractionAllowedFromPause(bool allow)
	{
		// Needs a live level. Once the current cannon has fired, leaving pause cannot turn
		// interaction back on, whatever allow says.
		CannonController cannonController = m_level.GetCannonController();
		Cannon currentCannon = cannonController.GetCurrentCannon();

		if ( currentCannon.GetHasCannonFired() == true )
		{
			m_cannonInteractionAllowed = false;
		}
		else
		{
			m_cannonInteractionAllowed = allow;
		}
	}

	/// <summary>
	/// Sets the cannon interation allowed.
	/// </summary>
	public void SetCannonInteractionAllowed(bool allow)
	{
		m_cannonInteractionAllowed = allow;
	}

	/// <summary>
	/// Tracks the two readiness signals needed to start a round; cleared when a round starts and in
	/// RemoveAll.
	/// </summary>
	private NextRoundReady m_nextRoundReady;

	private struct NextRoundReady
	{
		public bool m_cannonDone;
		public bool m_basketDone;
	}

	/// <summary>
	/// Cannon half of the round handshake; the round starts on whichever of the two ready calls
	/// comes second.
	/// </summary>
	public void CannonReadyForNextRoundStart()
	{
		m_nextRoundReady.m_cannonDone = true;
		CheckForNextRoundStart();
	}

	public bool IsPowerUpAlwaysOn()
	{
		// True only when the alwaysOn setting is enabled and either the power-up FTUE has been
		// seen or the round has reached the minimum. For example, with a minimum of 5 and the FTUE
		// unseen, round 3 gives false and round 5 gives true.
		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

		bool bAlwaysOn = gameSettings.powerUpSettings.alwaysOn;
		bool bMinRound = MonoSingleton<GameManager>.Instance.GetRoundNumber() >= gameSettings.powerUpSettings.minRoundForPowerUpAlwaysOn;
		bool bSeenFTUE = MonoSingleton<SaveHelpers>.Instance.GetHasSeenPowerUpFTUE();

		if( bAlwaysOn )
		{
			if( bSeenFTUE ||  bMinRound)
				return true;
		}

		return false;
	}

	public void BasketReadyForNextRoundStart()
	{
		m_nextRoundReady.m_basketDone = true;
		CheckForNextRoundStart();
	}

	/// <summary>
	/// The two flags can arrive in either order; only the second arrival starts the round.
	/// </summary>
	private void CheckForNextRoundStart()
	{
		if ( m_nextRoundReady.m_cannonDone == true && m_nextRoundReady.m_basketDone == true )
		{
			StartNextRound();
		}
	}

	/// <summary>
	/// The spawner always advances and both flags are cleared first, so the next round again waits
	/// on both signals.
	/// </summary>
	private void StartNextRound()
	{
		m_pegSpawner.StartNextRound();
		m_nextRoundReady.m_basketDone = false;
		m_nextRoundReady.m_cannonDone = false;

		// Once a level-finished screen exists, the score and the level and HUD round updates stop.
		// For example, a score of 4 becomes 5 only while play goes on.
		if ( m_levelFinished == null )
		{
			m_saveState.m_currentLevelScore++;

			m_level.StartNextRound();
			m_gameplayScreen.StartNextRound();
		}
	}	

	public void NextRoundStarted()
	{
		SaveProgress();
	}

	public void PowerUpAcquired()
	{
		SaveProgress();
	}

	/// <summary>
	/// Always refreshes the in-memory sub-states from the live level, spawner and gameplay screen,
	/// so all three must exist. It writes to disk only in endless mode.
	/// </summary>
	public void SaveProgress()
	{
		// level

		m_saveState.m_levelSaveState = m_level.GenerateSaveState();
		m_saveState.m_pegSpawnerSaveState = m_pegSpawner.GenerateSaveState();
		m_saveState.m_gameplayScreenSaveState = m_gameplayScreen.GenerateSaveState();

		// Challenge and FTUE progress is kept in memory only; a challenge is rebuilt from its
		// server level each time it loads.
		if ( MonoSingleton<GameManager>.Instance.GetGameType() == GameType.ENDLESS )
		{
			MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel( m_saveState.m_currentLevelScore );

			// The whole SaveState becomes the endless resume data that SetupForPlayLevel reads
			// back.
			string json = JsonUtility.ToJson( m_saveState ); // need to enable new mono version for this.
			MonoSingleton<SaveHelpers>.Instance.PerformEndlessSaveLevel( json );
		}
	}

	/// <summary>
	/// Reads the save state, so it is only valid after a play has been set up.
	/// </summary>
	public int GetRoundNumber()
	{
		return m_saveState.m_currentLevelScore;
	}

	/// <summary>
	/// Gets the type.
	/// </summary>
	/// <returns>The type.</returns>
	public CannonController.CannonType GetCannonType()
	{
		return m_level.GetCannonType();
	}
	
	public Transform GetCanvasTransform()
	{
		return m_canvas.transform;
	}
	
	public bool GetCannonInteractionAllowed()
	{
		// A tutorial overlay blocks cannon interaction whatever the flag holds.
		return m_cannonInteractionAllowed && m_tutorial == null;
	}
	
	public bool IsTutorialOn()
	{
		return m_tutorial != null;
	}

	/// <summary>
	/// The power-up button needs a normal cannon, a normal basket and no active no-budge effect;
	/// any special state hides it.
	/// </summary>
	public bool CanShowPowerUpButton()
	{
		bool isNormalCannon = GetCannonType() == CannonController.CannonType.NORMAL;
		bool hasNoBudge = m_pegSpawner.IsNoBudgeActive();
		bool isNormalBasket = m_level.GetBasketController().GetBasketType() == BasketController.BasketType.NORMAL;

		return isNormalCannon && !hasNoBudge && isNormalBasket;
	}
	
	/// <summary>
	/// Game Over and show setup for continue opportunity
	/// </summary>
	public void GameOver()
	{
		// A continue is offered once per play: the ad must be ready and the offer not yet made for
		// m_CurrentLevel. SetupForGameOverContinueOpportunity marks it as made.
		bool adAvailable = AdsManager.Instance.CanShowUserRequestedAd( "endless_continue" ); // interstital available to watch

		if ( adAvailable && !MonoSingleton<SaveHelpers>.Instance.GetContinueOfferedForLevel( m_CurrentLevel ) )
		{
			// The offer appears after GAME_OVER_VIDEO_FOR_CONTINUE_DELAY, and the game-over event
			// is held back until the player declines.
			m_gameOverTimerCoroutine = StartCoroutine( WaitToShowGameOverContinue() );
		}
		else
		{
			// No offer, so the game-over event goes out now and the level-finished screen follows
			// after GAME_OVER_SCREEN_DISPLAY_DELAY.
			GameEvents.SendEndlessGameOver();
			m_gameOverTimerCoroutine = StartCoroutine( ShowLevelFinishedScreen());
		}
	}

	/// <summary>
	/// Records the current epoch time in milliseconds as the challenge interstitial time, only in
	/// challenge mode.
	/// </summary>
	void InterstitialStartedShow ()
	{
		if ( MonoSingleton<GameManager>.Instance.GetGameType() == GameType.CHALLENGE )
		{
			MonoSingleton<GameSettingsUtils>.Instance.SetInterstialTimeChallenges( Date.GetEpochTimeMills () );
		}
	}

	/// <summary>
	/// Counts the finished challenge toward games since the last interstitial and turns cannon
	/// interaction off for both outcomes.
	/// </summary>
	public void GameOverChallengeMode( bool win )
	{
		GameEvents.SendChallengeGameOver( win );
		MonoSingleton<SaveHelpers>.Instance.SetChallengeGamesSinceInterstitial(MonoSingleton<SaveHelpers>.Instance.GetChallengeGamesSinceInterstitial() + 1);
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed( false );

		if ( win )
		{
			// A win stops the spawner at once and shows the win menu straight away; a loss waits a
			// second before its menu.
			m_pegSpawner.SetGameOver(true);
			MonoSingleton<AudioManager>.Instance.PlayOneShot( AudioClips.INGAME_YOUWIN );
			ShowWonChallenge();

			// The lifetime challenge win count is read, incremented and written back, and the new
			// total goes to the menu trigger; for example, 2 saved wins become 3 and the trigger
			// gets 3.
			int timesBeat = SaveDataManager.GetInt("TIMES_BEATEN_CHALLENGES", 0);
			timesBeat++;
			SaveDataManager.SetInt("TIMES_BEATEN_CHALLENGES", timesBeat);

			MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, timesBeat );
		}
		else
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot( AudioClips.INGAME_YOULOSE );
			m_gameOverTimerCoroutine = StartCoroutine(WaitAndShowMenu( GAME_OVER_SCREEN_DISPLAY_DELAY ));
		}
	}

	/// <summary>
	/// Uses scaled time, so a pause started during the wait delays the challenge-lost menu.
	/// </summary>
	IEnumerator WaitAndShowMenu(float waitTime) 
	{
		yield return new WaitForSeconds(waitTime);
		ShowGameOverChallenge();
	}

	void ShowWonChallenge()
	{
		// Could be in a particular level on a challenge
		GameObject screen = Object.Instantiate(m_prefabChallengeWon);
		screen.transform.SetParent(m_canvas.transform, false);
		m_wonChallengeMenu = screen.GetComponent<ChallengeWonMenu>();
		// The gameplay screen's XP bar is handed to the menu, then raised above it so it stays
		// visible.
		m_wonChallengeMenu.Init(m_gameplayScreen.GetXPBar());
		m_gameplayScreen.ShowXPBarOnTop();
	}

	void ShowGameOverChallenge()
	{
		// Could be in a particular level on a challenge
		GameObject screen = Object.Instantiate(m_prefabGameOverChallenge);
		screen.transform.SetParent(m_canvas.transform, false);
		m_gameOverChallenge = screen.GetComponent<GameOverChallenge>();
		m_gameOverChallenge.Init(m_gameplayScreen.GetXPBar());
		m_gameplayScreen.ShowXPBarOnTop();
	}

	/// <summary>
	/// Steps to process when player chooses to not use rewarded video to continue their game.
	/// </summary>
	public void GameOverNoContinue()
	{
		// Removes the continue offer if it is still present, then starts the game-over sequence
		// with the peg fall delay.
		if (m_gameOverVideoOpportunityMenu != null)
		{
			Object.Destroy(m_gameOverVideoOpportunityMenu.gameObject);
			m_gameOverVideoOpportunityMenu = null;
		}

		// show level finished screen after some time to show pegs tilting over after floor disappeared

		m_gameOverTimerCoroutine = StartCoroutine( GameOverAfterShowingPegsFall() );
	}

	/// <summary>
	/// Sends the endless game-over event first, then gives the pegs GAME_OVER_PEG_FALL_DELAY to
	/// fall before the finished screen.
	/// </summary>
	private IEnumerator GameOverAfterShowingPegsFall()
	{
		GameEvents.SendEndlessGameOver();

		yield return new WaitForSeconds( GAME_OVER_PEG_FALL_DELAY );
		SetupForLevelFinished();
		m_gameplayScreen.ShowXPBarOnTopOfUI();
	}
	
	/// <summary>
	/// Offer to play again from game over. Hide the reward video opportunity and go back into normal play.
	/// </summary>
	public void ContinueFromGameOver()
	{
		// Removes the continue offer, then records that the continue was used so the endless
		// analytics report it.
		if (m_gameOverVideoOpportunityMenu != null)
		{
			Object.Destroy(m_gameOverVideoOpportunityMenu.gameObject);
			m_gameOverVideoOpportunityMenu = null;
		}

		SaveDataManager.SetBool ("Used_Continue_", m_CurrentLevel, true );

		// Player chose to play continue so adjust cannon by enough balls to have one extra ball available than when they had only the current ball.
		// Only adjust this when rewarded video has succeeded. So many checks needed to make sure player is actually playing (not in menus etc.)
		
		m_level.ContinueFromGameOver();
		// Both the level and the peg spawner resume the run, in that order.
		m_pegSpawner.ContinueFromGameOver();
	}

	/// <summary>
	/// Player chooses to no longer see 1st gameplay tutorial. Remember this in a setting.
	/// </summary>
	public void FinishTutorial()
	{
		// Marks the tutorial done, so later play setups skip the tutorial overlay and can read the
		// endless save.
		MonoSingleton<SaveHelpers>.Instance.SetTutorialComplete();

		PlinkoServerObject.PlinkoGameSettings gameSettings = PlinkoGameSettingsManager.Instance.GetGameSettings();

		// The game type is set before RestartLevel because RestartLevel branches on it: challenge
		// reloads the current level, endless sets up fresh endless play.
		if ( gameSettings.isChallengeMainGameMode )
		{
			MonoSingleton<SaveHelpers>.Instance.SetViewedChallengeFTUE();
			m_currentGameType = GameType.CHALLENGE;
		}
		else
		{
			m_currentGameType = GameType.ENDLESS;
		}

		RestartLevel();

		// Runs after the restart, so SetupForPlayLevel has already read the highest endless level
		// into m_previousHighScore before it is cleared.
		MonoSingleton<SaveHelpers>.Instance.ClearEndlessHighscore();
		Dispatcher.SendEvent("tutorial_played");
		MonoSingleton<AdsManager>.Instance.EnableBannerAds( !SlowDeviceCheck.IsSlowDevice() );
	}

	public Level GetLevel()
	{
		return m_level;
	}

	public Canvas GetCanvas()
	{
		return m_canvas;
	}
	
	/// <summary>
	/// Clears play objects and balls, then replaces the whole screen stack with level select;
	/// PopBackToChallenge replaces only the top screen.
	/// </summary>
	public void ShowChallengeMenu()
	{
		RemoveAll();
		RemoveAllBalls();
		PlinkoScreenManager.ReplaceAllScreens(PlinkoScreenManager.Screen.LEVEL_SELECT_SCREEN );
	}

	/// <summary>
	/// Clears play objects and balls, then replaces the top screen with the home screen.
	/// </summary>
	public void SetupForMainMenu()
	{
		RemoveAll();
		RemoveAllBalls();
		PlinkoScreenManager.ReplaceScreen(PlinkoScreenManager.Screen.HOME_SCREEN , false);
	}

	private IEnumerator ShowLevelFinishedScreen()
	{
		yield return new WaitForSeconds(GAME_OVER_SCREEN_DISPLAY_DELAY);
		SetupForLevelFinished();
	}

	private void SetupForLevelFinished()
	{
		// Time is set back to normal in case the game was paused when the delay ended.
		Time.timeScale = 1f;
		
		GameObject screen = Object.Instantiate(m_prefabLevelFinished);
		screen.transform.SetParent(m_canvas.transform, false);
		m_levelFinished = screen.GetComponent<LevelFinished>();
		// The finished screen gets this run's round, the high score from before the run, and the
		// XP bar.
		m_levelFinished.Initialise(m_saveState.m_currentLevelScore, m_previousHighScore, m_gameplayScreen.GetXPBar() );
		
		// Stores this run's round through SetHighestEndlessLevel before the leaderboard check
		// below reads it.
		MonoSingleton<SaveHelpers>.Instance.SetHighestEndlessLevel( m_saveState.m_currentLevelScore );
		m_gameplayScreen.ShowXPBarOnTopOfUI();
		

		if( MonoSingleton<GameManager>.Instance.GetGameType() == GameType.ENDLESS )
		{
			if( FacebookHelper.IsLoggedIn() )
			{
				if( GetRoundNumber() > MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel() )
				{
					FacebookHelper.PostLeaderboardScore( GetRoundNumber(), null );
				}
			}
		}

		// Endless saves are cleared so the next endless play starts fresh, and the endless
		// games-since-interstitial counter goes up by one.
		if ( MonoSingleton<GameManager>.Instance.GetGameType() == GameType.ENDLESS  )
		{
			MonoSingleton<SaveHelpers>.Instance.ClearEndlessSaveLevel();
			MonoSingleton<SaveHelpers>.Instance.SetEndlessGamesSinceInterstitial(MonoSingleton<SaveHelpers>.Instance.GetEndlessGamesSinceInterstitial() + 1);
		}
	}
	
	/// <summary>
	/// Donor-less reward video prompt.
	/// </summary>
	private IEnumerator WaitToShowGameOverContinue() 
	{
		// Uses scaled time like the other game-over delays.
		yield return new WaitForSeconds(GAME_OVER_VIDEO_FOR_CONTINUE_DELAY);
		SetupForGameOverContinueOpportunity();
	}
	
	/// <summary>
	/// Show video ad to earn player more balls.
	/// </summary>
	private void SetupForGameOverContinueOpportunity()
	{
		// Marks the continue as offered for this level before showing it, so a later GameOver in
		// the same play skips the offer.
		MonoSingleton<SaveHelpers>.Instance.SetContinueOfferedForLevel( m_CurrentLevel, true );

		GameObject screen = Object.Instantiate(m_prefabGameOverOpportunityMenu);
		screen.transform.SetParent( m_canvas.transform, false);
		m_gameOverVideoOpportunityMenu = screen.GetComponent<GameOverVideoOpportunityMenu>();
	}

	/// <summary>
	/// Builds an endless play, either resumed from the saved JSON or fresh. The steps must run in
	/// this order: teardown, screen, save state, level, then spawner.
	/// </summary>
	private void SetupForPlayLevel()
	{
		m_currentGameType = GameType.ENDLESS; // this must be before SetupForPlayLevel ( BUT AFTER InitFTUE  )

		m_CurrentLevel = ENDLESS_LEVEL_TEMP;
		m_currentChallengeLevelObject = null;
		m_sentGameOverAnalyticEventForThisPlay = false; // must reset this since we are re-using this game object

		// Resets time scale and reads the high score before RemoveAll and any save handling.
		Time.timeScale = 1f;
		
		m_previousHighScore = MonoSingleton<SaveHelpers>.Instance.GetHighestEndlessLevel();
		
		RemoveAll();

		m_cannonInteractionAllowed = true;
		m_pegSpawner.SetGameOver(false);

		UI.Screen gameScreen = PlinkoScreenManager.ReplaceAllScreens(PlinkoScreenManager.Screen.GAME_SCREEN);

		m_gameplayScreen = gameScreen.GetComponent<GameplayScreen>();

		// Null means no save was loaded; the tutorial path never loads one, so it always starts
		// fresh.
		m_saveState = null;

		if ( MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete() == false )
		{

			GameObject screen = Object.Instantiate(m_prefabTutorial);
			screen.transform.SetParent(m_canvas.transform, false);
			m_tutorial = screen.GetComponent<Tutorial>();
		}
		else
		{
			// An empty or missing save string leaves m_saveState null and leads to the fresh-state
			// path below.
			string json = MonoSingleton<SaveHelpers>.Instance.GetEndlessSave();
			
			if (!string.IsNullOrEmpty(json))
			{
				m_saveState = JsonUtility.FromJson<SaveState>(json);
			}
		}

		//-------------------

		if (m_saveState == null)
		{
			// A fresh run resets the session duration, the power-ups-used count and both continue
			// flags for this level. A new SaveState has null sub-states and round 1.
			SaveDataManager.SetLong("SESSION_SAVED_PLAYING_DURATION", 0);
			SaveDataManager.SetInt("POWERUPS_USED_COUNT", 0);
			m_saveState = new SaveState();
			SaveDataManager.SetBool ("Used_Continue_", m_CurrentLevel, false );
			MonoSingleton<SaveHelpers>.Instance.SetContinueOfferedForLevel( m_CurrentLevel, false );
		}

		// The gameplay screen must exist and be initialised before the level is created and
		// initialised.
		m_gameplayScreen.Initialise(m_saveState.m_gameplayScreenSaveState);

		CreateLevel();
		
		m_level.Initialise( m_saveState.m_levelSaveState );
		//----------------------------------------------------------
		m_pegSpawner.Initialise( m_saveState.m_pegSpawnerSaveState );
		m_gameplayScreen.SetupHUDPositions( m_level.GetWorldHUDMarkerPosition() );
		// Saves straight away, so a fresh endless run has save data from its first round.
		SaveProgress();
	}

	/// <summary>
	/// Builds a challenge from a server level. Unlike endless play it never reads saved JSON and
	/// never calls SaveProgress, so every load starts from the level data.
	/// </summary>
	public void LoadChallengeLevel(PlinkoServerObject.Level level)
	{
		m_currentGameType = GameType.CHALLENGE; // this must be before SetupForPlayLevel ( BUT AFTER InitFTUE  )
		m_currentChallengeLevelObject = level;

		// This object is reused between plays, so the once-per-play analytics flag is cleared here
		// as well.
		m_sentGameOverAnalyticEventForThisPlay = false; // must reset this since we are re-using this game object

		Time.timeScale = 1f;


		RemoveAll();
		
		m_cannonInteractionAllowed = true;

		m_pegSpawner.SetGameOver(false);
		
		UI.Screen gameScreen = PlinkoScreenManager.ReplaceAllScreens(PlinkoScreenManager.Screen.GAME_SCREEN);

		m_gameplayScreen = gameScreen.GetComponent<GameplayScreen>();

		// The level object is created before the save state exists; only its Initialise call
		// depends on the filled state.
		CreateLevel();

		m_saveState = new SaveState();

		if ( MonoSingleton<SaveHelpers>.Instance.GetTutorialComplete() == false )
		{
			
			GameObject screen = Object.Instantiate(m_prefabTutorial);
			screen.transform.SetParent(m_canvas.transform, false);
			m_tutorial = screen.GetComponent<Tutorial>();
		}

		// FillFromLevel builds all three sub-states from the server level and sets the round to 0.
		m_saveState.FillFromLevel( level );
		m_gameplayScreen.Initialise( m_saveState.m_gameplayScreenSaveState );
		//----------------------------------------------------------
		
		m_level.Initialise( m_saveState.m_levelSaveState );
		
		//----------------------------------------------------------
		
		m_pegSpawner.Initialise( m_saveState.m_pegSpawnerSaveState );
		m_gameplayScreen.SetupHUDPositions( m_level.GetWorldHUDMarkerPosition() );
	}

	/// <summary>
	/// Instantiates a new level under the levels root; RemoveAll must already have destroyed the
	/// previous one, or the field loses track of it.
	/// </summary>
	private void CreateLevel()
	{
		GameObject levelObj = Object.Instantiate(m_prefabLevel);
		levelObj.transform.SetParent(m_levelsRoot);
		m_level = levelObj.GetComponent<Level>();
	}
	
	private void RemoveAllBalls()
	{
		// Unity's Destroy takes effect at the end of the frame, so destroying children during this
		// loop does not disturb the iteration.
		foreach ( Transform ballTransform in m_ballCont.transform )
		{
			Destroy(ballTransform.gameObject);
		}
	}

	/// <summary>
	/// Game over is tracked by the peg spawner, not by this class.
	/// </summary>
	public bool IsGameOver()
	{
		return m_pegSpawner.IsGameOver();
	}
	
	/// <summary>
	/// Destroys every level-based UI object and the level, nulling each field, then clears balls,
	/// resets the spawner and the round handshake, and sets normal time. The gameplay screen is not
	/// touched here; the screen manager replaces it.
	/// </summary>
	private void RemoveAll()
	{
		if (m_mainMenu != null)
		{
			Object.Destroy(m_mainMenu.gameObject);
			m_mainMenu = null;
		}
		if (m_level != null)
		{
			Object.Destroy(m_level.gameObject);
			m_level = null;
		}
		if (m_levelFinished != null)
		{
			Object.Destroy(m_levelFinished.gameObject);
			m_levelFinished = null;
		}
		if (m_tutorial != null)
		{
			Object.Destroy(m_tutorial.gameObject);
			m_tutorial = null;
		}
		if (m_pauseMenu != null)
		{
			Object.Destroy(m_pauseMenu.gameObject);
			m_pauseMenu = null;
		}
		if (m_gameOverVideoOpportunityMenu != null)
		{
			Object.Destroy(m_gameOverVideoOpportunityMenu.gameObject);
			m_gameOverVideoOpportunityMenu = null;
		}
		if (m_gameOverChallenge != null)
		{
			Object.Destroy(m_gameOverChallenge.gameObject);
			m_gameOverChallenge = null;
		}
		if (m_wonChallengeMenu != null)
		{
			Object.Destroy(m_wonChallengeMenu.gameObject);
			m_wonChallengeMenu = null;
		}

		// Every path into new play calls this, so no ball or half-finished round handshake carries
		// over.
		RemoveAllBalls();
		m_pegSpawner.Reset();

		m_nextRoundReady.m_basketDone = false;
		m_nextRoundReady.m_cannonDone = false;
		Time.timeScale = 1f;
	}

	public Transform GetBallTransform()
	{
		return m_ballCont;
	}

	/// <summary>
	/// Reads the in-memory gameplay screen save state, which SaveProgress refreshes.
	/// </summary>
	public bool IsPowerUpAvailable()
	{
		return m_saveState.m_gameplayScreenSaveState.m_powerUpAvailable;
	}

	/// <summary>
	/// Endless returns a fixed id. Any other type needs a challenge level object, which an endless
	/// FTUE play does not set, and then the error text is returned.
	/// </summary>
	public string GetAnalyticCurrentLevelID()
	{
		if ( m_currentGameType == GameType.ENDLESS )
		{
			return "endless";
		}
		else
		{
			if ( m_currentChallengeLevelObject != null)
			{
				return m_currentChallengeLevelObject.objectID;
			}
			else
			{
				return "error: m_currentChallengeLevelObject not set";
			}
		}
	}

	/// <summary>
	/// Does nothing before the first play screen exists.
	/// </summary>
	public void SaveEndlessPlayDurationIfRequired()
	{
		if ( m_gameplayScreen != null )
		{
			m_gameplayScreen.SaveDurationOnPause();
		}
	}

	/// <summary>
	/// Set by AddGameOverCommonParams and cleared at each play setup, so at most one game-over
	/// analytics event goes out per play.
	/// </summary>
	private bool m_sentGameOverAnalyticEventForThisPlay = false;

	/// <summary>
	/// Chooses the event by game type, so FTUE plays are reported with the challenge event.
	/// </summary>
	public void SendGameOverEventAnalytic( string status, string cause, string nextOption )
	{
		if ( m_sentGameOverAnalyticEventForThisPlay == false )
		{
			if ( m_currentGameType == GameType.ENDLESS )
			{
				SendGameOverEndlessAnalytic( status, cause, nextOption );
			}
			else  // Challenge
			{
				SendGameOverChallengeAnalytic( status, cause, nextOption );
			}
		}
	}
	
	private void SendGameOverEndlessAnalytic( string status, string cause, string nextOption )
	{
		List<Dispatcher.Param> paramsList = new List<Dispatcher.Param>();

		AddGameOverCommonParams( paramsList, status, cause, nextOption );		

		// Did they play through a continue?

		bool used_continue = SaveDataManager.GetBool ("Used_Continue_", m_CurrentLevel, false );

		// Power-up count and continue use come from the session values that SetupForPlayLevel
		// resets for a fresh run.
		paramsList.Add(new Dispatcher.Param("powerups_used", SaveDataManager.GetInt("POWERUPS_USED_COUNT",0) ) );

		paramsList.Add(new Dispatcher.Param("level_reached", GetRoundNumber() ) );
		// The continue-used flag is sent as 1 or 0.
		paramsList.Add(new Dispatcher.Param("last_chance_used", used_continue ? 1 : 0 ) );

		Dispatcher.SendEvent("ballblast_endless_stats", paramsList.ToArray());
	}

	/// <summary>
	/// Adds the level id and the current LevelManager index to the common parameters.
	/// </summary>
	private void SendGameOverChallengeAnalytic( string status, string cause, string nextOption )
	{
		List<Dispatcher.Param> paramsList = new List<Dispatcher.Param>();

		AddGameOverCommonParams( paramsList, status, cause, nextOption );

		paramsList.Add( new Dispatcher.Param("level_id", GetAnalyticCurrentLevelID() ) );
		// Reports -1 for the level number when the game type is endless and the LevelManager index
		// otherwise.
		paramsList.Add( new Dispatcher.Param("level_number", m_currentGameType == GameType.ENDLESS ? -1 : MonoSingleton<LevelManager>.Instance.GetCurrentLevel() ));

		Dispatcher.SendEvent("ballblast_adventure_stats", paramsList.ToArray());
	}

	/// <summary>
	/// Adds the shared game-over parameters and marks the event as sent for this play. It needs a
	/// live level, gameplay screen and equipped theme items.
	/// </summary>
	private void AddGameOverCommonParams(List<Dispatcher.Param> paramsList, string status, string cause, string nextOption )
	{
		int pegCount = m_pegSpawner.GetNumberOfPegs();
		int blockTotalValue = m_pegSpawner.GetTotalValueOfAllPegs();

		// Each equipped item is cast straight to its theme accessor type, so its clientID can be
		// read.
		CannonThemeAccessor cannonAccessor = (CannonThemeAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("cannon");
		BackgroundThemeAccessor backgroundAccessor = (BackgroundThemeAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("background");
		BallThemeAccessor ballAccessor = (BallThemeAccessor)MonoSingleton<InventoryItemThemeManager>.Instance.GetCurrentlyEquippeditemFromCatagory("ball");
		
		// Playing duration is in milliseconds and is reported as whole seconds; for example, 65432
		// becomes 65.
		paramsList.Add(new Dispatcher.Param("time_spent", ( int )( m_gameplayScreen.GetPlayingDuration() / 1000L ) ));
		paramsList.Add(new Dispatcher.Param("cause", cause));
		paramsList.Add(new Dispatcher.Param("next_option", nextOption));
		paramsList.Add(new Dispatcher.Param("status", status));
		paramsList.Add(new Dispatcher.Param("cannon_id", cannonAccessor.clientID ) );
		paramsList.Add(new Dispatcher.Param("background_id", backgroundAccessor.clientID ));
		paramsList.Add(new Dispatcher.Param("ball_id", ballAccessor.clientID ) );
		paramsList.Add(new Dispatcher.Param("balls", m_level.GetCannonController().GetGameBallsCount() ) );
		// Mean value per remaining block, with 0 when either count is 0; for example, a total of
		// 120 over 8 blocks gives 15.0.
		paramsList.Add(new Dispatcher.Param("avg_block_value", blockTotalValue == 0 || pegCount == 0 ? 0.0f : ( float )blockTotalValue / ( float )pegCount ) );// mean average block value
		paramsList.Add(new Dispatcher.Param("blocks_remaining", pegCount ) );
		paramsList.Add(new Dispatcher.Param("total_block_value", blockTotalValue ) );

		// The flag is set here, so both event paths mark the play as reported.
		m_sentGameOverAnalyticEventForThisPlay = true;
	}

	/// <summary>
	/// Power-up kinds passed to HandlePowerUpSelected and used for the per-power-up FTUE check.
	/// </summary>
	public enum PowerUpType
	{
		CANNON_SHOTGUN,
		CANNON_EXTRA_AIM,
		CANNON_EXPLOSIVE,
		CANNON_LASER,
		BASKET_BUMPER,
		BASKET_XL,
		NO_BUDGE
	}
}

/// <summary>
/// Acts as a static event hub: each event pairs a delegate type, a static event and a Send method
/// that raises it only when at least one handler is attached. Raising is synchronous on the
/// caller's thread and handlers run in the order they were added, so an exception in one handler
/// reaches the Send caller and skips those after it. Because the events are static, subscribers
/// stay referenced until they unsubscribe, and PlinkoBaseBehaviour's paired AddEventHandlers and
/// RemoveEventHandlers hooks give subclasses the place for both steps.
/// </summary>
public class GameEvents {

	// EVENT: TUTORIAL UPDATE ARC
	public delegate void TutorialUpdateArcDelegate(UnityEngine.Vector3 pos);
	public static event TutorialUpdateArcDelegate TutorialUpdateArc;
	/// <summary>
	/// Passes the position straight through to every tutorial arc handler; with no handler attached
	/// nothing is raised.
	/// </summary>
	public static void SendTutorialUpdateArcEvent(UnityEngine.Vector3 pos) {
		if(TutorialUpdateArc != null) {
			TutorialUpdateArc(pos);
		}
	}

	// EVENT: TUTORIAL FIRE ARC
	public delegate void TutorialFireArcDelegate();
	public static event TutorialFireArcDelegate TutorialFireArc;
	public static void SendTutorialFireArcEvent() {
		if(TutorialFireArc != null) {
			TutorialFireArc();
		}
	}

	//EVENT: SAVE GAME
	public delegate void SaveGameStateDelegate();
	public static event SaveGameStateDelegate SaveGameState;
	/// <summary>
	/// Carries no data, so each handler does its own saving when signalled.
	/// </summary>
	public static void SendSaveGameStateEvent() {
		if(SaveGameState != null) {
			SaveGameState();
		}
	}
	
	//EVENT: PEGS LOADED
	public delegate void LoadedPegsDelegate();
	public static event LoadedPegsDelegate LoadedPegs;
	public static void SendLoadedPegsEvent() {
		if(LoadedPegs != null) {
			LoadedPegs();
		}
	}

	//EVENT: CANNON FIRED
	public delegate void CannonFiredDelegate();
	public static event CannonFiredDelegate CannonFired;
	public static void SendCannonFiredEvent() {
		if(CannonFired != null) {
			CannonFired();
		}
	}
	
	//EVENT: ALL BALLS DEAD
	public delegate void AllBallsDeadDelegate();
	public static event AllBallsDeadDelegate AllBallsDead;
	public static void SendAllBallsDeadEvent() {
		if(AllBallsDead != null) {
			AllBallsDead();
		}
	}

	//EVENT: PowerUpWon
	public delegate void PowerUpWonDelegate();
	public static event PowerUpWonDelegate PowerUpWon;
	public static void SendPowerUpWonEvent() {
		if(PowerUpWon != null) {
			PowerUpWon();
		}
	}

	//EVENT: PowerUpSelected
	public delegate void PowerUpSelectedDelegate(GameManager.PowerUpType powerType);
	public static event PowerUpSelectedDelegate PowerUpSelected;
	/// <summary>
	/// Hands the chosen GameManager.PowerUpType to every handler.
	/// </summary>
	public static void SendPowerUpSelectedEvent(GameManager.PowerUpType powerType) {
		if(PowerUpSelected != null) {
			PowerUpSelected(powerType);
		}
	}

	//EVENT: ShowRateAppEvent
	public delegate void ShowRateAppDelegate();
	public static event ShowRateAppDelegate ShowRateApp;
	public static void SendShowRateAppEvent() {
		if(ShowRateApp != null) {
			ShowRateApp();
		}
	}

	//EVENT: ChallengeGame Ended
	public delegate void ChallengeGameOverDelegate(bool won);
	public static event ChallengeGameOverDelegate ChallengeGameOver;
	/// <summary>
	/// Unlike EndlessGameOver, this event carries a bool result argument to its handlers.
	/// </summary>
	public static void SendChallengeGameOver(bool won) {
		if(ChallengeGameOver != null) {
			ChallengeGameOver(won);
		}
	}

	//EVENT: EndlessGameOver
	public delegate void EndlessGameOverDelegate();
	public static event EndlessGameOverDelegate EndlessGameOver;
	public static void SendEndlessGameOver() {
		if(EndlessGameOver != null) {
			EndlessGameOver();
		}
	}

	//EVENT: PauseEvent
	public delegate void PauseEventDelegate(bool isPaused);
	public static event PauseEventDelegate PauseEvent;
	public static void SendPauseEvent(bool isPaused) {
		if(PauseEvent != null) {
			PauseEvent(isPaused);
		}
	}

	/// <summary>
	/// IngamePause is a separate event from PauseEvent, so raising one does not notify handlers of
	/// the other.
	/// </summary>
	public delegate void IngamePauseDelegate(bool open);
	public static event IngamePauseDelegate IngamePause;
	public static void SendInGamePausedEvent(bool open)
	{
		if (IngamePause != null)
			IngamePause(open);
	}
}

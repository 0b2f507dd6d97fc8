using System;
using Core.Utils;
using PlinkoCore;
using UnityEngine;

/// <summary>
/// Owns the level's cannons, one per CannonType, and the game's ball count. A cannon power-up
/// swaps in its cannon for its active turns; the normal one comes back after. When the current
/// cannon's balls are all back, the controller ends the cannon's part of the round.
/// </summary>
public class CannonController : PlinkoBaseBehaviour
{
	public enum CannonType
	{
		NORMAL,
		SHOTGUN,
		EXTRA_AIM,
		EXPLOSIVE,
		LASER
	}

	/// <summary>
	/// One cannon per CannonType, in the enum's order.
	/// </summary>
	[SerializeField] private Cannon[] m_cannons;

	private SaveState	m_saveState;
	private Cannon		m_currentCannon;

	#region Life Cycle

	protected override void AddEventHandlers()
	{
		base.AddEventHandlers();

		GameEvents.PowerUpSelected += HandlePowerUpSelected;
		GameEvents.TutorialUpdateArc += HandleTutorialUpdateArc;
		GameEvents.TutorialFireArc += HandleTutorialFireArc;
	}

	protected override void RemoveEventHandlers()
	{
		base.RemoveEventHandlers();

		GameEvents.PowerUpSelected -= HandlePowerUpSelected;
		GameEvents.TutorialUpdateArc -= HandleTutorialUpdateArc;
		GameEvents.TutorialFireArc -= HandleTutorialFireArc;
	}

	#endregion

	#region Public Functions

	public void Initialise(SaveState saveState)
	{
		if (saveState != null)
		{
			m_saveState = saveState;
		}
		else
		{
			m_saveState = new SaveState();
			m_saveState.m_gameBalls = PlinkoGameSettingsManager.Instance.GetGameSettings().cannonSettings.startBallsCount;
		}

		SetCurrentCannon(m_saveState.m_cannonType);
	}

	/// <summary>
	/// A power-up cannon uses up one turn per round and gives way to the normal one at zero.
	/// </summary>
	public void StartNextRound()
	{
		if (m_saveState.m_cannonType != CannonType.NORMAL)
		{
			m_saveState.m_cannonTurnsLeft--;
			if (m_saveState.m_cannonTurnsLeft <= 0)
			{
				m_saveState.m_cannonType = CannonType.NORMAL;
			}
		}

		SetCurrentCannon(m_saveState.m_cannonType);
	}

	public void AwardNewGameBall()
	{
		m_saveState.m_gameBalls++;
	}

	/// <summary>
	/// A continue after game over gives one ball more than the run had.
	/// </summary>
	public void ContinueFromGameOver()
	{
		AwardNewGameBall();
	}

	/// <summary>
	/// The current cannon's balls are all back: the cannon's part of the round is done.
	/// </summary>
	public void AllBallsBack()
	{
		MonoSingleton<GameManager>.Instance.CannonReadyForNextRoundStart();
		GameEvents.SendAllBallsDeadEvent();
	}

	public Cannon GetCurrentCannon()
	{
		return m_currentCannon;
	}

	public CannonType GetCannonType()
	{
		return m_saveState.m_cannonType;
	}

	public int GetGameBallsCount()
	{
		return m_saveState.m_gameBalls;
	}

	public SaveState GenerateSaveState()
	{
		return m_saveState;
	}

	#endregion

	#region Private Functions

	private void HandlePowerUpSelected(GameManager.PowerUpType powerUp)
	{
		PlinkoServerObject.PlinkoGameSettings.CannonSettings settings = PlinkoGameSettingsManager.Instance.GetGameSettings().cannonSettings;
		switch (powerUp)
		{
			case GameManager.PowerUpType.CANNON_SHOTGUN:
				ChangeCannon(CannonType.SHOTGUN, settings.shotgunActiveTurns);
				break;
			case GameManager.PowerUpType.CANNON_EXTRA_AIM:
				ChangeCannon(CannonType.EXTRA_AIM, settings.extraAimActiveTurns);
				break;
			case GameManager.PowerUpType.CANNON_EXPLOSIVE:
				ChangeCannon(CannonType.EXPLOSIVE, settings.explosiveActiveTurns);
				break;
			case GameManager.PowerUpType.CANNON_LASER:
				ChangeCannon(CannonType.LASER, settings.laserActiveTurns);
				break;
		}
	}

	private void ChangeCannon(CannonType cannonType, int activeTurns)
	{
		m_saveState.m_cannonType = cannonType;
		m_saveState.m_cannonTurnsLeft = activeTurns;
		SetCurrentCannon(cannonType);

		// The power-up selection locked the cannon; the new one is ready to aim.
		MonoSingleton<GameManager>.Instance.SetCannonInteractionAllowed(true);
	}

	private void SetCurrentCannon(CannonType cannonType)
	{
		for (int i = 0; i < m_cannons.Length; i++)
		{
			m_cannons[i].gameObject.SetActive(i == (int)cannonType);
		}

		m_currentCannon = m_cannons[(int)cannonType];
		m_currentCannon.SetupForNextRound();
	}

	private void HandleTutorialUpdateArc(Vector3 position)
	{
		m_currentCannon.AimAt(position);
	}

	private void HandleTutorialFireArc()
	{
		m_currentCannon.Fire();
	}

	#endregion

	#region SaveState

	[Serializable]
	public class SaveState
	{
		public int m_gameBalls;
		public CannonType m_cannonType = CannonType.NORMAL;
		public int m_cannonTurnsLeft;

		/// <summary>
		/// A challenge level sets its own ball count.
		/// </summary>
		public void FillFromLevel(PlinkoServerObject.Level level)
		{
			m_gameBalls = level.cannon_balls;
		}
	}

	#endregion
}

using System;
using UnityEngine;

/// <summary>
/// The play field of one run: the cannon controller, the basket controller, the walls and the
/// floor. GameManager creates it for each run and hands round starts and rewards to it.
/// </summary>
public class Level : MonoBehaviour
{
	[SerializeField] private CannonController	m_cannonController;
	[SerializeField] private BasketController	m_basketController;
	/// <summary>
	/// Where the HUD's button row lines up in the world.
	/// </summary>
	[SerializeField] private Transform			m_HUDMarker;

	public void Initialise(SaveState saveState)
	{
		if (saveState == null)
		{
			saveState = new SaveState();
		}

		m_cannonController.Initialise(saveState.m_cannonControllerSaveState);
		m_basketController.Initialise(saveState.m_basketControllerSaveState, m_cannonController.GetGameBallsCount());
	}

	public void StartNextRound()
	{
		m_cannonController.StartNextRound();
		m_basketController.SetupForNextLevel(m_cannonController.GetGameBallsCount());
	}

	public void AwardNewGameBall()
	{
		m_cannonController.AwardNewGameBall();
	}

	public void ContinueFromGameOver()
	{
		m_cannonController.ContinueFromGameOver();
	}

	public SaveState GenerateSaveState()
	{
		SaveState saveState = new SaveState();
		saveState.m_cannonControllerSaveState = m_cannonController.GenerateSaveState();
		saveState.m_basketControllerSaveState = m_basketController.GenerateSaveState();
		return saveState;
	}

	public CannonController GetCannonController()
	{
		return m_cannonController;
	}

	public BasketController GetBasketController()
	{
		return m_basketController;
	}

	public CannonController.CannonType GetCannonType()
	{
		return m_cannonController.GetCannonType();
	}

	public Vector3 GetWorldHUDMarkerPosition()
	{
		return m_HUDMarker.position;
	}

	[Serializable]
	public class SaveState
	{
		public CannonController.SaveState m_cannonControllerSaveState = null;
		public BasketController.SaveState m_basketControllerSaveState = null;

		public void FillFromLevel(PlinkoServerObject.Level level)
		{
			m_cannonControllerSaveState = new CannonController.SaveState();
			m_basketControllerSaveState = new BasketController.SaveState();

			m_cannonControllerSaveState.FillFromLevel(level);
			// BasketController's state takes this Level type and reads nothing from it.
			m_basketControllerSaveState.FillFromLevel(null);
		}
	}
}

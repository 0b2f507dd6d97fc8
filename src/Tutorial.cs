using System.Collections;
using Core.Utils;
using UnityEngine;

/// <summary>
/// The first-play overlay. While it exists the player cannot aim: it points the cannon at the
/// tutorial peg, fires when the player taps and, once the balls are back, finishes the tutorial,
/// which restarts as a normal run.
/// </summary>
public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// The cell of the peg PegSpawner places for the tutorial.
	/// </summary>
	private const int TUT_PEG_POS_X = 4;
	private const int TUT_PEG_POS_Y = 1;
	/// <summary>
	/// Lets the round end play out before the run restarts.
	/// </summary>
	private const float FINISH_DELAY = 0.5f;

	private bool m_fired;

	private void Start()
	{
		GameEvents.AllBallsDead += HandleAllBallsDead;
		GameEvents.SendTutorialUpdateArcEvent(MonoSingleton<ScriptableAccessor>.Instance.m_pegSettings.GetPositionForGrid(TUT_PEG_POS_X, TUT_PEG_POS_Y));
	}

	private void OnDestroy()
	{
		GameEvents.AllBallsDead -= HandleAllBallsDead;
	}

	private void Update()
	{
		if (!m_fired && Input.GetMouseButtonUp(0) && !MonoSingleton<GameManager>.Instance.IsPaused())
		{
			m_fired = true;
			GameEvents.SendTutorialFireArcEvent();
		}
	}

	private void HandleAllBallsDead()
	{
		StartCoroutine(FinishAfterDelay());
	}

	private IEnumerator FinishAfterDelay()
	{
		yield return new WaitForSeconds(FINISH_DELAY);
		MonoSingleton<GameManager>.Instance.FinishTutorial();
	}
}

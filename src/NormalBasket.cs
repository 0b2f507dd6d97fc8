using Core.Utils;
using UnityEngine;

/// <summary>
/// The everyday basket. It needs the cannon's balls divided by requiredCountDivisor (at least one),
/// and when full the cannon gets one more ball. Subclasses that stay only for some rounds say how
/// many through GetActiveTurns.
/// </summary>
public class NormalBasket : Basket
{
	/// <summary>
	/// Round number when this basket came in, for counting its active turns.
	/// </summary>
	private int m_startRound;

	protected override void Awake()
	{
		base.Awake();

		m_startRound = MonoSingleton<GameManager>.Instance.GetRoundNumber();
	}

	protected override int GetBucketCountFromBalls(int gameBalls)
	{
		return Mathf.Max(1, Mathf.CeilToInt(gameBalls / (float)Mathf.Max(1, GetRequiredCountDivisor())));
	}

	protected virtual int GetRequiredCountDivisor()
	{
		return PlinkoGameSettingsManager.Instance.GetGameSettings().basketSettings.requiredCountDivisor;
	}

	/// <summary>
	/// Rounds this basket stays; 0 keeps it until something else replaces it.
	/// </summary>
	protected virtual int GetActiveTurns()
	{
		return 0;
	}

	protected override void BucketFull()
	{
		MonoSingleton<GameManager>.Instance.AwardNewGameBall();
	}

	/// <summary>
	/// A full basket skips the plain ready report, so it reports here once all balls are back.
	/// </summary>
	protected override void PostAllBallsDead()
	{
		ReadyForNextRound();
	}

	/// <summary>
	/// Called when the next round is set up, after the round number has gone up. For example a
	/// basket that came in at round 4 with one active turn is removed at round 5.
	/// </summary>
	public override bool ShouldSpecialBasketBeRemoved()
	{
		int activeTurns = GetActiveTurns();
		return activeTurns > 0 && MonoSingleton<GameManager>.Instance.GetRoundNumber() - m_startRound >= activeTurns;
	}
}

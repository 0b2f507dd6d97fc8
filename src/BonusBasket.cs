using Core.Utils;

/// <summary>
/// Comes in every few rounds for one round and fills with fewer balls
/// (bonusBucketRequiredCountDivisor).
/// </summary>
public class BonusBasket : NormalBasket
{
	protected override int GetRequiredCountDivisor()
	{
		return PlinkoGameSettingsManager.Instance.GetGameSettings().basketSettings.bonusBucketRequiredCountDivisor;
	}

	protected override int GetActiveTurns()
	{
		return 1;
	}

	/// <summary>
	/// A full bonus basket wins a power-up offer, which the run's save then holds.
	/// </summary>
	protected override void BucketFull()
	{
		GameEvents.SendPowerUpWonEvent();
		MonoSingleton<GameManager>.Instance.PowerUpAcquired();
	}
}
